/*
 * Creates and edits stored locations, including a location attached to one sub-activity of an
 * existing activity. Both create paths refuse a positive server Identifier that is already stored,
 * then build a Location from the command's LocationStructure and save it. Editing loads the
 * location by local ID, changes its geometry and name data and its main areas, and saves it. The
 * sub-activity path also loads the activity, links the new location and saves the activity.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Domain.Location;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class LocationCommandHandlers:ICommandHandler<LocationCreateCommand>,
                                         ICommandHandler<EditLocationCommand>,
                                         ICommandHandler<LocationCreateForSubActivityCommand>
    {
        private readonly IRepository<Location> _locationRepository;
        private readonly IRepository<Activity> _activityRepository;

        public LocationCommandHandlers(IRepository<Location> locationRepository, IRepository<Activity> activityRepository)
        {
            if (locationRepository == null)
            {
                throw new ArgumentNullException("locationRepository");
            }
            if (activityRepository == null)
            {
                throw new ArgumentNullException("activityRepository");
            }
            _locationRepository = locationRepository;
            _activityRepository = activityRepository;
        }

        public void Handle(LocationCreateCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.LocationStructure == null)
            {
                throw new ArgumentException("LocationStructure property must be not null");
            }
            int serverId = command.LocationStructure.Identifier;
            // Identifiers of zero or below are never looked up, so the duplicate check does not
            // apply to them.
            if (serverId > 0)
            {
                var existingLocation = _locationRepository.GetById(serverId);
                if (existingLocation != null)
                {
                    throw new InvalidOperationException("Location object whose server id is " + serverId + 
                                                        " has already existed.");
                }
            }
            var location = new Location(command.ID, command.LocationStructure);
            _locationRepository.Save(location);
        }


        public void Handle(EditLocationCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // An unknown ID raises InvalidOperationException before any change is made.
            var location = _locationRepository.GetById(command.ID);
            if (location == null)
            {
                throw new InvalidOperationException("The updating location doesn't exist in storage.");
            }
            var locationStructure = command.LocationStructure;
            // Geometry fields and name change in one call and MainAreas in a separate one; nothing
            // is stored until Save.
            location.ChangeLocationInformation(locationStructure.ObjectId, locationStructure.Name,
                                               locationStructure.ShapeWkt, locationStructure.SRId,
                                               locationStructure.GeomType);
            location.UpdateMainAreas(locationStructure.MainAreas);
            _locationRepository.Save(location);
        }

        public void Handle(LocationCreateForSubActivityCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.LocationStructure == null)
            {
                throw new ArgumentException("LocationStructure property must be not null");
            }
            int serverId = command.LocationStructure.Identifier;
            // Same duplicate check as in plain location creation: a positive server Identifier
            // already in storage stops the command.
            if (serverId > 0)
            {
                var existingLocation = _locationRepository.GetById(serverId);
                if (existingLocation != null)
                {
                    throw new InvalidOperationException("Location object whose server id is " + serverId +
                                                        " has already existed.");
                }
            }
            // Here command.ID names the parent activity, not the location; the location takes its
            // id from the structure's ID through ThisOrNew.
            var activity = _activityRepository.GetById(command.ID);
            if (activity == null)
            {
                throw new InvalidOperationException("The activity doesn't exist in storage.");
            }
            var location = new Location(command.LocationStructure.ID.ThisOrNew(), command.LocationStructure);
            // The location is stored first, then linked to the sub-activity identified by
            // SubActivityId, and the activity is saved last.
            _locationRepository.Save(location);
            activity.AddLocationToSubActivity(command.SubActivityId,location);
            _activityRepository.Save(activity);
        }
    }
}
