/*
 * Shows a confirmation popup for deleting a set of activities and carries out the choice the user
 * makes. The constructor sorts the activities into three lists, and the counts of those lists
 * drive the messages and which buttons are visible. Local deletion sends delete commands for every
 * activity right away. Server deletion removes the uncommitted and higher-status activities
 * locally at once. It then runs the remaining activities as server tasks behind a security token,
 * and each task deletes its activity locally in a callback. Both paths close the popup by its
 * instance id and publish a reselect event for the parent activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivityDeletionViewModel : NotificationObject
    {
        /// <summary>
        /// Full copy of the activities passed in; DeleteAllActivitiesLocally works from this list
        /// rather than from the three category lists.
        /// </summary>
        private readonly List<ActivityStructure> _delActs;
        /// <summary>
        /// Activities with Identifier 0, which can only be deleted locally.
        /// </summary>
        private readonly List<ActivityStructure> _uncommittedActs = new List<ActivityStructure>();
        /// <summary>
        /// Activities with a nonzero Identifier and a StatusCode above 20.
        /// </summary>
        private readonly List<ActivityStructure> _over100StatusActs = new List<ActivityStructure>();
        /// <summary>
        /// Activities with a nonzero Identifier and a StatusCode of 20 or less; only these are sent
        /// for deletion on the server.
        /// </summary>
        private readonly List<ActivityStructure> _under100StatusActs = new List<ActivityStructure>();
        private readonly IActivityReadModelFacade _readFacade;
        private readonly IChildActivityReadModelFacade _childActivityFacade;
        private readonly ICommandSender _commandSender;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _deleteLocallyCommand;
        private readonly ICommand _deleteOnServerCommand;
        private readonly ICommand _cancelCommand;
        /// <summary>
        /// Key used to remove this view model's popup through AppWindowHelper.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();

        /// <summary>
        /// Every dependency is required, and a null argument throws ArgumentNullException. Each
        /// activity lands in exactly one of the three category lists.
        /// </summary>
        public ActivityDeletionViewModel(IEnumerable<ActivityStructure> delActs, IActivityReadModelFacade readFacade, IChildActivityReadModelFacade childActivityFacade, 
            ICommandSender commandSender, IEventAggregator eventAggregator, IRequestSecurityToken requestSecurityToken)
        {
            if (delActs == null || delActs == Enumerable.Empty<ActivityStructure>())
            {
                throw new ArgumentNullException("delActs");
            }
            if (readFacade == null)
            {
                throw new ArgumentNullException("readFacade");
            }
            if (childActivityFacade == null)
            {
                throw new ArgumentNullException("childActivityFacade");
            }
            if (commandSender == null)
            {
                throw new ArgumentNullException("commandSender");
            }
			if (eventAggregator == null)
			{
			    throw new ArgumentNullException("eventAggregator");
			}
            if (requestSecurityToken == null)
            {
                throw new ArgumentNullException("requestSecurityToken");
            }
            _delActs = delActs.ToList();
            foreach (var act in _delActs)
            {
                if (act.Identifier == 0)
                {
                    _uncommittedActs.Add(act);
                }
                else
                {
                    if (act.StatusCode > 20)
                    {
                        _over100StatusActs.Add(act);
                    }
                    else
                    {
                        _under100StatusActs.Add(act);
                    }
                }
            }
            _childActivityFacade = childActivityFacade;
            _readFacade = readFacade;
            _commandSender = commandSender;
            _eventAggregator = eventAggregator;
            _requestSecurityToken = requestSecurityToken;
            _deleteCommand = new DelegateCommand(DoDeleteCommand);
            // Local deletion and the plain delete command run the same handler.
            _deleteLocallyCommand = new DelegateCommand(DoDeleteCommand);
            _deleteOnServerCommand = new DelegateCommand(DoDeleteOnServerCommand);
            _cancelCommand = new DelegateCommand(() => AppWindowHelper.RemovePopupControl(_instanceId));
        }

        /// <summary>
        /// Set by the caller and echoed in every ReselectParentActivityEvent this class publishes.
        /// </summary>
        public Guid ParentActivityId { get; set; }

        public Guid InstanceId
        {
            get
            {
                return _instanceId;
            }
        }

        private void DoDeleteOnServerCommand()
        {
            // Uncommitted and higher-status activities are deleted locally by their Id in one
            // batch before the popup closes.
            var activitiesCommands = _uncommittedActs.Concat(_over100StatusActs).Select(x => new DeleteActivityCommand(x.Id)).ToArray();
            _commandSender.SendBatch(activitiesCommands);
            AppWindowHelper.RemovePopupControl(_instanceId);
            // Each lower-status activity becomes a task keyed by its Identifier. When the server
            // deletion calls back, the callback looks the identifier up again, because the local
            // copy may have changed or gone in the meantime.
            List<ActivityDeleteByIdentifierTask> tasks = _under100StatusActs.Select(x => new ActivityDeleteByIdentifierTask(x.Identifier, identifier =>
            {
                ActivityStructure activity = _readFacade.GetById(identifier);
                // If no full activity exists for the identifier, a child activity is tried next.
                // If neither exists, the callback only logs a debug message.
                if (activity == null)
                {
                    ChildActivityStructure childActivity = _childActivityFacade.GetById(identifier);
                    if (childActivity != null)
                    {
                        _commandSender.Send(new DeleteNotFullActivityCommand(childActivity.Id));
                    }
                    else
                    {
                        Logger.Current.Debug("Activity with Identifier: " + identifier + " was deleted before the callback from server deletion.");
                    }
                }
                else
                {
                    _commandSender.Send(new DeleteActivityCommand(activity.Id));
                }
            }, Logger.Current)).ToList();
            // With no server tasks, the method returns here without requesting a token or
            // publishing a reselect event.
            if (tasks.Count == 0)
            {
                return;
            }
			// The worker runs only inside the token callback. Whether it fails or completes, the
			// parent is reselected with an empty child id.
			_requestSecurityToken.RequestToken(() =>
            {
                var worker = new Worker(new ScenarioImpl("", tasks), Logger.Current) { InvokeOnCompleteCloseButtonClicked = true };
                worker.WorkerFailed += _ => _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData { ParentActivityId = ParentActivityId, ChildActivityId = Guid.Empty });
                worker.WorkerCompleted += _ => _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData { ParentActivityId = ParentActivityId, ChildActivityId = Guid.Empty });
                worker.Run();
            });
        }

        /// <summary>
        /// Handler for both DeleteCommand and DeleteLocallyCommand. It deletes every activity
        /// locally whatever its category, closes the popup and reselects the parent.
        /// </summary>
        private void DoDeleteCommand()
        {
            DeleteAllActivitiesLocally();
            AppWindowHelper.RemovePopupControl(_instanceId);
            _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData { ParentActivityId = ParentActivityId, ChildActivityId = Guid.Empty });
        }

        private void DeleteAllActivitiesLocally()
        {
            // Activities with an empty Id but a nonzero Identifier are looked up as child
            // activities, and each one found gets a DeleteNotFullActivityCommand.
            var deleteNotFullCommands = _childActivityFacade.GetByIds(_delActs.Where(t => t.Id == Guid.Empty && t.Identifier != 0).Select(t => t.Identifier).ToList()).Select(t => t.Id).ToList()
                .Select(a => new DeleteNotFullActivityCommand(a)).Cast<CommandBase>().ToArray();
            _commandSender.SendBatch(deleteNotFullCommands);

            // Activities with both an Id and an Identifier are resolved through the read facade by
            // Identifier; an identifier the facade does not return gets no command. Uncommitted
            // activities use their own Id directly. Distinct removes repeated Ids. For example,
            // A(Id g1, Identifier 0), B(Id g2, Identifier 5) and C(empty Id, Identifier 7) yield a
            // child lookup for 7, a read-facade lookup for 5, and g1 as it is.
            var deleteCommands = _readFacade.GetByIds(_delActs.Where(x => x.Id != Guid.Empty && x.Identifier != 0).Select(x => x.Identifier)).ToList().Select(x => x.Id)
                .Concat(_delActs.Where(x => x.Identifier == 0).Select(x => x.Id)).Distinct().Select(a => new DeleteActivityCommand(a)).Cast<CommandBase>().ToArray();
            _commandSender.SendBatch(deleteCommands);
        }

        public string TotalMessage
        {
            // The total is the sum of the three category counts, which equals the number of
            // activities passed in.
            get { return string.Format("Du ønsker at slette {0} aktiviteter.", _over100StatusActs.Count + _uncommittedActs.Count + _under100StatusActs.Count); }  
        }

        public string UncommittedMessage
        {
            get { return string.Format("{0} af disse er ikke indleverede og vil kun blive slettet lokalt. De vil ikke blive slettet på Naturdatabasen af den simple grund, at de ikke eksisterer der endnu.", _uncommittedActs.Count); }
        }

        public bool UncommittedVisible
        {
            get { return _uncommittedActs.Count > 0; }  
        }

        public string Over100Message
        {
            get { return string.Format("{0} af disse er allerede afsluttede og kan derfor ikke længere slettes på Naturdatabasen (altså serveren). Du kan dog stadigt fjerne dem lokalt hvis du ikke længere ønsker at have dem på din PC.", _over100StatusActs.Count); }
        }

        public bool Over100Visible
        {
            get { return _over100StatusActs.Count > 0; }  
        }

        public string Under100Message
        {
            get { return string.Format("{0} af disse er endnu ikke afsluttede og du kan derfor vælge om disse kun skal slettes lokalt eller også på naturdatabasen. Hvis de slettes på Naturdatabasen, vil de også blive slettet lokalt på din PC og du eller andre vil ikke længere kunne finde dem.", _under100StatusActs.Count); }
        }

        public bool Under100Visible
        {
            get { return _under100StatusActs.Count > 0; }  
        }

        /// <summary>
        /// DeleteCommand and DeleteLocallyCommand share one handler and differ only in their
        /// visibility flags.
        /// </summary>
        public ICommand DeleteCommand { get { return _deleteCommand; } }
        public ICommand DeleteLocallyCommand { get { return _deleteLocallyCommand; } }
        public ICommand DeleteOnServerCommand { get { return _deleteOnServerCommand; } }
        public ICommand CancelCommand { get { return _cancelCommand; } }

        /// <summary>
        /// The plain delete button is offered only when no activity could be deleted on the server.
        /// </summary>
        public bool DeleteVisible
        {
            get { return _under100StatusActs.Count == 0; }  
        }

        /// <summary>
        /// Local deletion is offered in every case.
        /// </summary>
        public bool DeleteLocallyVisible
        {
            get { return true; }  
        }
    }
}
