/*
 * Deletes the selected child activities, either directly after a confirmation or through a
 * separate deletion view. Handle builds one list from two sources: stub ActivityStructure objects
 * for items that have a server ActivityId but no local copy, and the full local activities loaded
 * from the read facade. DeleteFullActivities sends delete commands directly only when every
 * activity has Identifier 0 and is not ReadyForVeryFirstRemoteSave. Otherwise it hands the whole
 * list to an ActivityDeletionView. After a direct deletion, and in the download-completion hook, a
 * reselect event is published for the parent activity with no child selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Domain.Models;
using log4net;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class DeleteChildActivityHandler : ActionActivityHandler {
        private readonly ICommandSender _commandSender;
        private readonly ActivityStructure _parentActivity;
        private readonly List<ChildActivityItemModel> _childActivities;

        public DeleteChildActivityHandler(ILog log,
                                          IEventAggregator eventAggregator,
                                          IRequestSecurityToken requestSecurityToken,
                                          IActivityService activityService,
                                          IActivityReadModelFacade readFacade,
                                          IChildActivityReadModelFacade childActivityReadFacade,
                                          IProgramRepository programRepository,
                                          IActivityDefinitionRepository adRepository,
                                          ICommandSender commandSender,
                                          ActivityStructure parentActivity,
                                          List<ChildActivityItemModel> childActivities)
            : base(log,
                  eventAggregator,
                  requestSecurityToken,
                  activityService,
                  readFacade,
                  childActivityReadFacade,
                  programRepository,
                  adRepository) {

            if(commandSender == null) {
                throw new ArgumentNullException("commandSender");
            }

            _commandSender = commandSender;
            _parentActivity = parentActivity;
            _childActivities = childActivities;
        }

        public override void Handle() {

            var notDownloadedActivities = GetNotDownloadedActivities();

            var activities = new List<ActivityStructure>();

            if(notDownloadedActivities.Count > 0) {

                // Builds a stub for an activity not held locally: the server ActivityId becomes
                // Identifier and LocalStatus is ReadyForVeryFirstRemoteSave. Either of these
                // forces the deletion view, so an item with ActivityId 42 becomes a stub with
                // Identifier 42 and is never deleted directly.
                activities.AddRange(notDownloadedActivities.Select(notDownloadedActivity => new ActivityStructure {
                    Identifier = notDownloadedActivity.ActivityId,
                    LocalStatus = LocalActivityStatus.ReadyForVeryFirstRemoteSave,
                    StatusCode = notDownloadedActivity.StatusId
                }));
            }

            // Items that have a local id are loaded in full from the read facade and added after
            // the stubs.
            if(_childActivities.Any(t => t.LocalChildActivityId.HasValue)) {

                var localChildActivityIdsToDelete = (from t in _childActivities
                                                     where t.LocalChildActivityId.HasValue
                                                     select t.LocalChildActivityId.Value);

                var realActivities = _readFacade.GetByIds(localChildActivityIdsToDelete).ToList();

                activities.AddRange(realActivities);
            }

            DeleteFullActivities(activities);
        }


        private void DeleteFullActivities(IList<ActivityStructure> activities) {

            // Takes the direct branch only when no activity has a nonzero Identifier or the
            // ReadyForVeryFirstRemoteSave status. For example, two local activities with
            // Identifier 0 produce a prompt about deleting 2 activities. An empty list also lands
            // here, with a count of 0.
            if(!activities.Any(x => x.LocalStatus == LocalActivityStatus.ReadyForVeryFirstRemoteSave || x.Identifier != 0)) {
                if(MessageBox.Show(
                    string.Format("Vær opmærksom på du ikke har indleveret disse aktiviteter endnu. Er du sikker på du vil slette {0} aktiviteter?", activities.Count),
                    "Slet aktiviteter",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes) {

                    // Gathers the local ids by looking up the nonzero Identifiers in the read
                    // facade and adding the Ids of activities with Identifier 0. Distinct ensures
                    // each id gets exactly one DeleteActivityCommand.
                    var commands = (from x in _readFacade.GetByIds((from x in activities
                                                                    where x.Identifier != 0
                                                                    select x.Identifier)).ToList()

                                    select x.Id).Concat(from x in activities
                                                        where x.Identifier == 0
                                                        select x.Id).Distinct()
                        .Select(a => new DeleteActivityCommand(a)).ToArray<CommandBase>();

                    // All deletions go out as one batch, and only after that is the parent
                    // reselected.
                    _commandSender.SendBatch(commands);

                    _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(
                        new ReselectParentActivityEventData {
                                ParentActivityId = _parentActivity.Id,
                                ChildActivityId = Guid.Empty
                            }
                    );

                }

            } else {
               // Windsor matches the anonymous property delActs to a view-model dependency of that
               // name, so the two names must stay in step.
               var vm = _container.Resolve<ActivityDeletionViewModel>(new { delActs = activities });
               vm.ParentActivityId = _parentActivity.Id;
               // The deletion view takes over from here; this branch publishes no reselect event
               // itself.
               AppWindowHelper.AddControlToCurrentActiveContentGrid(new ActivityDeletionView {  DataContext = vm }); 
            }
        }

        private List<ChildActivityItemModel> GetNotDownloadedActivities() {
           // Items with neither a local id nor a positive ActivityId fall into neither list, so
           // Handle ignores them.
           return (from t in _childActivities
                    where !t.LocalChildActivityId.HasValue && t.ActivityId>0
                    select t).ToList();
        }



        /// <summary>
        /// Closes the wait dialog through the base class before asking for the parent to be
        /// reselected.
        /// </summary>
        protected override void DownloadActivityCompleted(WaitDialogModel waitDialogModel) {
            base.DownloadActivityCompleted(waitDialogModel);
            _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(
                        new ReselectParentActivityEventData {

                            ParentActivityId = _parentActivity.Id,
                            ChildActivityId = Guid.Empty
                        }
                    );
        }
    }
}
