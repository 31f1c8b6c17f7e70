/*
 * Base view model for registration controls that show and hide themselves when visibility trigger
 * events are published through the event aggregator. The constructor subscribes to the visible and
 * invisible events, with filters that match this control's VBVID and sub-activity. A control that
 * implements ITriggerable also listens for BuildSubActivitiesDoneEvent and replays its trigger
 * rule once sub-activities are built. Showing a control cascades visibility to its lazily created
 * Children. Dispose removes the subscriptions, disposes the children and then calls the Release
 * hook that subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public abstract class RegControlViewModelBase : NotificationObject, IDisposable
    {
        /// <summary>
        /// Resolved while fields are initialised, before the constructor body runs, so the
        /// container must be ready before any control is created.
        /// </summary>
        protected readonly IEventAggregator EventAggregator = IoC.Container.Current.Resolve<IEventAggregator>();
        private readonly VbvTriggerManager _triggerManager = IoC.Container.Current.Resolve<VbvTriggerManager>();
        /// <summary>
        /// The three tokens are kept only so that Dispose can unsubscribe the same handlers.
        /// </summary>
        private readonly SubscriptionToken _visibleToken;
        private readonly SubscriptionToken _invisibleToken;
        private readonly SubscriptionToken _buildSubActivitiesDoneEventToken;

        protected RegControlViewModelBase()
        {
            // Each instance, copies included, gets its own Id.
            _id = Guid.NewGuid();
            IsEditable = true;
            // The field is set instead of the property because the setter reads Children, which
            // would call the virtual CreateChild before a derived constructor has run.
            _isVisible = true;

            // The filter delivers an event only when its sub-activity matches this one, or when
            // this control is not in a multi sub-activity, and when the event's VBVID list
            // contains this control's VBVID. For example, with VBVID 5, a list of {3, 5} and
            // SubActivityMultiIndicator false, the event is delivered whatever its sub-activity id
            // is. A null list is never delivered.
            _visibleToken = EventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Subscribe(HandleRegVbvVisibleTriggerEvent, ThreadOption.PublisherThread, false,
                                                                                            evtData =>
                                                                                            {
                                                                                                if (evtData.SubActivityUniqueId == SubActivityUniqueId || !SubActivityMultiIndicator)
                                                                                                {
                                                                                                    if (evtData.VBVID != null)
                                                                                                    {
                                                                                                        return evtData.VBVID.Contains(VBVID);
                                                                                                    }
                                                                                                }
                                                                                                return false;
                                                                                            });
            _invisibleToken = EventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Subscribe(HandleRegVbvInvisibleTriggerEvent, ThreadOption.PublisherThread, false,
                                                                                                evtData =>
                                                                                                {
                                                                                                    if (evtData.SubActivityUniqueId == SubActivityUniqueId || !SubActivityMultiIndicator)
                                                                                                    {
                                                                                                        if(evtData.VBVID != null)
                                                                                                        {
                                                                                                            return evtData.VBVID.Contains(VBVID);
                                                                                                        }
                                                                                                    }
                                                                                                    return false;
                                                                                                });


            // A type check in a base constructor sees the runtime derived type, so only
            // triggerable subclasses get this subscription.
            if (this is ITriggerable)
            {
                _buildSubActivitiesDoneEventToken = EventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Subscribe(evt =>
                {
                    // Only controls in the main template (VBVID 0) replay their rule, because
                    // controls shown by a VBV rule are handled by the visible handler.
                    var notInMainTemplate = VBVID != 0;
                    if (notInMainTemplate)
                    {
                        return;
                    }
                    var sourceRegViewModel = this as ITriggerable;
                    if (sourceRegViewModel == null)
                    {
                        return;
                    }
                    // A selection of zero or less counts as nothing chosen, so there is no rule to
                    // fire.
                    if (sourceRegViewModel.SelectedValue <= 0)
                    {
                        return;
                    }
                    // The sub-activity id limits the triggered rule to this control's own
                    // sub-activity.
                    _triggerManager.TriggerIfHasRule(sourceRegViewModel.Identifier, sourceRegViewModel.SelectedValue,
                                                     false, SubActivityUniqueId);                                            
                }, ThreadOption.PublisherThread, false,
                _ =>
                {
                    // The filter always passes, so every publish of the event reaches the handler
                    // above.
                    return true;
                });
            }
        }

        /// <summary>
        /// Does nothing if the control is already hidden. If rules started from here reach this
        /// control again, this check stops the repeat.
        /// </summary>
        protected virtual void HandleRegVbvInvisibleTriggerEvent(RegVbvTriggerEventData evtData)
        {
            if (!IsVisible)
            {
                return;
            }
            var sourceRegViewModel = this as ITriggerable;
            if (sourceRegViewModel != null)
            {
                // The control is hidden before the trigger manager runs, so the early return above
                // already applies if the manager leads back to this control.
                IsVisible = false;
                _triggerManager.TriggerInvisible(sourceRegViewModel.Identifier, sourceRegViewModel.SelectedValue);
            }
            else
            {
                // A non-triggerable control ignores an event that carries a different sub-activity
                // id when it belongs to a multi sub-activity.
                if(evtData.SubActivityUniqueId != null && (evtData.SubActivityUniqueId != SubActivityUniqueId && SubActivityMultiIndicator))
                {
                    return;
                }
                IsVisible = false;
            }
        }

        protected virtual void HandleRegVbvVisibleTriggerEvent(RegVbvTriggerEventData evtData)
        {
            // The event is ignored when the control is already visible, or when it targets another
            // instance of a multi sub-activity.
            if (IsVisible || (evtData.SubActivityUniqueId != SubActivityUniqueId && SubActivityMultiIndicator))
            {
                return;
            }
            // When the user caused the change, the newly shown control starts from cleared values
            // plus its defaults, not from stale input.
            if (evtData.TriggerFromUserInteraction)
            {
                ResetValues();
                ApplyDefaultValues();
            }
            var sourceRegViewModel = this as ITriggerable;
            if (sourceRegViewModel != null)
            {
                // When the control reappears without user action, a kept selection above zero
                // re-fires its rule so that dependent controls follow it. Unlike the
                // sub-activities-done path, this call passes no sub-activity id.
                if (!evtData.TriggerFromUserInteraction && sourceRegViewModel.SelectedValue > 0)
                {
                    _triggerManager.TriggerIfHasRule(sourceRegViewModel.Identifier, sourceRegViewModel.SelectedValue, false);
                }
            }
            else
            {
                if (evtData.SubActivityUniqueId != null && (evtData.SubActivityUniqueId != SubActivityUniqueId && SubActivityMultiIndicator))
                {
                    return;
                }
            }
            // Set last; the setter also makes every child visible.
            IsVisible = true;
        }

        private readonly Guid _id;
        public Guid Id
        {
            get { return _id; }
        }

        public bool IsMulti { get; set; }
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public bool IsExisted { get; set; }
        public int GroupIndicator { get; set; }

        public bool IsSingle
        {
            get { return !IsMulti; }
        }

        public int Identifier { get; set; }

        /// <summary>
        /// Subclasses build the copy and can use ApplyCommonValues to carry over the shared
        /// settings.
        /// </summary>
        public abstract RegControlViewModelBase CreateCopyWithoutValue();

        /// <summary>
        /// Called by the visible handler, before ApplyDefaultValues, when the user triggered the
        /// change.
        /// </summary>
        public abstract void ResetValues();

        public bool IsEditable { get; set; }

        public bool IsReadOnly
        {
            get { return !IsEditable; }
        }

        public int DefaultSelectedCode { get; set; }

        public string SubActivityName { get; set; }

        public bool SubActivityMultiIndicator { get; set; }

        public Guid SubActivityUniqueId { get; set; }

        public string ActivityName { get; set; }

        private bool _isVisible;
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            // Setting true makes every child visible as well, while setting false leaves the
            // children as they are. The notification is raised even when the value does not
            // change.
            set
            {
                _isVisible = value;
                if(_isVisible)
                {
                    // Reading Children here creates the lazy child collection if it does not exist
                    // yet.
                    foreach (var item in Children)
                    {
                        item.IsVisible = true;
                    }
                }
                RaisePropertyChanged(() => IsVisible);
            }
        }

        public virtual int VBVID { get; set; }

        private bool _disposed;

        private ObservableCollection<RegControlViewModelBase> _children;
        public ObservableCollection<RegControlViewModelBase> Children
        {
            get
            {
                // On first read, CreateChild decides the content: null gives an empty collection,
                // anything else gives a collection holding that one child.
                if (_children == null)
                {
                    var newChild = CreateChild();
                    _children = newChild == null
                                    ? new ObservableCollection<RegControlViewModelBase>()
                                    : new ObservableCollection<RegControlViewModelBase>
                                          {
                                              newChild
                                          };
                }
                return _children;
            }
            set
            {
                _children = value;
                RaisePropertyChanged(() => Children);
            }
        }

        private string _toolTip;
        public string ToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                _toolTip = value;
                RaisePropertyChanged(() => ToolTip);
            }
        }

        public string RegexExpression { get; set; }

        public string ErrorText { get; set; }

        public SpeciesArea Area { get; set; }

        /// <summary>
        /// The base returns null, so controls that do not override this have no children.
        /// </summary>
        public virtual RegControlViewModelBase CreateChild()
        {
            return null;
        }

        /// <summary>
        /// Copies the shared configuration onto another control. Id, IsExisted, IsVisible,
        /// Children, Area and any values are not copied.
        /// </summary>
        protected void ApplyCommonValues(RegControlViewModelBase reg)
        {
            reg.IsMulti = IsMulti;
            reg.Name = Name;
            reg.IsRequired = IsRequired;
            reg.GroupIndicator = GroupIndicator;
            reg.Identifier = Identifier;
            reg.IsEditable = IsEditable;
            reg.VBVID = VBVID;
            reg.DefaultSelectedCode = DefaultSelectedCode;
            reg.ActivityName = ActivityName;
            reg.SubActivityName = SubActivityName;
            reg.SubActivityMultiIndicator = SubActivityMultiIndicator;
            reg.SubActivityUniqueId = SubActivityUniqueId;
            reg.ToolTip = ToolTip;
            reg.RegexExpression = RegexExpression;
            reg.ErrorText = ErrorText;
        }

        /// <summary>
        /// An empty hook, called after ResetValues when the user makes the control visible again.
        /// </summary>
        public virtual void ApplyDefaultValues()
        {

        }

        public virtual void AddSpeciesFromMainArea(List<SpeciesMovedEventData.SpeciesBeingMoved> speciesBeingMoveds)
        {

        }

        public virtual void RemoveSpeciesFromMainArea()
        {

        }

        /// <summary>
        /// An empty hook, run by Dispose after the subscriptions are removed and the children are
        /// disposed.
        /// </summary>
        public virtual void Release()
        {

        }

        public void Dispose()
        {
            // A second call does nothing.
            if (_disposed)
            {
                return;
            }
            EventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Unsubscribe(_visibleToken);
            EventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Unsubscribe(_invisibleToken);
            // Mirrors the constructor check, because the token exists only for triggerable
            // controls.
            if (this is ITriggerable)
            {
                EventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Unsubscribe(_buildSubActivitiesDoneEventToken);
            }
            // Uses the field, not the property, so disposing a control never creates children just
            // to dispose them.
            if (_children != null)
            {
                foreach (var item in _children)
                {
                    item.Dispose();
                }
            }
            Release();
            _disposed = true;
        }

        /// <summary>
        /// The base accepts any state and returns an empty message; subclasses override this to
        /// apply rules such as RegexExpression and ErrorText.
        /// </summary>
        public virtual bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }
    }
}
