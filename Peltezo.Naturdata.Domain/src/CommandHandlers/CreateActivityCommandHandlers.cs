/*
 * Creates a new activity together with its location and the locations of its sub-activities. The
 * handler rejects a server id that is already stored, loads the program's activity definition,
 * fills in a missing location or location ID, orders the sub-activities, and then builds Location
 * and Activity objects from the command's structure. Locations are saved before the activity that
 * refers to them. The command's ActivityStructure is edited in place along the way.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Domain.Location;
using System.Linq;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class CreateActivityCommandHandlers : ICommandHandler<CreateActivityCommand>
    {
        private readonly IRepository<Activity> _activityRepository;
        private readonly IRepository<Location> _locationRepository;
        private readonly IActivityDefinitionRepository _activityDefRepository;

        public CreateActivityCommandHandlers(IRepository<Activity> activityRepository, IRepository<Location> locationRepository,
                                             IActivityDefinitionRepository activityDefRepository)
        {
            if (activityRepository == null)
            {
                throw new ArgumentNullException("activityRepository");
            }
            if (locationRepository == null)
            {
                throw new ArgumentNullException("locationRepository");
            }
            if (activityDefRepository == null)
            {
                throw new ArgumentNullException("activityDefRepository");
            }
            _activityRepository = activityRepository;
            _locationRepository = locationRepository;
            _activityDefRepository = activityDefRepository;
        }

        public void Handle(CreateActivityCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.ActivityStructure == null)
            {
                throw new ArgumentException("ActivityStructure property must be not null");
            }

            int serverId = command.ActivityStructure.Identifier;
            // Only positive server ids are checked for duplicates; zero or negative identifiers
            // skip the lookup.
            if (serverId > 0)
            {
                var existingActivity = _activityRepository.GetById(serverId);
                if (existingActivity != null)
                {
                    throw new InvalidOperationException("Activity object whose server id is " + serverId + 
                                                        " has already existed.");
                }
            }


            var activityDef = _activityDefRepository.GetBy(command.ActivityStructure.ProgramId);
            var locationStructure = command.ActivityStructure.Location;

            if (locationStructure == null)
            {
                if (!command.FromImport)
                {
                    throw new InvalidOperationException("Activity actually requires a location");
                }
                // 如果是远程导入的情况下，本地数据完整前需要临时生成一个location对象
                locationStructure = new LocationStructure {ID = Guid.NewGuid(), ObjectId = Guid.NewGuid()};
                // Written back into the structure that is handed to the Activity constructor
                // below, so both hold the same generated location.
                command.ActivityStructure.Location = locationStructure;
            }
            else if (locationStructure.ID == Guid.Empty)
            {
                // A main location without an ID gets a fresh one; the sub-activity locations below
                // keep their ID as given.
                locationStructure.ID = Guid.NewGuid();
            }

            // Runs before the Activity is built, so the constructor receives the final Order
            // values.
            UpdateSubActivitiesInOrder(command);

            var locations = command.ActivityStructure.SubActivityStructures
            .Where(x => x.Location != null)
            .Select(subActivityStructure => subActivityStructure.Location);
            var activityLocation = new Location(locationStructure.ID, locationStructure);

            // Sub-activities without a location are left out; since ToDictionary keys on Id, two
            // sub-locations sharing an ID make it throw ArgumentException.
            var subLocations = locations.Select(p => new Location(p.ID, p)).ToList();

            var activity = new Activity(command.ID, command.ActivityStructure, activityLocation, subLocations.ToDictionary(lo => lo.Id), activityDef);
            _locationRepository.Save(activityLocation);
            _locationRepository.Save(subLocations);
            _activityRepository.Save(activity);
        }

        /// <summary>
        /// Only acts when every sub-activity has Order 0 and a positive Identifier; then it sorts
        /// them by Identifier and numbers them from 0. For identifiers 42, 7 and 15 the list
        /// becomes 7, 15, 42 with orders 0, 1, 2. If any sub-activity already has an order or no
        /// server id, the list stays untouched; an empty list passes the All check and nothing
        /// changes.
        /// </summary>
        private void UpdateSubActivitiesInOrder(CreateActivityCommand command)
        {
            if (command.ActivityStructure.SubActivityStructures.All(x => x.Order == 0 && x.Identifier > 0))
            {
                // 分活动排序号未初始化的时候初始化，初始化为其identifier在数据集合中的升序
                command.ActivityStructure.SubActivityStructures.Sort(
                    (source, target) => source.Identifier.CompareTo(target.Identifier));
                for (int i = 0; i < command.ActivityStructure.SubActivityStructures.Count; i++)
                {
                    command.ActivityStructure.SubActivityStructures[i].Order = i;
                }
            }
        }
    }
}
