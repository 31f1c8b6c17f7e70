/*
 * Applies change and delete commands to stored activities: each Handle method checks its command,
 * loads what it needs from the activity repository, lets the Activity object make the change, and
 * saves it back. Handlers that target one activity go through GetAndValidate, which turns a
 * missing activity into an InvalidOperationException before anything is changed. Deletes go
 * straight to a repository by id without loading, and the not-full variant uses the separate child
 * activity repository. No state is kept between calls apart from the two injected repositories.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;
using System.Linq;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class ActivityCommandHandlers : ICommandHandler<ChangeActivityCoreDataCommand>,
                                           ICommandHandler<RecalculateCompletionStatusCommand>,
                                           ICommandHandler<DeleteActivityCommand>,
                                           ICommandHandler<ChangeActivityStatusCodeCommand>,
                                           ICommandHandler<DeleteActivityByServerIdsCommand>,
                                           ICommandHandler<ChangeActivityStationCommand>,
                                           ICommandHandler<DeleteNotFullActivityCommand>
    {
        /// <summary>
        /// Used by every command handled here except DeleteNotFullActivityCommand.
        /// </summary>
        private readonly ILocationAwareRepository<Activity> _activityRepository;
        /// <summary>
        /// Only used to delete by id for DeleteNotFullActivityCommand.
        /// </summary>
        private readonly IRepository<ChildActivity> _childActivityRepository;

        public ActivityCommandHandlers(ILocationAwareRepository<Activity> activityRepository, IRepository<ChildActivity> childActivityRepository)
        {
            if (activityRepository == null)
            {
                throw new ArgumentNullException("activityRepository");
            }
            if (childActivityRepository == null)
            {
                throw new ArgumentNullException("childActivityRepository");
            }
            _activityRepository = activityRepository;
            _childActivityRepository = childActivityRepository;
        }

        public void Handle(ChangeActivityCoreDataCommand command)
        {
            var activity = GetAndValidate(command);
            activity.ChangeCoreData(
                command.StartDate, command.EndDate, command.JournalId, command.Inventors, command.PurposeId, command.NoteText);
            _activityRepository.Save(activity);
        }

        /// <summary>
        /// Shared lookup for the single-activity handlers: a null command gives
        /// ArgumentNullException and an unknown command.ID gives InvalidOperationException, so
        /// callers can use the result without a null check.
        /// </summary>
        private Activity GetAndValidate(CommandBase command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var activity = _activityRepository.GetById(command.ID);
            if (activity == null)
            {
                throw new InvalidOperationException("Activity whose local id is " + command.ID + " doesn't exist.");
            }
            return activity;
        }

        public void Handle(RecalculateCompletionStatusCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // Only activities with AuthorityCode 0 get the command's AuthorityId; the rest keep
            // theirs, but the whole fetched list is saved, changed or not. Ids the repository does
            // not find are simply absent from the list.
            var activities = _activityRepository.GetByIds(command.ActivityIds.ToList()).ToList();
            foreach (var activity in activities)
            {
                if (activity.AuthorityCode == 0)
                {
                    activity.PutUnderAuthority(command.AuthorityId);
                }
            }
            _activityRepository.Save(activities);
        }

        public void Handle(DeleteActivityCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            _activityRepository.Delete(command.ID);
        }

        public void Handle(DeleteNotFullActivityCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            _childActivityRepository.Delete(command.ID);
        }

        public void Handle(ChangeActivityStatusCodeCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            var activity = GetAndValidate(command);
            activity.ChangeStatusCode(command.StatusCode);
            activity.IsAlternative = command.IsAlternative;
            _activityRepository.Save(activity);
        }

        public void Handle(DeleteActivityByServerIdsCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // The matches are copied to a list first, so every delete runs after the query has
            // been read in full; lookup is by server id, but each delete uses the activity's local
            // Id.
            _activityRepository.GetByIds(command.ServerIds).ToList().ForEach(a => _activityRepository.Delete(a.Id));
        }

        public void Handle(ChangeActivityStationCommand command)
        {
            var activity = GetAndValidate(command);
            activity.ChangeParentActivity(command.ParentActivity.ToParentActivity());
            _activityRepository.Save(activity);
        }
    }
}
