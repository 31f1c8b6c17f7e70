/*
 * Wraps a set of activities that share one status, together with the actions that can move them
 * out of it, for display in a view. The constructor checks its inputs and copies the activities
 * into a list. It then builds one action view model per distinct action ID, each tagged with the
 * current status name, and preselects the first one. The view reads the properties, which all
 * return the stored state unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivityWithPossibleActionViewModel : NotificationObject
    {
        private readonly List<ActivityStructure> _activities;
        private readonly List<ActionViewModel> _actions;
        private readonly StatusStructure _currentStatus;

        public ActivityWithPossibleActionViewModel(IEnumerable<ActivityStructure> activities, IEnumerable<ActionRoleStructure> actions, StatusStructure currentStatus)
        {
            if (activities == null)
                throw new ArgumentNullException("acts");

            if (actions == null)
                throw new ArgumentNullException("actions");

            if (currentStatus == null)
                throw new ArgumentNullException("currentStatus");

            // The activities are copied into a list so that Message and Acts work on one fixed
            // snapshot.
            _activities = activities.ToList();
            // This must be set before BuildActionViewModels runs, because that method reads
            // _currentStatus.Name.
            _currentStatus = currentStatus;
            _actions = BuildActionViewModels(actions);
            // At least one action is required: First throws InvalidOperationException when the
            // list is empty.
            _actions.First().IsSelected = true;
        }
        

        /// <summary>
        /// Keeps only the first action for each ActionID, in input order. For example, IDs 3, 5, 3
        /// give two view models, for 3 and 5.
        /// </summary>
        private List<ActionViewModel> BuildActionViewModels(IEnumerable<ActionRoleStructure> actions)
        {
            var actionViewModels = new List<ActionViewModel>();

            foreach (var action in actions)
            {
                if (!actionViewModels.Any(p => p.Action.ActionID == action.ActionID))
                    actionViewModels.Add(new ActionViewModel() {Action = action, FromStatus = _currentStatus.Name});
            }

            return actionViewModels;
        }
        
        public string Message
        {
            get
            {
                // Only the activity count goes into this text; the status name is exposed
                // separately through StatusName.
                return string.Format("{0} af disse aktiviteter har statusen ", _activities.Count);
            }
        }

        public string StatusName
        {
            get 
            {
                return _currentStatus.Name;
            }
        }

        public List<ActionViewModel> Actions
        {
            get { return _actions; }
        } 

        public StatusStructure FromStatus
        {
            get { return _currentStatus; }
        }

        public List<ActivityStructure> Acts
        {
            get { return _activities; }
        }
    }
}
