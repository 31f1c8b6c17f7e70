/*
 * Applies sub-activity changes to an existing activity: edits to note text, the
 * ignore-location-required flag and registrations, plus adding new sub-activities and removing
 * some. Every handler first loads the parent activity with GetAndValidate, lets the Activity
 * object make the change, and saves the whole activity. Adding also looks up the program's
 * activity definition to find each sub-activity's definition, and stores any sub-activity location
 * in the location repository before the sub-activity is attached.
 */
using System;
using System.Linq;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Repositories;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Domain.Location;
using Peltezo.Naturdata.Domain.Exceptions;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class SubActivityCommandHandlers: ICommandHandler<ChangeSubActivityRegsCommand>,
                                             ICommandHandler<ChangeSubActivityNoteTextCommand>,
                                             ICommandHandler<ChangeSubActivityIgnoreLocationRequiredCommand>,
                                             ICommandHandler<CreateNewSubActivityCommand>,
                                             ICommandHandler<DeleteSubActivityCommand>
    {
        private readonly IRepository<Activity> _activityRepository;
        private readonly IRepository<Location> _locationRepository;
        private readonly IActivityDefinitionRepository _activityDefRepository;

        public SubActivityCommandHandlers(IRepository<Activity> activityRepository, IRepository<Location> locationRepository,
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

        

        public void Handle(ChangeSubActivityNoteTextCommand command)
        {
            var activity = GetAndValidate(command);
            // The sub-activity is named by SubActivityId, while the activity itself is found by
            // command.ID.
            activity.ChangeSubActivityNoteText(command.SubActivityId, command.NoteText);
            _activityRepository.Save(activity);
        }

        public void Handle(ChangeSubActivityIgnoreLocationRequiredCommand command)
        {
            var activity = GetAndValidate(command);
            activity.ChangeIgnoreLocationRequired(command.SubActivityId, command.IsIgnoreLocationRequired);
            _activityRepository.Save(activity);
        }

        public void Handle(CreateNewSubActivityCommand command)
        {
            var activity = GetAndValidate(command);
            // The definition is found through the loaded activity's ProgramCodeIdentifier, once
            // for all structures in the command.
            var activityDef = _activityDefRepository.GetBy(activity.ProgramCodeIdentifier);
            // Sub-activities are added in the order the command lists them; a
            // MissingMetadataException from any structure ends the loop before Save, so the
            // activity is not saved.
            foreach (var subActivityStructure in command.SubActivityStructures)
            {
                AddSingleSubActivity(activityDef, activity, subActivityStructure);
            }
            _activityRepository.Save(activity);
        }

        /// <summary>
        /// Matches the structure's SubActivityDefinitionIdentifier against the definition's
        /// sub-activity definitions and takes the first match. The sub-activity's location, if it
        /// has one, is saved and set before the sub-activity is added to the activity.
        /// </summary>
        private void AddSingleSubActivity(ActivityDefinitionStructure activityDef, Activity activity, SubActivityStructure subActivityStructure)
        {
            var subActivityDef = activityDef.SubActivityDefinitionStructures.Where(sd => sd.Id == subActivityStructure.SubActivityDefinitionIdentifier).FirstOrDefault();
            if (subActivityDef == null)
            {
                throw new MissingMetadataException(typeof(SubActivityDefinitionStructure), subActivityStructure.SubActivityDefinitionIdentifier);
            }
            var subActivity = new SubActivity(subActivityStructure.Id, subActivityStructure, activity, subActivityDef);
            if (subActivityStructure.Location != null)
            {
                var subActivityLocation = new Location(subActivityStructure.Location.ID.ThisOrNew(), subActivityStructure.Location);
                _locationRepository.Save(subActivityLocation);
                subActivity.SetLocation(subActivityLocation);
            }
            activity.AddSubActivity(subActivity, subActivityDef);
        }

        public void Handle(ChangeSubActivityRegsCommand command)
        {
            var activity = GetAndValidate(command);
            activity.ChangeSubActivityRegs(command.SubActivityStructure);
            _activityRepository.Save(activity);
        }

        /// <summary>
        /// A null command gives ArgumentNullException and an activity not found by command.ID gives
        /// InvalidOperationException, so every handler here works on a loaded activity.
        /// </summary>
        private Activity GetAndValidate(CommandBase command)
        {
            if(command == null)
            {
                throw new ArgumentNullException("command");
            }
            var activity = _activityRepository.GetById(command.ID);
            if(activity == null)
            {
                throw new InvalidOperationException("Activity whose local id is " + command.ID + " doesn't exist.");
            }
            return activity;
        }

        public void Handle(DeleteSubActivityCommand command)
        {
            var activity = GetAndValidate(command);
            // The matches are copied to a list before removal, so RemoveSubActivity does not
            // change the collection being enumerated. Ids that match no sub-activity are ignored;
            // an empty id list removes nothing but still saves.
            var toBeDeleted = activity.SubActivities.Where(sub => command.SubActivityIds.Contains(sub.Id)).ToList();
            toBeDeleted.ForEach(activity.RemoveSubActivity);
            _activityRepository.Save(activity);
        }
    }
}
