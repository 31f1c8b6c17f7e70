/*
 * Drives the activity editing dialog. It lazily builds the child view models (location, station,
 * core data, documents, condition, sub-activities and revision log) and a side menu whose fixed
 * positions select between them. It keeps that menu's labels, visibility and completion icons
 * current from event aggregator events. Species move events are routed between main-area and
 * sub-area registration controls. On save it validates the visible registrations, then either
 * stores a new activity through IActivityService or sends batches of domain commands describing
 * the changes to an existing one. The Menu and SubActivityViews getters build on first access and
 * feed each other, and ReleaseEventTokens or Dispose detach the subscriptions made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Builders;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Views;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// Derives from the Prism NotificationObject for property change notification. Disposal
    /// releases the documents view, each root sub-activity view and the event subscriptions.
    /// </summary>
    public class ActivityViewModel : NotificationObject, IDisposable
    {
        private ActivityDefinitionStructure _activityDefinition;
        private readonly ProgramStructure _program;
        private readonly ProgramStructure _activityType;
        private ActivityStructure _activity;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindsorContainer _container;
        private readonly ICommand _cancelCommand;
        private readonly ICommand _saveAndCloseCommand;
        /// <summary>
        /// Menu entry ids used by Menu.First lookups. The Station and Stamdata ids double as the
        /// displayed names of their entries.
        /// </summary>
        private const string MenuLocationId = "Location";
        private const string MenuStationId = "Station";
        private const string MenuStamdataId = "Stamdata";
        private const string MenuFileId = "File";
        private const string MenuBSACSId = "BSACS";
        private const string MenuSubActivityId = "SubActivity";
        private const string MenuRevisionsId = "Revision";
        /// <summary>
        /// Program identifiers for which species may be moved between main and sub areas. They are
        /// compared with ActivityDefinition.ProgramIdentifier when the CanMove flags are set on
        /// each species registration.
        /// </summary>
        private static readonly List<int> ProgramsCanMoveSpeices = new List<int>{510};
        /// <summary>
        /// Positions in Menu: entries 0 to 4 are fixed, "Angivelser" sits at 5, and "Log" sits at 6
        /// once the per-sub-activity entries are left out of the count. Hidden entries still occupy
        /// their index.
        /// </summary>
        private const int MenuSubActivityIndex = 5;
        private const int MenuRevisionsIndex = 6;
        /// <summary>
        /// Set during save when any pinpoint registration has no point selected at all; in that
        /// case the save stops before anything is stored.
        /// </summary>
        private bool _warnUserBeforeSaveBecauseOfBadPinpointData;
        /// <summary>
        /// Tokens are kept so ReleaseEventTokens can unsubscribe. _tokenUnsubscribed makes that
        /// release run once even when save-and-close and Dispose both call it.
        /// </summary>
        private SubscriptionToken _regVbvVisibleTriggerEventToken;
        private SubscriptionToken _regVbvInvisibleTriggerEventToken;
        private SubscriptionToken _subActivityInstanceChangedEventToken;
        private SubscriptionToken _moveSpeciesEventToken;
        private SubscriptionToken _buildSubActivitiesDoneEventToken;
        private bool _tokenUnsubscribed;

        public ActivityViewModel(ActivityDefinitionStructure activityDefinition, ActivityStructure activity,
            ProgramStructure program, ProgramStructure activityType,
            IEventAggregator eventAggregator, IWindsorContainer container, ActivityStatusChecker statusChecker, bool forceDisableStation = false)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (activityDefinition == null)
            {
                throw new ArgumentNullException("activityDefinition");
            }

            if (program == null)
            {
                throw new ArgumentNullException("program");
            }

            if (activityType == null)
            {
                throw new ArgumentNullException("activityType");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            if (statusChecker == null)
            {
                throw new ArgumentNullException("statusChecker");
            }

            _container = container;

            _eventAggregator = eventAggregator;

            ActivityDefinition = activityDefinition;

            _activity = activity;

            _program = program;

            _activityType = activityType;

            // Subscribing first means BuildSubActivitiesDoneEvent, which is published while Menu
            // builds the sub-activity views a few lines below, already reaches
            // BuildSubActivitiesDone.
            SubscribeEvents();

            ForceDisableStation = forceDisableStation;

            BuildDialogTitle(_activity.Location == null ? string.Empty : _activity.Location.Name);
            IsSavePressed = false;
            IsEditable = true;
            IsOpen = true;

            // For an existing activity, editability comes from the status checker. The menu icons
            // then reflect the saved completion state; this first Menu access builds the whole
            // menu and sub-activity tree.
            if (!IsAddMode)
            {
                IsEditable = statusChecker.IsEditable(_activity);
                UpdateSubActivityMenuStatus();
            }

            // Running the SelectedView setter with 0 builds Menu in add mode and hides every
            // per-sub-activity entry, since 0 is below the sub-activity range.
            SelectedView = 0;

            ConfirmBeforeClosing = true;

            // Cancel only flips IsOpen. Subscriptions are released later through Dispose.
            _cancelCommand = new DelegateCommand(() => IsOpen = false);
            _saveAndCloseCommand = new DelegateCommand<string>(DoSaveAndClose);
        }

        /// <summary>
        /// Rewrites the files menu label from the documents view count. It reads the _documentsView
        /// field directly, so it relies on DocumentsView having been created already.
        /// </summary>
        private void HandleDocumentChangedEvent(DocumentStructure obj)
        {
            (Menu.First(x => x.Id == MenuFileId)).Name = "Filer og fotos (" + _documentsView.DocumentCount + ")";
        }

        /// <summary>
        /// Five subscriptions keep tokens for ReleaseEventTokens. The location-name subscription is
        /// removed by passing the BuildDialogTitle delegate instead of a token.
        /// </summary>
        private void SubscribeEvents()
        {
            _regVbvVisibleTriggerEventToken = _eventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Subscribe(HandleRegVbvVisibleTriggerEvent);
            _regVbvInvisibleTriggerEventToken = _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Subscribe(HandleRegVbvInvisibleTriggerEvent);
            _subActivityInstanceChangedEventToken = _eventAggregator.GetEvent<SubActivityInstancesChangedEvent>().Subscribe(HandleSubActivityInstancesChangedEvent);
            _moveSpeciesEventToken = _eventAggregator.GetEvent<SpeciesMovedEvent>().Subscribe(HandleSpeciesMovedEvent);
            _eventAggregator.GetEvent<LocationNameChangedEvent>().Subscribe(BuildDialogTitle);
            _eventAggregator.GetEvent<DocumentChangedEvent>().Subscribe(HandleDocumentChangedEvent);
            _eventAggregator.GetEvent<DocumentDeletedEvent>().Subscribe(HandleDocumentDeletedEvent);
            _buildSubActivitiesDoneEventToken = _eventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Subscribe(BuildSubActivitiesDone);
        }

        /// <summary>
        /// Publishing happens at the end of the SubActivityViews build, after _subActivityViews is
        /// assigned, so this loop sees the finished root collection instead of starting a second
        /// build. The bool payload is ignored.
        /// </summary>
        private void BuildSubActivitiesDone(bool evt)
        {
            foreach (var sub in SubActivityViews)
            {
                sub.RaiseRegTriggersCrossMultiSubs();
            }
        }

        /// <summary>
        /// Decrements the number inside the parentheses of the files label. For example, "Filer og
        /// fotos (3)" gives the group "3", and the label becomes "(2)". At 0 the label is left
        /// unchanged. int.Parse throws if the label loses its "(n)" form, which the Menu build and
        /// HandleDocumentChangedEvent both produce.
        /// </summary>
        private void HandleDocumentDeletedEvent(Guid obj)
        {
            var menu = Menu.First(x => x.Id == MenuFileId);
            var match = Regex.Match(menu.Name, @"\(([^)]*)\)");
            var val = int.Parse(match.Groups[1].Value);

            if (val == 0)
            {
                return;
            }

            menu.Name = "Filer og fotos (" + (val - 1) + ")";
        }

        /// <summary>
        /// Safe to call repeatedly because of the flag. It also disposes the location view, which
        /// is created by the first Menu build through LocationView.
        /// </summary>
        public void ReleaseEventTokens()
        {
            if (_tokenUnsubscribed)
            {
                return;
            }

            _eventAggregator.GetEvent<RegVbvVisibleTriggerEvent>().Unsubscribe(_regVbvVisibleTriggerEventToken);
            _eventAggregator.GetEvent<RegVbvInvisibleTriggerEvent>().Unsubscribe(_regVbvInvisibleTriggerEventToken);
            _eventAggregator.GetEvent<SubActivityInstancesChangedEvent>().Unsubscribe(_subActivityInstanceChangedEventToken);
            _eventAggregator.GetEvent<SpeciesMovedEvent>().Unsubscribe(_moveSpeciesEventToken);
            _eventAggregator.GetEvent<LocationNameChangedEvent>().Unsubscribe(BuildDialogTitle);
            _eventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Unsubscribe(_buildSubActivitiesDoneEventToken);
            _tokenUnsubscribed = true;

            _locationView.Dispose();
        }

        private void HandleRegVbvInvisibleTriggerEvent(RegVbvTriggerEventData regVbvTriggerEventData)
        {
            ShowHideSubActivitiesBaseOneVbv(regVbvTriggerEventData, false);
        }

        private void HandleRegVbvVisibleTriggerEvent(RegVbvTriggerEventData regVbvTriggerEventData)
        {
            ShowHideSubActivitiesBaseOneVbv(regVbvTriggerEventData, true);
        }

        /// <summary>
        /// The int payload is ignored. Any change in sub-activity instances triggers a recount of
        /// sub-area registrations and refreshes the move flags.
        /// </summary>
        private void HandleSubActivityInstancesChangedEvent(int obj)
        {
            CheckIfSubAreaAvailableAndPublishEvent();
        }

        /// <summary>
        /// Targets are searched only in the Subs of the root multi view models, not in their
        /// Children. OneSubReg moves to the first sub-area registration, and TwoSpeciesRegSetReg to
        /// the second; each clears the source only when that target exists. ThreeRegs moves to up
        /// to the first two sub-area registrations and always clears the source, even when none
        /// were found. The two Select cases open a chooser dialog instead.
        /// </summary>
        private void HandleSpeciesMovedEvent(SpeciesMovedEventData data)
        {
            switch (data.Where)
            {
                case MovedWhere.OneSubReg:
                    var oneFromSubRegs = _subActivityViews.SelectMany(x => x.Subs)
                        .SelectMany(x => x.RegControlViewModels)
                        .Where(x => x.Area == SpeciesArea.Sub);
                    var oneSubReg = oneFromSubRegs.FirstOrDefault();
                    if (oneSubReg != null)
                    {
                        oneSubReg.AddSpeciesFromMainArea(data.SpeciesBeingMoveds);
                        RemoveSpeciesFromSelectedReg(data.FromRegId);
                    }
                    break;
                case MovedWhere.TwoSpeciesRegSetReg:
                    var twoFromSubRegs = _subActivityViews.SelectMany(x => x.Subs)
                        .SelectMany(x => x.RegControlViewModels)
                        .Where(x => x.Area == SpeciesArea.Sub)
                        .ToList();
                    if (twoFromSubRegs.Count >= 2)
                    {
                        twoFromSubRegs[1].AddSpeciesFromMainArea(data.SpeciesBeingMoveds);
                        RemoveSpeciesFromSelectedReg(data.FromRegId);
                    }
                    break;
                case MovedWhere.ThreeRegs:
                    var threeFromSubRegs = _subActivityViews.SelectMany(x => x.Subs)
                        .SelectMany(x => x.RegControlViewModels)
                        .Where(x => x.Area == SpeciesArea.Sub)
                        .Take(2)
                        .ToList();
                    threeFromSubRegs.ForEach(x => x.AddSpeciesFromMainArea(data.SpeciesBeingMoveds));
                    RemoveSpeciesFromSelectedReg(data.FromRegId);
                    break;
                case MovedWhere.SubSelectReg:
                    DisplaySelectSubAreaSpecies(data);
                    break;
                case MovedWhere.MainSelectReg:
                    DisplaySelectMainAreaSpecies(data);
                    break;
            }            
        }

        /// <summary>
        /// Offers every sub-area registration in a chooser. Entries are numbered from 1 within each
        /// SubActivityName group. For example, two registrations named "Arter" in sub-activity "A"
        /// are listed as "A - Arter - 1" and "A - Arter - 2". The chooser is added to the active
        /// window's content grid, and the callback runs when the user confirms.
        /// </summary>
        private void DisplaySelectSubAreaSpecies(SpeciesMovedEventData data)
        {
            var allSubRegs = _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .Where(x => x.Area == SpeciesArea.Sub)
                .ToList();
            var regItems = new List<MoveSpeciesViewModel.RegItem>();
            foreach (var subGroup in allSubRegs.GroupBy(x => x.SubActivityName))
            {
                var i = 1;
                foreach (var reg in subGroup)
                {
                    regItems.Add(new MoveSpeciesViewModel.RegItem(reg.Id, string.Format("{0} - {1} - {2}", subGroup.Key, reg.Name, i)));
                    ++i;
                }
            }

            var viewModel = new MoveSpeciesViewModel(regItems, delegate(List<Guid> selectedRegIds)
                {
                    // An empty or null selection moves nothing, and the source registration keeps
                    // its species.
                    if(selectedRegIds == null || selectedRegIds.Count == 0)
                    {
                        return;
                    }
                    var toMoveRegs = allSubRegs.Where(x => selectedRegIds.Contains(x.Id)).ToList();
                    toMoveRegs.ForEach(x => x.AddSpeciesFromMainArea(data.SpeciesBeingMoveds));
                    RemoveSpeciesFromSelectedReg(data.FromRegId);
                });
            AppWindowHelper.AddControlToCurrentActiveContentGrid(new Views.UserControls.MoveSpeciesView
                {
                    DataContext = viewModel
                });
        }

        /// <summary>
        /// Unlike the sub-area chooser, this considers only root multi view models that are visible
        /// and registrations in the main area. With exactly one candidate, the species move at once
        /// without a dialog. With zero candidates, an empty chooser is shown.
        /// </summary>
        private void DisplaySelectMainAreaSpecies(SpeciesMovedEventData data)
        {
            var mainRegs = _subActivityViews
                .Where(p => p.IsVisible)
                .SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .Where(x => x.Area == SpeciesArea.Main)
                .ToList();

            if(mainRegs.Count == 1)
            {
                var oneMainReg = mainRegs.FirstOrDefault();
                if (oneMainReg != null)
                {
                    oneMainReg.AddSpeciesFromMainArea(data.SpeciesBeingMoveds);
                }
                RemoveSpeciesFromSelectedReg(data.FromRegId);
                return;
            }

            var regItems = new List<MoveSpeciesViewModel.RegItem>();
            foreach (var subGroup in mainRegs.GroupBy(x => x.SubActivityName))
            {
                var i = 1;
                foreach(var reg in subGroup)
                {
                    regItems.Add(new MoveSpeciesViewModel.RegItem(reg.Id, string.Format("{0} - {1} - {2}", subGroup.Key, reg.Name, i)));
                    ++i;
                }
            }

            var viewModel = new MoveSpeciesViewModel(regItems, delegate(List<Guid> selectedRegIds)
                {
                    if (selectedRegIds == null || selectedRegIds.Count == 0)
                    {
                        return;
                    }
                    var regsToMove = mainRegs.Where(x => selectedRegIds.Contains(x.Id)).ToList();
                    regsToMove.ForEach(x => x.AddSpeciesFromMainArea(data.SpeciesBeingMoveds));
                    RemoveSpeciesFromSelectedReg(data.FromRegId);
                })
                {
                    Introduction = "Vælg specifikke hovedområde(r) hvortil de valgte arter skal flyttes:"
                };
            AppWindowHelper.AddControlToCurrentActiveContentGrid(new Views.UserControls.MoveSpeciesView
                {
                    DataContext = viewModel
                });
        }

        /// <summary>
        /// Looks the source up by Id among all root Subs registrations and clears its main-area
        /// species. Callers add the species to the targets first, so if the Id is not found, the
        /// ArgumentException comes after the targets already hold the species.
        /// </summary>
        private void RemoveSpeciesFromSelectedReg(Guid regId)
        {
            var selectedReg = _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .FirstOrDefault(x => x.Id == regId);
            if (selectedReg == null)
            {
                throw new ArgumentException("Cannot find reg with id: " + regId);
            }
            selectedReg.RemoveSpeciesFromMainArea();
        }

        /// <summary>
        /// Does nothing before SubActivityViews exists. The event carries a collection of rule ids,
        /// and each root view whose VBVID is in it gets its menu entry shown or hidden. Single
        /// throws if that root has no menu entry or more than one. Only menu entry visibility
        /// changes here; the view model's own IsVisible is left alone.
        /// </summary>
        private void ShowHideSubActivitiesBaseOneVbv(RegVbvTriggerEventData eventData, bool visible)
        {
            if (_subActivityViews == null)
            {
                return;
            }

            var ruleIds = eventData.VBVID;
            var concerned = _subActivityViews.Where(x => ruleIds.Contains(x.VBVID)).ToList();
            if (concerned.Count == 0)
            {
                return;
            }

            var existingMenus = Menu.OfType<SubActivityMenuView>().ToList();
            foreach (var sub in concerned)
            {
                var subMenu = existingMenus.Single(x => x.SubActivityIdentifier == sub.Identifier);
                // A non-multi sub-activity that turns visible from hidden is marked Incomplete.
                if (!sub.MultiIndicator && !subMenu.IsVisible && visible)
                {
                    subMenu.Status = SubActivityStatus.Incomplete;
                }
                subMenu.IsVisible = visible;
            }
        }

        /// <summary>
        /// Builds "program activityType" and appends " : location" when a location name is present.
        /// For example, "P", "T" and "L" give "P T : L". Also the LocationNameChangedEvent handler.
        /// Registration view models are built with DialogTitle, so they keep the title current when
        /// they were created.
        /// </summary>
        private void BuildDialogTitle(string locationName)
        {
            var title = _program.Name + " " + _activityType.Name;
            if (!string.IsNullOrEmpty(locationName))
            {
                title = title + " : " + locationName;
            }
            DialogTitle = title;
        }

        private string _dialogTitle;
        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                if (_dialogTitle == value)
                {
                    return;
                }

                _dialogTitle = value;

                // no need for notifications on dialog title as it won't change once set...
            }
        }

        /// <summary>
        /// True for a null activity or one whose Id is Guid.Empty, meaning it has never been saved.
        /// </summary>
        public bool IsAddMode
        {
            get { return (_activity == null) || (_activity.Id == Guid.Empty); }
        }

        public bool IsEditable { get; private set; }

        public bool ForceDisableStation { get; private set; }

        private bool _isOpen;
        /// <summary>
        /// Bound open state of the dialog. Setting it to false closes the dialog; only real changes
        /// raise a notification.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                if (value == _isOpen)
                {
                    return;
                }

                _isOpen = value;

                RaisePropertyChanged(() => IsOpen);
            }
        }

        /// <summary>
        /// Cleared just before closing after a successful save-and-close.
        /// </summary>
        public bool ConfirmBeforeClosing { get; set; }

        private ObservableCollection<MenuView> _menu;
        private int _selectedView;
        private int _subActivityBringToViewIndex;
        private ObservableCollection<MultipleSubActivityViewModel> _subActivityViews;

        /// <summary>
        /// Built once and in a fixed order, because SelectedView maps menu positions onto view
        /// pages. Building it reads LocationView and SubActivityViews, so both get created here.
        /// Hidden entries, such as Station when the activity type has none or "Tilstand" outside
        /// edit mode, still keep their index.
        /// </summary>
        public ObservableCollection<MenuView> Menu
        {
            get
            {
                if (_menu == null)
                {
                    var newMenu = new List<MenuView>();

                    newMenu.Add(new StatelessMenuView
                    {
                        Name = "Lokalitet",
                        ImageUri = new Uri(LocationView.IsConsideredAsCompleted ? "/Images/complete32.png" : "/Images/uncomplete32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuLocationId,
                        IsVisible = true
                    }); 
                    
                    newMenu.Add(new StatelessMenuView
                    {
                        Name = MenuStationId,
                        ImageUri = new Uri(IsAddMode ? "/Images/uncomplete32.png" : "/Images/complete32.png", UriKind.RelativeOrAbsolute), // if the user chooses a station, change the image to completed
                        Id = MenuStationId,
                        IsVisible = IsStationViewVisible
                    });


                    
                    newMenu.Add(new StatelessMenuView
                    {
                        Name = MenuStamdataId,
                        ImageUri = new Uri(IsAddMode ? "/Images/uncomplete32.png" : "/Images/complete32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuStamdataId,
                        IsVisible = true
                    });

                    // The "(n)" suffix must stay parseable by HandleDocumentDeletedEvent.
                    newMenu.Add(new StatelessMenuView
                    {
                        Name = _activity.DocumentStructures == null
                            ? "Filer og fotos (0)"
                            : "Filer og fotos (" + _activity.DocumentStructures.Count + ")",
                        ImageUri = new Uri("/Images/complete32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuFileId,
                        IsVisible = true
                    });
                    
                    // The !IsAddMode check short-circuits, so BSACSs is only read for an existing
                    // activity.
                    newMenu.Add(new StatelessMenuView
                    {
                        Name = "Tilstand",
                        ImageUri = new Uri("/Images/complete32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuBSACSId,
                        IsVisible = !IsAddMode && _activity.BSACSs.Count > 0
                    });
                    
                    
                    newMenu.Add(new StatelessMenuView
                    {
                        Name = "Angivelser",
                        ImageUri = new Uri(IsAddMode ? "/Images/uncomplete32.png" : "/Images/complete32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuSubActivityId,
                        IsVisible = true
                    });

                    // Adds one entry per root sub-activity, not per child. Each entry starts
                    // hidden and becomes visible only through SelectedView or the visibility
                    // trigger events.
                    newMenu.AddRange(SubActivityViews.Select(x => new SubActivityMenuView
                    {
                        Name = x.Name,
                        Status = x.Status,
                        IsVisible = false,
                        SubActivityIdentifier = x.Identifier,
                        Id = x.Identifier.ToString(CultureInfo.CurrentCulture)
                    }));

                    newMenu.Add(new StatelessMenuView
                    {
                        Name = "Log",
                        ImageUri = new Uri("/Images/logs32.png", UriKind.RelativeOrAbsolute),
                        Id = MenuRevisionsId,
                        IsVisible = true
                    });

                    _menu = new ObservableCollection<MenuView>(newMenu);
                }

                return _menu;
            }
            set
            {
                if (value == _menu)
                {
                    return;
                }

                _menu = value;
                RaisePropertyChanged("Menu");
            }
        }

        /// <summary>
        /// With k sub-activity entries, Menu holds 7+k items: 0 to 5 fixed, the sub entries at 6 to
        /// 5+k, and Log at 6+k. For example, with k=3, value 7 is in range 5 to 8, scrolls to
        /// sub-activity 1, and selects page 5. Value 5 gives index -1, clamped to 0. Value 9 (Log)
        /// is at least 6+3, so it maps to page 6. The views therefore only ever see pages 0 to 6.
        /// </summary>
        public int SelectedView
        {
            get { return _selectedView; }
            set
            {
                var sub = 5;
                var subActivityVisible = sub <= value && value < (Menu.Count - 1);
                // A sub entry stays hidden while its view model is invisible. Otherwise it follows
                // whether the sub-activity range is selected.
                var subMenus = Menu.Where(x => x is SubActivityMenuView).Cast<SubActivityMenuView>().ToList();
                subMenus.ForEach(x =>
                {
                    var viewModel = SubActivityViews.FirstOrDefault(c => c.Identifier == x.SubActivityIdentifier);
                    if(viewModel != null && !viewModel.IsVisible)
                    {
                        x.IsVisible = false;
                    }
                    else
                    {
                        x.IsVisible = subActivityVisible;
                    }
                });
                if(subActivityVisible)
                {
                    var subActivityIndex = value - (sub) - 1;
                    if(subActivityIndex < 0)
                    {
                        subActivityIndex = 0;
                    }
                    if (SubActivityViews.Count > subActivityIndex)
                    {
                        SubActivityBringToViewIndex = subActivityIndex;
                    }
                    value = sub;
                }
                else if (value >= (MenuRevisionsIndex + subMenus.Count))
                {
                    value = MenuRevisionsIndex;
                }

                ShowHideAllSubActivitiesVisibility = subActivityVisible
                                                         ? Visibility.Visible
                                                         : Visibility.Hidden;

                _selectedView = value;

                RaisePropertyChanged("SelectedView");
            }
        }

        /// <summary>
        /// Notifies on every set, even with an unchanged value, so selecting the same sub-activity
        /// again raises the notification again.
        /// </summary>
        public int SubActivityBringToViewIndex
        {
            get { return _subActivityBringToViewIndex; }
            set
            {
                _subActivityBringToViewIndex = value;
                RaisePropertyChanged("SubActivityBringToViewIndex");
            }
        }

        public ActivityDefinitionStructure ActivityDefinition
        {
            get { return _activityDefinition; }
            set
            {
                _activityDefinition = value;
                RaisePropertyChanged("ActivityDefinition");
            }
        }

        /// <summary>
        /// Built once. In add mode, each root definition (ParentId 0) gets a data-less view model
        /// with its direct children attached. In edit mode, every definition gets a view model
        /// filled from the saved sub-activities that share its id; the roots then collect their
        /// direct children. Only two levels are assembled, and Single throws on duplicate
        /// definition ids. The getter then refreshes the move flags, publishes
        /// BuildSubActivitiesDoneEvent, and pushes IsEditable to each root.
        /// </summary>
        public ObservableCollection<MultipleSubActivityViewModel> SubActivityViews
        {
            get
            {
                if (_subActivityViews == null)
                {

                    if (IsAddMode)
                    {
                        // create empty model for view
                        var view = ActivityDefinition.SubActivityDefinitionStructures
                                                     .Where(x => x.ParentId == 0) // just the root ones...
                                                     .Select(a =>
                                                         {
                                                             var multiSub =
                                                                 CreateViewModelWithoutDataForSubActivity(
                                                                     a);
                                                             var children =
                                                                 ActivityDefinition.
                                                                     SubActivityDefinitionStructures
                                                                                   .Where(
                                                                                       x =>
                                                                                       x.ParentId == a.Id)
                                                                                   .Select(
                                                                                       CreateViewModelWithoutDataForSubActivity)
                                                                                   .ToList();
                                                             if (children.Count > 0)
                                                             {
                                                                 multiSub.Children =
                                                                     new
                                                                         ObservableCollection
                                                                         <
                                                                             MultipleSubActivityViewModel
                                                                             >
                                                                         (children);
                                                             }
                                                             return multiSub;
                                                         })
                                                     .ToList();

                        _subActivityViews = new ObservableCollection<MultipleSubActivityViewModel>(view);
                    }
                    else
                    {
                        var list = new List<MultipleSubActivityViewModel>();

                        foreach (var subDef in ActivityDefinition.SubActivityDefinitionStructures)
                        {
                            // we might have more subs of the same type... However, definitions should all be in order...
                            var subs = _activity.SubActivityStructures.Where(x => x.SubActivityDefinitionIdentifier == subDef.Id)
                                        .OrderBy(x => x.Order)
                                        .ToList();

                            if (subs.Count == 0)
                            {
                                list.Add(CreateViewModelWithoutDataForSubActivity(subDef)); // just to make us able to add a sub
                            }
                            else
                            {
                                // we still need the one for add new sub...
                                var tempForInnerAddNewUse = CreateViewModelWithoutDataForSubActivity(subDef);
                                var subViews = new List<SubActivityViewModel>();

                                foreach (var sub in subs)
                                {
                                    // The builder chain reads inside out: Build, then fill with
                                    // the saved data, set the program, set editability, and attach
                                    // the saved location with the activity status code.
                                    var subMultiView = SubActivityBuilder.WithLocation(SubActivityBuilder.WithEditable(SubActivityBuilder.WithProgram(SubActivityBuilder.WithData(SubActivityBuilder.Build(subDef, this), sub), _activityType), IsEditable), subDef, sub.Location, _activity.StatusCode);
                                    // Registrations follow GroupIndicator, then SortOrder, and are
                                    // editable only when the activity is editable and the
                                    // definition is not IsNonEditable.
                                    var regsView = subDef.RegDefinitionStructures.OrderBy(x => x.GroupIndicator).ThenBy(a => a.SortOrder)
                                                         .Select(reg => SubActivityRegBuilder.WithData(
                                                                             SubActivityRegBuilder.DecideArea(
                                                                                  SubActivityRegBuilder.ApplyVBVIDRule(
                                                                                    SubActivityRegBuilder.WithSubActivity(
                                                                                         SubActivityRegBuilder.WithActivityName(SubActivityRegBuilder.Editable(SubActivityRegBuilder.Build(reg), IsEditable && !reg.IsNonEditable), DialogTitle),
                                                                                         // use this instead of subDef.Name because we want new instances to be properly set too
                                                                                         // it might break client sorting functionality for new items but whatever... it's current functionality that we want to support
                                                                                         tempForInnerAddNewUse.Name,
                                                                                         subMultiView.MultiIndicator,
                                                                                         subMultiView.UniqueId)),
                                                                              subDef), sub)).ToList();
                                    subMultiView.RegControlViewModels = new ObservableCollection<RegControlViewModelBase>(regsView);

                                    subViews.Add(subMultiView);
                                }

                                // The saved instances, ordered by Order, replace the template's
                                // Subs. The template sub itself remains only as
                                // SubActivityAsTemplatedForAddNew.
                                tempForInnerAddNewUse.Subs = new ObservableCollection<SubActivityViewModel>(subViews.OrderBy(x => x.Order));
                                list.Add(tempForInnerAddNewUse);
                            }
                        }

                        // build the multi subs now base all the subs are loaded into the view
                        var parentCategories = ActivityDefinition.SubActivityDefinitionStructures
                                                                 .Where(x => x.ParentId == 0)
                                                                 .Select(x => x.Id);

                        var root = new List<MultipleSubActivityViewModel>();
                        foreach(var id in parentCategories)
                        {
                            var ptm = list.Single(x => x.Identifier == id);
                            var children = ActivityDefinition.SubActivityDefinitionStructures
                                                             .Where(x => x.ParentId == id)
                                                             .Select(x => list.Single(c => c.Identifier == x.Id))
                                                             .ToList();
                            if (children.Count > 0)
                            {
                                ptm.Children = new ObservableCollection<MultipleSubActivityViewModel>(children);
                            }
                            root.Add(ptm);
                        }

                        _subActivityViews = new ObservableCollection<MultipleSubActivityViewModel>(root);
                        CheckIfSubAreaAvailableAndPublishEvent();
                    }

                    UpdateAreaMovingSupportForAllRegs();
                    // Published only after _subActivityViews is assigned. A handler that reads
                    // SubActivityViews again therefore gets the built collection.
                    _eventAggregator.GetEvent<BuildSubActivitiesDoneEvent>().Publish(true);
                    foreach(var sub in _subActivityViews)
                    {
                        sub.IsEditable = IsEditable;
                    }
                }
                return _subActivityViews;
            }
        }

        /// <summary>
        /// Both availability flags are computed over the whole tree before either is applied, so
        /// every registration sees the same answer.
        /// </summary>
        private void UpdateAreaMovingSupportForAllRegs()
        {
            var hasMovingFromMainToSubAreaSupport = HasMovingFromMainToSubAreaSupport();
            UpdateMovingFromMainToSubAreaSupport(hasMovingFromMainToSubAreaSupport);
            var hasMovingFromSubBackToMainAreaSupport = HasMovingFromSubBackToMainAreaSupport();
            UpdateMovingFromSubBackToMainAreaSupport(hasMovingFromSubBackToMainAreaSupport);
        }

        /// <summary>
        /// Counts old-species registrations in the sub area among real sub instances; template-only
        /// registrations are not counted. The count is published for listeners.
        /// </summary>
        private void CheckIfSubAreaAvailableAndPublishEvent()
        {
            UpdateAreaMovingSupportForAllRegs();
            var subAreaCount = _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .Count(reg =>
                {
                    var oldReg = reg as RegOldSpeciesControlViewModel;
                    return oldReg != null && oldReg.Area == SpeciesArea.Sub;
                });
            _eventAggregator.GetEvent<SubActivityWithSubAreaChangedEvent>().Publish(subAreaCount);
        }

        /// <summary>
        /// Template registrations are included, so a sub-area registration defined in a multi
        /// sub-activity with no instances yet still enables moving.
        /// </summary>
        private bool HasMovingFromMainToSubAreaSupport()
        {
            return _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .OfType<RegOldSpeciesControlViewModel>()
                .Concat(_subActivityViews.SelectMany(x => x.SubActivityAsTemplatedForAddNew.RegControlViewModels).OfType<RegOldSpeciesControlViewModel>())
                .Any(reg => reg.Area == SpeciesArea.Sub);
        }

        private bool HasMovingFromSubBackToMainAreaSupport()
        {
            return _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .OfType<RegOldSpeciesControlViewModel>()
                .Concat(_subActivityViews.SelectMany(x => x.SubActivityAsTemplatedForAddNew.RegControlViewModels).OfType<RegOldSpeciesControlViewModel>())
                .Any(reg => reg.Area == SpeciesArea.Main);
        }

        /// <summary>
        /// A registration can move to the sub area only when a sub-area registration exists
        /// somewhere, it is itself in the main area, and the program is listed in
        /// ProgramsCanMoveSpeices. The flags are set on registrations reached through Subs, which
        /// for a non-multi view includes its template sub.
        /// </summary>
        private void UpdateMovingFromMainToSubAreaSupport(bool areaSupport)
        {
            var intToMainAreaRegs = _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .OfType<RegOldSpeciesControlViewModel>();
            intToMainAreaRegs.ToList().ForEach(reg =>
            {
                reg.CanMoveFromMainToSubArea = areaSupport && reg.Area == SpeciesArea.Main && ProgramsCanMoveSpeices.Contains(ActivityDefinition.ProgramIdentifier);
            });
        }
        
        /// <summary>
        /// Mirror image of the method above: a sub-area registration gets the move-back flag when
        /// any main-area registration exists and the program is listed.
        /// </summary>
        private void UpdateMovingFromSubBackToMainAreaSupport(bool areaSupport)
        {
            var intToMainAreaRegs = _subActivityViews.SelectMany(x => x.Subs)
                .SelectMany(x => x.RegControlViewModels)
                .OfType<RegOldSpeciesControlViewModel>();
            intToMainAreaRegs.ToList().ForEach(reg =>
            {
                reg.CanMoveFromSubBackToMainArea = areaSupport && reg.Area == SpeciesArea.Sub && ProgramsCanMoveSpeices.Contains(ActivityDefinition.ProgramIdentifier);
            });
        }

        /// <summary>
        /// Builds an empty sub-activity from its definition and wraps it in a container-resolved
        /// multi view model. The view starts visible only when the definition's VBVID is 0. A multi
        /// definition gets empty Subs, and the template is used only for adding instances. A
        /// non-multi definition uses the template itself as its one sub, so editing that sub edits
        /// the template.
        /// </summary>
        private MultipleSubActivityViewModel CreateViewModelWithoutDataForSubActivity(SubActivityDefinitionStructure definition)
        {
            var sub = SubActivityBuilder.WithEditable(SubActivityBuilder.WithProgram(SubActivityBuilder.Build(definition, this), _activityType), IsEditable);
            var regs = definition.RegDefinitionStructures
                                 .OrderBy(x => x.GroupIndicator).ThenBy(a => a.SortOrder)
                                 .Select(reg => SubActivityRegBuilder.DecideArea(
                                                     SubActivityRegBuilder.ApplyVBVIDRule(
                                                         SubActivityRegBuilder.WithSubActivity(
                                                             SubActivityRegBuilder.WithActivityName(
                                                                SubActivityRegBuilder.Editable(SubActivityRegBuilder.Build(reg), IsEditable && !reg.IsNonEditable), DialogTitle), definition.Name, definition.MultiIndicator, sub.UniqueId)), definition))
                                 .ToList();
            sub.RegControlViewModels = new ObservableCollection<RegControlViewModelBase>(regs);

            var multi = _container.Resolve<MultipleSubActivityViewModel>();
            multi.ActivityView = this;
            multi.Name = sub.Name;
            multi.Identifier = definition.Id;
            multi.IsVisible = definition.VBVID == 0;
            multi.VBVID = definition.VBVID;
            multi.MultiIndicator = sub.MultiIndicator;
            multi.GeographicallyLocatedIndicator = sub.GeographicallyLocatedIndicator;
            multi.SubActivityAsTemplatedForAddNew = sub;
            multi.IsShowAll = !definition.IsDefaultCollapsed;
            multi.Subs = sub.MultiIndicator ? new ObservableCollection<SubActivityViewModel>() // no actual data for subs exists in this case... Resetting...
                                            : new ObservableCollection<SubActivityViewModel>(new[] { sub }); // we are not multi... thus we just need one...

            return multi;
        }

        private ActivityCoreDataViewModel _coreDataView;
        public ActivityCoreDataViewModel CoreDataView
        {
            get
            {
                if (_coreDataView == null)
                {
                    // Core data is built from the activity, then marked editable and filled with
                    // the activity's values.
                    _coreDataView = ActivityCoreDataBuilder.WithActivity(ActivityCoreDataBuilder.Editable(ActivityCoreDataBuilder.BuildCoreDataFromDefinitions(_activity), IsEditable), _activity);
                }

                return _coreDataView;
            }
        }

        private LocationViewModel _locationView;
        public LocationViewModel LocationView
        {
            get
            {
                if (_locationView == null)
                {

                    // Add mode starts from an empty LocationStructure. Windsor matches the
                    // anonymous object's locationData property to the constructor parameter of
                    // that name.
                    var loc = IsAddMode ? new LocationStructure() : _activity.Location;
                    _locationView = _container.Resolve<LocationViewModel>(new
                    {
                        locationData = loc
                    });
                    _locationView.FromActivityIdentifier = _activity.Identifier;
                    _locationView.ActivityStatusCode = _activity.StatusCode;
                    _locationView.IsUserGroupingMainAreaVisible = _activityType.UseMainAreaGrouping;
                    _locationView.IsUserTemplateMainAreaVisible = _activityType.UseMainAreaTemplate;
                    _locationView.IsShapeSupported = _activityType.IsShape;
                    _locationView.IsLineSupported = _activityType.IsLine;
                    _locationView.IsPointSupported = _activityType.IsPoint;
                    _locationView.IsEditable = IsEditable;

                    _locationView.IsFromActivity = true;
                    _locationView.ActivityView = this;
                }

                return _locationView;
            }
        }

        public bool IsStationViewVisible
        {
            get { return _activityType.HasStation; }
        }

        private ActivityStationViewModel _stationView;

        /// <summary>
        /// Stays null when the activity type has no station. ForceDisableStation overrides the
        /// editability that would otherwise follow the activity.
        /// </summary>
        public ActivityStationViewModel StationView
        {
            get
            {
                if (IsStationViewVisible && _stationView == null)
                {
                    _stationView = _container.Resolve<ActivityStationViewModel>(new
                    {
                        parentActivity = _activity.ParentActivity ?? new ParentActivityStructure(),
                        program = _activityType
                    });
                    _stationView.IsEditable = IsEditable;

                    if (ForceDisableStation)
                    {
                        _stationView.IsEditable = false;
                    }
                }

                return _stationView;
            }
        }

        private DocumentsViewModel _documentsView;

        public DocumentsViewModel DocumentsView
        {
            get
            {
                if (_documentsView == null)
                {
                    // Add mode passes an empty Guid and identifier 0 and creates no document view
                    // models here. Edit mode adds one DocumentViewModel per saved document, all
                    // with the activity's editability.
                    var activityId = Guid.Empty;
                    var activityIdentifier = 0;
                    var name = _activity.Location == null ? "" : _activity.Location.Name;
                    var count = _activity.DocumentStructures == null ? 0 : _activity.DocumentStructures.Count;
                    if (!IsAddMode)
                    {
                        activityId = _activity.Id;
                        activityIdentifier = _activity.Identifier;
                    }
                    _documentsView = _container.Resolve<DocumentsViewModel>(new
                    {
                        program = _program,
                        documentCount = count,
                        localActivityId = activityId,
                        activityId = activityIdentifier
                    });
                    _documentsView.ActivityLocationViewModel = LocationView;
                    _documentsView.LocationName = name;
                    _documentsView.IsEditMode = !IsAddMode;
                    _documentsView.IsEditable = IsEditable;
                    if (!IsAddMode)
                    {
                        if (_activity.DocumentStructures != null)
                        {
                            var docs = _activity.DocumentStructures.Select(doc =>
                            {
                                var viewModel = _container.Resolve<DocumentViewModel>(new
                                {
                                    program = _activityType,
                                    documentStructure = doc
                                });
                                viewModel.IsEditable = IsEditable;
                                return viewModel;
                            });

                            _documentsView.DocumentViewModels = new ObservableCollection<DocumentViewModel>(docs);
                        }
                    }
                }

                return _documentsView;
            }
            set
            {
                _documentsView = value;
                this.RaisePropertyChanged("DocumentsView");
            }
        }

        private BSACSViewModel _bsacsViewModel;

        public BSACSViewModel BSACSView
        {
            get
            {
                if (_bsacsViewModel == null)
                {
                    // Unlike the other child views, this one is created directly rather than
                    // resolved from the container.
                    _bsacsViewModel = new BSACSViewModel(_activity);
                }

                return _bsacsViewModel;
            }
        }

        private ActivityRevisionViewModel _revisionView;
        public ActivityRevisionViewModel RevisionView
        {
            get
            {
                if (_revisionView == null)
                {
                    // Keyed by the activity's integer Identifier, not by its Guid Id.
                    _revisionView = _container.Resolve<ActivityRevisionViewModel>(new
                    {
                        activityId = _activity.Identifier
                    });
                }

                return _revisionView;
            }
        }

        public string Title
        {
            get { return ActivityDefinition.ProgramName; }
        }

        /// <summary>
        /// Set only after a save that keeps the dialog open.
        /// </summary>
        public bool IsSavePressed { get; private set; }

        private Visibility _showHideAllSubActivitiesVisibility;

        public Visibility ShowHideAllSubActivitiesVisibility
        {
            get { return _showHideAllSubActivitiesVisibility; }
            set
            {
                _showHideAllSubActivitiesVisibility = value;
                RaisePropertyChanged("ShowHideAllSubActivitiesVisibility");
            }
        }

        /// <summary>
        /// A new command is created on every read. It expands only the root multi view models;
        /// children are not touched directly.
        /// </summary>
        public ICommand ShowAllCommand
        {
            get
            {
                return new RelayCommand(
                    delegate
                    {
                        foreach (var sub in SubActivityViews)
                        {
                            sub.IsShowAll = true;
                        }
                    }, null);
            }
        }

        public ICommand HideAllCommand
        {
            get
            {
                return new RelayCommand(
                    delegate
                    {
                        foreach (var sub in SubActivityViews)
                        {
                            sub.IsShowAll = false;
                        }
                    }, null);
            }
        }

        public ICommand SaveAndCloseCommand { get { return _saveAndCloseCommand; } }
        public ICommand CancelCommand { get { return _cancelCommand; } }

        /// <summary>
        /// Subs of visible roots are taken regardless of their own visibility flag. Child subs are
        /// taken only when the root, the child and the sub are all visible. The result lists all
        /// root subs first, then all child subs.
        /// </summary>
        private IEnumerable<SubActivityViewModel> CollectVisibleSubActivities()
        {
            // All visible subs from root
            var normalSubs = SubActivityViews.Where(multi => multi.IsVisible)
                                        .SelectMany(multi => multi.Subs, (multi, sub) => sub);

            // all visit subs from visible multi children
            var childrenSubs = SubActivityViews.Where(x => x.IsVisible)
                                               .SelectMany(x => x.Children).Where(x => x.IsVisible)
                                               .SelectMany(x => x.Subs)
                                               .Where(x => x.IsVisbile); // sub hasn't been removed

            var visibleSubs = normalSubs.Concat(childrenSubs).ToList();
            return visibleSubs;
        }

        /// <summary>
        /// A same-group wrapper is replaced by its children, one level deep, and only visible
        /// registrations are kept. For example, [A, Group(B, C), D] becomes [A, B, C, D] before the
        /// visibility filter.
        /// </summary>
        private static IEnumerable<RegControlViewModelBase> ExtractActualRegControlsThatAreVisible(SubActivityViewModel viewModel)
        {
            var regs = new List<RegControlViewModelBase>(); // we unpack stuff here...
            foreach (var reg in viewModel.RegControlViewModels)
            {
                var sameReg = reg as SameGroupRegControlViewModel;
                if (sameReg != null)
                {
                    regs.AddRange(sameReg.Children);
                }
                else
                {
                    regs.Add(reg);
                }
            }

            return regs.Where(x => x.IsVisible).ToList();
        }

        /// <summary>
        /// Id of the activity just saved. In add mode it is returned by the activity service; in
        /// edit mode it is the existing activity's Id.
        /// </summary>
        public Guid SaveActivityId { get; private set; }

        /// <summary>
        /// closeAfterSave is parsed with bool.Parse, so it must be "True" or "False" in either
        /// case. Any other value throws only after the save has gone through. The first failing
        /// validation, or either pinpoint check, returns before anything is stored.
        /// </summary>
        private void DoSaveAndClose(string closeAfterSave)
        {
            var activityToAdd = ActivityBuilder.WithDocument(ActivityBuilder.WithLocation(ActivityBuilder.WithProgram(ActivityBuilder.WithActivityDefinition(ActivityBuilder.FromCoreData(CoreDataView), ActivityDefinition), _activityType), LocationView), _activity.DocumentStructures);

            if (IsStationViewVisible)
            {
                var stationView = StationView;
                var activityId = stationView.ActivityId;
                // Station linkage is written only when a station activity was picked; an
                // ActivityId of 0 or less leaves the parent unset.
                if (activityId > 0)
                {
                    // only use the parent if we actually have set it, else se skip it...
                    activityToAdd.ParentId = stationView.ActivityId;
                    activityToAdd.SourceId = stationView.ActivityId;
                    activityToAdd.ParentActivity = new ParentActivityStructure
                    {
                        Id = StationView.Id,
                        ProgramId = stationView.ProgramId,
                        ProgramName = stationView.ProgramName,
                        ActivityId = StationView.ActivityId,
                        LocalActivityId = _activity.Id,
                        Location = stationView.LocationView == null ? null : stationView.LocationView.GetData()
                    };
                }
            }

            // same order as projection & ui...
            var visibleSubs = CollectVisibleSubActivities();

            var newSubs = new List<SubActivityStructure>();
            var currentSubs = new List<SubActivityStructure>();
            var hasSpeciese16PointsWithNotAllPointsSetSelected = false;
            foreach (var subView in visibleSubs)
            {
                var subToAdd = ActivityBuilder.WithLocationIfGeographicAndHasData(ActivityBuilder.BuildSubActivity(subView), subView);
                var regs = ExtractActualRegControlsThatAreVisible(subView);
                foreach (var reg in regs)
                {
                    string error;
                    // On the first invalid registration, the sub-activity's menu status is
                    // refreshed and the error dialog is shown. The method then returns, so nothing
                    // is saved.
                    if (!reg.Validate(out error))
                    {
                        var menu = Menu.OfType<SubActivityMenuView>().ToList().FirstOrDefault(x => x.SubActivityIdentifier == subToAdd.SubActivityDefinitionIdentifier);
                        if (menu != null)
                        {
                            menu.Status = subToAdd.CompletionIndicator ? SubActivityStatus.Complete : SubActivityStatus.Incomplete;
                        }

                        var vm = new ValidatationErrorView(reg.SubActivityName, reg.Name, error);
                        vm.ShowDialog();
                        return;
                    }
                    ActivityBuilder.AddRegControl(subToAdd, reg);
                    var sp16 = reg as Reg16PointControlViewModel;
                    // Once a dirty pinpoint registration is seen, the flag stays true for the rest
                    // of the loop.
                    if (!hasSpeciese16PointsWithNotAllPointsSetSelected)
                    {
                        hasSpeciese16PointsWithNotAllPointsSetSelected = sp16 != null && sp16.IsDataUnclean;
                    }
                }

                // Add mode gives every sub a fresh Guid on both the structure and the view, so a
                // later save treats the sub as existing. In edit mode, a view with an empty Id is
                // a new instance and goes to newSubs; all others go to currentSubs for change
                // detection.
                if (IsAddMode)
                {
                    var id = Guid.NewGuid();
                    subToAdd.Id = id;
                    subView.Id = id;
                }
                else if (subView.Id == Guid.Empty)
                {
                    // ok - there's not ONE guid for some reason... Not sure why but without this the command applier 
                    // will not be able to reserve the new subactivity id... So we take care of it here....
                    var matchingIdForNewSpecies = Guid.NewGuid();
                    subToAdd.Id = matchingIdForNewSpecies;
                    subView.Id = matchingIdForNewSpecies;
                    newSubs.Add(subToAdd);
                }
                else
                {
                    currentSubs.Add(subToAdd);
                }

                activityToAdd.SubActivityStructures.Add(subToAdd);
            }

            // All on an empty point list is true, so a pinpoint registration with no points at all
            // also blocks the save.
            var badSpeciese16PointRegWhereNoPointsAreSelected = activityToAdd.SubActivityStructures.SelectMany(x => x.Species16PointsRegStructures)
                .Where(reg => reg.AllPoints.All(p => !p.IsSelected))
                .ToList();
            _warnUserBeforeSaveBecauseOfBadPinpointData = badSpeciese16PointRegWhereNoPointsAreSelected.Any();
            if (_warnUserBeforeSaveBecauseOfBadPinpointData)
            {
                const string message = @"Der findes arter i Pinpoint som ikke har nogle punkter krydset af.";
                MessageBox.Show(message, "NaturAppl", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if(hasSpeciese16PointsWithNotAllPointsSetSelected)
            {
                // Custom Yes/No captions are registered before the dialog and restored on both
                // branches.
                MessageBoxExtensions.RegisterYesNo("Fortsæt", "Fortryd");

                const string message = @"Der er et eller flere arter i en pinpoint registrering som mangler punkter sat. Hvis du gemmer uden at sætte punkter for disse arter så fjernes arterne fra listen og du vil skulle søge dem frem igen. Klik på ""fortsæt"" for at fjerne disse arter og gemme aktiviteten eller tryk på ""fortryd"" for at fikse dette problem inden du gemmer.";
                const string title = @"Pinpoint mangler punkter";
                var result = MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    MessageBoxExtensions.RestoreDefault();
                    return;
                }
                MessageBoxExtensions.RestoreDefault();
            }

            if (IsAddMode)
            {
                var aas = _container.Resolve<IActivityService>();

                // Documents come from the documents view, since a new activity has no saved
                // documents. The authority is the logged-in user's municipality.
                activityToAdd.DocumentStructures = DocumentsView.DocumentViewModels.Select(x => x.DocumentStructure).ToList();
                activityToAdd.LocalGUID = Guid.NewGuid();
                activityToAdd.AuthorityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID;
                SaveActivityId = aas.SaveLocallyNewActivity(activityToAdd); // will set id on arg
            }
            else
            {
                var cs = new List<CommandBase>();
                var createNewCommands = new List<CommandBase>();
                var deleteSubCommands = new List<CommandBase>();

                // Any saved sub not among the visible subs collected above is deleted, including
                // the subs of hidden roots.
                var currentSubActIds = activityToAdd.SubActivityStructures.Select(x => x.Id).Distinct().ToList();
                var subActsOnlyExistingInSavedActivity = _activity.SubActivityStructures
                    .Where(x => !currentSubActIds.Contains(x.Id))
                    .Select(x => x.Id)
                    .Distinct().ToList();
                if (subActsOnlyExistingInSavedActivity.Count > 0)
                {
                    var deleteCommand = new DeleteSubActivityCommand(_activity.Id, subActsOnlyExistingInSavedActivity);
                    deleteSubCommands.Add(deleteCommand);
                }

                // The core data and activity location edits are always sent. The location command
                // requires the saved activity to have a location.
                var coreChangeCommand = new ChangeActivityCoreDataCommand(_activity.Id, activityToAdd.StartDateTime, activityToAdd.EndDateTime, activityToAdd.JournalNumber, activityToAdd.InventorStructures, activityToAdd.PurposeId, activityToAdd.NoteText);
                cs.Add(coreChangeCommand);

                var locationCommand = new EditLocationCommand(_activity.Location.ID, activityToAdd.Location);
                cs.Add(locationCommand);

                // Only saved subs whose location changed are considered, because new subs find no
                // saved match and are skipped. A changed location with an empty ID gets a create
                // command in the first batch; otherwise it gets an edit command.
                activityToAdd.SubActivityStructures.Where(x =>
                    {
                        if(x.Location == null)
                        {
                            return false;
                        }

                        var currentSub = _activity.SubActivityStructures.FirstOrDefault(existingSub => existingSub.Id == x.Id);
                        if (currentSub == null)
                        {
                            return false;
                        }

                        return x.Id != Guid.Empty && IsLocationChanged(currentSub.Location, x.Location);
                    })
                    .ToList()
                    .ForEach(x =>
                    {
                        if(x.Location.ID == Guid.Empty)
                        {
                            createNewCommands.Add(new LocationCreateForSubActivityCommand(_activity.Id, x.Id, x.Location));
                            return;
                        }
                        cs.Add(new EditLocationCommand(x.Location.ID, x.Location));
                    });

                var currentSubIds = _activity.SubActivityStructures.Select(x => x.Id).ToList();
                // Note text and ignore-location-required commands are sent only when a value
                // differs from the saved sub with the same Id.
                activityToAdd.SubActivityStructures.Where(x => 
                    x.Id != Guid.Empty
                    && currentSubIds.Contains(x.Id)
                    && x.NoteText != _activity.SubActivityStructures.First(currentSub => currentSub.Id == x.Id).NoteText)
                    .Select(
                         x => new ChangeSubActivityNoteTextCommand(_activity.Id, x.Id, x.NoteText)).ToList().ForEach(cs.Add);
                activityToAdd.SubActivityStructures.Where(x =>
                    x.Id != Guid.Empty
                    && currentSubIds.Contains(x.Id)
                    && x.IsIgnoreLocationRequired != _activity.SubActivityStructures.First(currentSub => currentSub.Id == x.Id).IsIgnoreLocationRequired)
                    .Select(
                         x => new ChangeSubActivityIgnoreLocationRequiredCommand(_activity.Id, x.Id, x.IsIgnoreLocationRequired)).ToList().ForEach(cs.Add);

                // Registration changes are checked only for subs that existed before this save.
                currentSubs.Where(x => RegChangesDetector.IsSubActivityHasRegChanges(x, _activity.SubActivityStructures.FirstOrDefault(currentSub => currentSub.Id == x.Id))).Select(x => new ChangeSubActivityRegsCommand(_activity.Id, x)).ToList().ForEach(cs.Add);

                if (newSubs.Count > 0)
                {
                    var createNewSubsCommand = new CreateNewSubActivityCommand(_activity.Id, newSubs);
                    createNewCommands.Add(createNewSubsCommand);
                }

                // The station command is sent whenever the activity type has a station, even when
                // no parent was set and it carries null.
                if (IsStationViewVisible)
                {
                    if(activityToAdd.ParentActivity != null)
                    {
                        activityToAdd.ParentActivity.LocalActivityId = _activity.Id;
                    }
                    var stationCommand = new ChangeActivityStationCommand(_activity.Id, activityToAdd.ParentActivity);
                    cs.Add(stationCommand);
                }

                var sender = _container.Resolve<ICommandSender>();
                // Batches go out in a fixed order: creations first, then deletions, then edits
                // that may refer to the created subs.
                sender.SendBatch(createNewCommands.ToArray());
                sender.SendBatch(deleteSubCommands.ToArray());
                sender.SendBatch(cs.ToArray());

                SaveActivityId = _activity.Id;
            }

            var userPref = AppConfigManager.Instance.GetUserPreference();
            // Inventors are remembered only when at least one is set. The purpose is stored
            // whenever it changed, so preferences can be written twice.
            if (activityToAdd.InventorStructures.Count > 0)
            {
                userPref.InventorIds = activityToAdd.InventorStructures.Select(x => x.Identifier).ToList();
                AppConfigManager.Instance.StoreUserPreference(userPref);
            }

            if (activityToAdd.PurposeId != userPref.PurposeId)
            {
                userPref.PurposeId = activityToAdd.PurposeId;
                AppConfigManager.Instance.StoreUserPreference(userPref);
            }

            // Closing releases the subscriptions before hiding the dialog and asks the activity
            // list to reload.
            if (bool.Parse(closeAfterSave))
            {
                ConfirmBeforeClosing = false;
                ReleaseEventTokens();
                IsOpen = false;
                _eventAggregator.GetEvent<ReloadActivityListEvent>().Publish(0);
                return;
            }

            // yes - if retrieving the entire activity is too slow we can 
            // hack some changing id's etc. into the current one instead... But that's MUCH more fiddley, thus effort
            _activity = _container.Resolve<IActivityReadModelFacade>().GetById(SaveActivityId);

            // Handle all the root ones not visible... (and thus not selected)
            SubActivityViews.Where(multi => !multi.IsVisible).SelectMany(multi => multi.Subs, (multi, sub) => sub)
                .Concat(SubActivityViews.Where(x => !x.IsVisible).SelectMany(x => x.Children).SelectMany(x => x.Subs).Where(x => !x.IsVisbile))
                .ToList()
                .ForEach(s =>
                {
                    s.Id = Guid.Empty;
                    if (!s.MultiIndicator)
                    {
                        s.Status = SubActivityStatus.Incomplete;
                    }
                });

            // make sure the location view is reloaded... Notice that all other updates are handled via events because the user might have been
            // standning on a different reg than the first one....
            _locationView = null;
            RaisePropertyChanged(() => LocationView);

            UpdateSubActivityMenuStatus();

            _documentsView = null;
            RaisePropertyChanged(() => DocumentsView);

            _stationView = null;
            RaisePropertyChanged(() => StationView);

            IsSavePressed = true;

            MessageBox.Show("Aktiviteten blev gemt", "Besked");
        }

        /// <summary>
        /// A missing old location always counts as changed. Otherwise ObjectId, Name and ShapeWkt
        /// are compared. A shape removed from non-null to null is caught by the Equals call, and
        /// both shapes null counts as unchanged. newLocation must be non-null, which the calling
        /// filter ensures.
        /// </summary>
        private bool IsLocationChanged(LocationStructure oldLocation, LocationStructure newLocation)
        {
            if (oldLocation == null)
            {
                return true;
            }
            if (oldLocation.ObjectId != newLocation.ObjectId ||
                oldLocation.Name != newLocation.Name ||
                (oldLocation.ShapeWkt == null && newLocation.ShapeWkt != null) ||
                (oldLocation.ShapeWkt != null && !oldLocation.ShapeWkt.Equals(newLocation.ShapeWkt)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each saved sub updates the menu entry of its definition. With several instances of one
        /// definition, the last one sets the status, while any incomplete instance turns the
        /// overall icon incomplete. Child definitions have no menu entry and are skipped. The
        /// station icon is shown as complete whenever the station page exists.
        /// </summary>
        private void UpdateSubActivityMenuStatus()
        {
            var overallCompleted = true;
            var subMenus = Menu.OfType<SubActivityMenuView>().ToList();
            foreach (var sub in _activity.SubActivityStructures)
            {
                var subMenu = subMenus.FirstOrDefault(x => x.SubActivityIdentifier == sub.SubActivityDefinitionIdentifier);
                if (subMenu != null)
                {
                    subMenu.Status = sub.CompletionIndicator ? SubActivityStatus.Complete : SubActivityStatus.Incomplete;
                    if (subMenu.Status == SubActivityStatus.Incomplete)
                    {
                        overallCompleted = false;
                    }   
                }
            }

            // base the ones out of our own control
            Menu.First(x => x.Id == MenuLocationId).ImageUri = LocationView.IsConsideredAsCompleted
                                                                                  ? new Uri("/Images/complete32.png",UriKind.RelativeOrAbsolute)
                                                                                  : new Uri("/Images/uncomplete32.png",UriKind.RelativeOrAbsolute);
            Menu.First(x => x.Id == MenuSubActivityId).ImageUri = overallCompleted
                                                                      ? new Uri("/Images/complete32.png",
                                                                                UriKind.RelativeOrAbsolute)
                                                                      : new Uri("/Images/uncomplete32.png",
                                                                                UriKind.RelativeOrAbsolute);
            Menu.First(x => x.Id == MenuStamdataId).ImageUri = CoreDataView.IsConsideredAsCompleted
                                                                           ? new Uri("/Images/complete32.png",
                                                                                     UriKind.RelativeOrAbsolute)
                                                                           : new Uri("/Images/uncomplete32.png",
                                                                                     UriKind.RelativeOrAbsolute);
            if (IsStationViewVisible)
            {
                Menu.First(x => x.Id == MenuStationId).ImageUri = new Uri("/Images/complete32.png",
                                                                          UriKind.RelativeOrAbsolute);
            }
        }

        /// <summary>
        /// Reading SubActivityViews here builds the tree if it was never built. ReleaseEventTokens
        /// also disposes the location view.
        /// </summary>
        public void Dispose()
        {
            if(_documentsView != null)
            {
                _documentsView.Dispose();
            }
            foreach (var sv in SubActivityViews)
            {
                sv.Dispose();
            }
            ReleaseEventTokens();
        }
    }
}
