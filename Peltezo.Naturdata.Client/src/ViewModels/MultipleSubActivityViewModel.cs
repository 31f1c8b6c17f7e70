/*
 * Groups sub-activity view models (Subs) and nested groups (Children), and shows or hides them
 * when visibility-rule events arrive through the event aggregator. The constructor subscribes to
 * visible and invisible trigger events, filtered to those whose VBVID list contains this group's
 * VBVID. Hiding collects the selected values of every triggerable control in the subs and
 * republishes an invisible event for the VBV ids the trigger manager returns, so dependent groups
 * hide in turn. AddCommand clones a template or the first sub, and RemoveCommand disposes a sub
 * and renumbers the rest. Dispose drops the subscriptions and disposes the template, subs and
 * children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MultipleSubActivityViewModel : EditableObject, IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// These tokens are kept only so Dispose can unsubscribe. The subscriptions pass false as
        /// the keep-alive argument, so Prism holds the handlers by weak reference.
        /// </summary>
        private readonly SubscriptionToken _visibleToken;
        private readonly SubscriptionToken _invisibleToken;
        private readonly VbvTriggerManager _triggerManager;
        private readonly ICommand _addCommand;
        private readonly ICommand _removeCommand;

        /// <summary>
        /// Used as template to create sub activities on demand 
        /// </summary>
        public SubActivityViewModel SubActivityAsTemplatedForAddNew { get; set; }
        public string Name { get; set; }
        public int Identifier { get; set; }
        public int VBVID { get; set; }

        public bool GeographicallyLocatedIndicator { get; set; }
        public bool MultiIndicator { get; set; }

        private bool _showAll;
        public bool IsShowAll
        {
            get
            {
                return _showAll;
            }
            set
            {
                if (value == _showAll) return;
                _showAll = value;
                RaisePropertyChanged(() => IsShowAll);
            }
        }

        private bool _isVisible;

        /// <summary>
        /// Setting true pushes visibility down to every sub and, recursively, to every child group.
        /// Setting false changes only this flag and leaves subs and children as they were. Change
        /// is raised even when the value is unchanged.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                if (_isVisible)
                {
                    foreach (var item in Subs)
                    {
                        item.IsVisbile = true;
                    }
                    foreach (MultipleSubActivityViewModel item in Children)
                    {
                        item.IsVisible = true;
                    }
                }
                RaisePropertyChanged(() => IsVisible);
            }
        }

        private SubActivityStatus _status;
        public SubActivityStatus Status
        {
            // While MultiIndicator is set and Subs is empty, the getter writes Complete into the
            // field. That stored Complete survives after subs are added, until Status is set
            // again.
            get
            {
                if (MultiIndicator && Subs.Count == 0)//for optional multi
                    _status = SubActivityStatus.Complete;
                return _status;
            }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// pass down ActivityView to sub activity which are maybe created later (new instance)
        /// </summary>
        public ActivityViewModel ActivityView { get; set; }

        private ObservableCollection<SubActivityViewModel> _subs;
        public ObservableCollection<SubActivityViewModel> Subs
        {
            // Every read copies this group's IsEditable and ActivityView onto each sub. Subs added
            // later therefore pick them up on the next read of Subs.
            get
            {
                if (_subs != null)
                {
                    foreach (var item in _subs)
                    {
                        /*it appears that newly created item has no ActivityView */
                        item.IsEditable = this.IsEditable;
                        item.ActivityView = this.ActivityView;
                    }
                }
                return _subs;
            }
            set
            {
                if (value == _subs)
                    return;
                _subs = value;
                this.RaisePropertyChanged("Subs");
            }
        }

        private ObservableCollection<MultipleSubActivityViewModel> _children;
        public ObservableCollection<MultipleSubActivityViewModel> Children
        {
            get
            {
                // Created on first read, so the loops in IsVisible, Reset and Dispose never meet
                // null.
                return _children ?? (_children = new ObservableCollection<MultipleSubActivityViewModel>());
            }
            set
            {
                if (value == _children)
                    return;
                _children = value;
                this.RaisePropertyChanged("Children");
            }
        } 

        /// <summary>
        /// The filter lambdas read VBVID when each event is published, so a VBVID assigned after
        /// construction still applies. Events with a null VBVID list are ignored. Handlers run on
        /// the publisher's thread.
        /// </summary>
        public MultipleSubActivityViewModel(IEventAggregator eventAggregator, VbvTriggerManager triggerManager)
        {
            if (triggerManager == null)
                throw new ArgumentNullException("triggerManager");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");
            _eventAggregator = eventAggregator;
            _triggerManager = triggerManager;
            this.Subs = new ObservableCollection<SubActivityViewModel>();
            IsShowAll = true;
            Status = SubActivityStatus.Incomplete;
            
            _visibleToken = _eventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Subscribe(HandleRegVbvVisibleTriggerEvent, ThreadOption.PublisherThread, false, evtData => evtData.VBVID != null && evtData.VBVID.Contains(VBVID));
            _invisibleToken = _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Subscribe(HandleRegVbvInvisibleTriggerEvent, ThreadOption.PublisherThread, false, evtData => evtData.VBVID != null && evtData.VBVID.Contains(VBVID));

            _addCommand = new DelegateCommand(DoAdd);
            _removeCommand = new DelegateCommand<SubActivityViewModel>(DoRemove);
        }

        /// <summary>
        /// Returns early if already hidden. The flag is cleared before publishing, so if the
        /// returned ids include this group's own VBVID, the re-entrant delivery stops at this
        /// check. An event is published only when at least one id comes back.
        /// </summary>
        private void HandleRegVbvInvisibleTriggerEvent(RegVbvTriggerEventData evtData)
        {
            if (!IsVisible)
                return;

            // Each reg control is passed to FindTriggers on its own, so triggerable descendants
            // are also collected. Each result becomes an (Identifier, SelectedValue) pair.
            var checkFor = from regCtrlVM in this.Subs.SelectMany(x => x.RegControlViewModels)
                           let trigger = FindTriggers(new[] { regCtrlVM })
                           from triggerElement in trigger
                           select new KeyValuePair<int, int>(triggerElement.Identifier, triggerElement.SelectedValue);

            var vbvIds = _triggerManager.GetVBVRuleControlledByTheseDefRegWithSelectedValue(checkFor);
            this.IsVisible = false;
            if (vbvIds.Count != 0)
                _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Publish(new RegVbvTriggerEventData { VBVID = vbvIds });
        }

        /// <summary>
        /// Replays every triggerable control's current value through the trigger manager, sub by
        /// sub. Multi subs pass their UniqueId so the rule is scoped to that instance. The others
        /// pass null.
        /// </summary>
        public void RaiseRegTriggersCrossMultiSubs()
        {
            foreach (var subViewModel in this.Subs)
            {
                var checkFor =
                    FindTriggers(subViewModel.RegControlViewModels)
                        .Select(x => new KeyValuePair<int, int>(x.Identifier, x.SelectedValue))
                        .ToList();
                foreach (var item in checkFor)
                {
                    if (subViewModel.MultiIndicator)
                        _triggerManager.TriggerIfHasRule(item.Key, item.Value, true, subViewModel.UniqueId);
                    else
                        _triggerManager.TriggerIfHasRule(item.Key, item.Value, true, null);
                }
            }
        }

        /// <summary>
        /// Depth-first: a control is added before its descendants, and the children of a
        /// non-triggerable control are still searched. For example, a plain container with two
        /// triggerable children yields those two children.
        /// </summary>
        private static IEnumerable<ITriggerable> FindTriggers(IEnumerable<RegControlViewModelBase> regControls)
        {
            var result = new List<ITriggerable>();
            foreach (var regCtrlVM in regControls)
            {
                var trigger = regCtrlVM as ITriggerable;
                if (trigger != null)
                    result.Add(trigger);
                if (regCtrlVM.Children.Count > 0)
                    result.AddRange(FindTriggers(regCtrlVM.Children.ToList()));
            }

            return result;
        }

        /// <summary>
        /// Ignored if already visible. Values are reset only when TriggerFromUserInteraction is
        /// true (null counts as false), so a programmatic re-show keeps the existing entries.
        /// </summary>
        private void HandleRegVbvVisibleTriggerEvent(RegVbvTriggerEventData evtData)
        {
            if (IsVisible)
                return;

            if (evtData.TriggerFromUserInteraction == true)
                Reset();

            IsVisible = true;
        }

        public ICommand AddCommand
        {
            get { return _addCommand; }
        }
        /// <summary>
        /// Needs either a template or at least one existing sub, since First() throws on an empty
        /// collection.
        /// </summary>
        private void DoAdd()
        {
            /* 
             * Th athings we are doing here:
             * 1. MultiIndicator ==1. Some sub activity can have multiple trial regarding species (old implementation)
             * The end user can add/remove new instances.
             */
            SubActivityViewModel subActivityViewModel = null;
            if (this.SubActivityAsTemplatedForAddNew != null)
                subActivityViewModel = this.SubActivityAsTemplatedForAddNew.CreateCopyWithoutValue();
            else
                subActivityViewModel = this.Subs.First().CreateCopyWithoutValue();
            subActivityViewModel.IsVisbile = true;
            // Order is taken before the Add, so the new sub gets the next zero-based position.
            // With three subs ordered 0 to 2, the new one gets 3.
            subActivityViewModel.Order = this.Subs.Count;
            this.Subs.Add(subActivityViewModel);
            subActivityViewModel.FocusOnFirstControl = true;

            RaiseSubActivityChanged();

            // Published after every add. DoRemove does not publish this event.
            _eventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Publish(true);
        }
        /// <summary>
        /// Publishes the new instance count only when the template has an old-species control whose
        /// Area is Sub. With no template, nothing is published.
        /// </summary>
        void RaiseSubActivityChanged()
        {
            if (this.SubActivityAsTemplatedForAddNew == null)
                return;
            if (!this.SubActivityAsTemplatedForAddNew.RegControlViewModels.OfType<RegOldSpeciesControlViewModel>()
                    .Any(x => SpeciesArea.Sub == x.Area))
                return;
            _eventAggregator.GetEvent<SubActivityInstancesChangedEvent>().Publish(this.Subs.Count);
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
        }

        /// <summary>
        /// A null argument is ignored. The sub is disposed before removal, and Order is renumbered
        /// 0..n-1 without gaps. Removing Order 1 from 0, 1, 2 leaves 0, 1.
        /// </summary>
        private void DoRemove(SubActivityViewModel subAct)
        {
            if (subAct == null)
                return;
            subAct.Dispose();
            this.Subs.Remove(subAct);
            for (var i = 0; i < Subs.Count; i++)
            {
                Subs[i].Order = i;
            }
            RaiseSubActivityChanged();
        }

        /// <summary>
        /// Recurses into nested groups, so the whole subtree returns to its defaults.
        /// </summary>
        private void Reset()
        {
            foreach (var sub in Subs)
            {
                sub.ResetValues();
            }
            foreach (var child in Children)
            {
                child.Reset();
            }
        }

        public void Dispose()
        {
            // Unsubscribing comes first, so no trigger event reaches the group while its subs are
            // being disposed. Child groups are disposed recursively.
            _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Unsubscribe(_invisibleToken);
            _eventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Unsubscribe(_visibleToken);
            if (SubActivityAsTemplatedForAddNew != null)
                SubActivityAsTemplatedForAddNew.Dispose();
            foreach (SubActivityViewModel sub in Subs)
            {
                sub.Dispose();
            }
            foreach (MultipleSubActivityViewModel child in Children)
            {
                child.Dispose();
            }
        }
    }
}
