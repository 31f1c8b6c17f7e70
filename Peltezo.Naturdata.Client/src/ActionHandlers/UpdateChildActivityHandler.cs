/*
 * Replaces the local copies of the selected child activities with fresh versions from the server,
 * after the user confirms that changes held only locally will be lost. Handle loads the selected
 * local activities. UpdateThemNormally then, inside a security-token callback, builds one download
 * task per activity. Each task's result first deletes the old local copy by command and then saves
 * the downloaded version. A Worker runs these tasks and, on completion, publishes a reselect event
 * for the parent activity with no child selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Microsoft.Practices.Prism.Events;
using log4net;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.NaturDbService13Proxy;


namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class UpdateChildActivityHandler : ActionActivityHandler {

        private readonly IStatusRepository _statusRepository;
        private readonly IActivityCommitmentService _activityCommitmentService;
        private readonly ICommandSender _commandSender;
        private readonly ActivityStructure _parentActivity;
        private readonly List<ChildActivityItemModel> _childActivities;

        public UpdateChildActivityHandler(ILog log,
            IEventAggregator eventAggregator,
            IRequestSecurityToken requestSecurityToken,
            IActivityService activityService,
            IActivityReadModelFacade readFacade,
            IChildActivityReadModelFacade childActivityReadFacade,
            IProgramRepository programRepository,
            IActivityDefinitionRepository adRepository,
            IStatusRepository statusRepository,
            IActivityCommitmentService activityCommitmentService,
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

            if(statusRepository == null) {
                throw new ArgumentNullException("statusRepository");
            }

            if(activityCommitmentService == null) {
                throw new ArgumentNullException("activityCommitmentService");
            }

            if(commandSender == null) {
                throw new ArgumentNullException("commandSender");
            }

            _activityCommitmentService = activityCommitmentService;
            _statusRepository = statusRepository;
            _commandSender = commandSender;
            _parentActivity = parentActivity;
            _childActivities = childActivities;
        }

        public override void Handle() {

            // Only items with a local id can be updated; the rest are left out.
            var localChildActivityIdsToUpdate = (from x in _childActivities
                                                 where x.LocalChildActivityId.HasValue
                                                 select x.LocalChildActivityId.Value).ToList();

            // Loads the full activities because their server Identifier is needed to fetch the new
            // versions.
            var realActivities = _readFacade.GetByIds(localChildActivityIdsToUpdate).ToList();

            UpdateThemNormally(realActivities);
        }


        private void UpdateThemNormally(IList<ActivityStructure> activities) {

            // Answering No ends the update here with nothing changed.
            if(MessageBox.Show(
                "Er du sikker på du vil opdatere disse Aktiviter? Det vil slette dem lokalt og hente nye versioner af dem på serveren. Du vil ikke kunne ændre denne beslutning senere og dine tidligere ændringer vil være tabt hvis de kun findes lokalt.",
                "NaturAppl",
                MessageBoxButton.YesNo) == MessageBoxResult.Yes) {

                _requestSecurityToken.RequestToken(delegate {

                    // Looks the activities up again by their server Identifier, and each one
                    // yields exactly one ITask. The lookup runs immediately, but the task objects
                    // are built lazily, each time the scenario enumerates the query.
                    var tasks = (from x in _readFacade.GetByIds((from x in activities
                                                                 select x.Identifier)).ToList()
                                 let activityTask = new GetActivityByIdentifierTask(x.Identifier,
                                     result => {
                                         //delete old version
                                         var command = new DeleteActivityCommand(x.Id);
                                         // Runs before the save, so the old local copy is removed
                                         // by its local Id before the downloaded version is
                                         // stored.
                                         _commandSender.Send(command);


                                         //save new version
                                         _activityService.SaveLocallyNewActivity(result);
                                     },
                                     _log)
                                 from task in new List<ITask> {

                                            activityTask
                                }
                                 select task);
                    
                    var scenario = new ScenarioImpl("Opdaterer aktiviteter",tasks);
                    // After a successful run, the dialog closes by itself 500 ms later.
                    var worker = new Worker(scenario, _log) {
                        AutoCloseDialogOnSuccess = true,
                        CloseDialogAfterMilliseconds = 500,
                    };

                    // No handler is attached for failure or exception, so the reselect is
                    // published only when the worker completes. It is attached before Run so that
                    // event cannot be missed.
                    worker.WorkerCompleted += ((w) => {
                        _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(
                        new ReselectParentActivityEventData {

                            ParentActivityId = _parentActivity.Id,
                            ChildActivityId = Guid.Empty
                        }
                    );

                    });

                    worker.Run();

                });
            }


        }

    }
}
