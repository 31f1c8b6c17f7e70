/*
 * Edits the core data of one activity: a start/end range with separate hour and minute parts, a
 * journal id, a note, inventors checked in a list, and a purpose. Every date and time setter
 * rewrites the single _dateRange value. The StartDate and EndDate setters go through
 * UpdateDateValue, which replaces too early or future start dates and moves the end onto the
 * start's day. It also ties dates before OtherPurposeDate to the OtherPurposeId purpose and then
 * rebuilds the inventors. SelectedPurposeId refuses to leave that purpose while the start is still
 * before the threshold. IsConsideredAsCompleted checks each required flag against the current
 * values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Peltezo.Naturdata.Client.Builders;
using Peltezo.Naturdata.Client.General;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using System.Windows;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivityCoreDataViewModel : EditableObject
    {
        #region Fields

        private readonly IInventorRepository _repository;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Read for its Id and handed to ActivityCoreDataBuilder.BuildInventors; it is set only in
        /// the constructor.
        /// </summary>
        private readonly ActivityStructure _activity;
        /// <summary>
        /// Holds both ends including their time of day; StartHour, StartMinute, EndHour, EndMinute,
        /// StartDate and EndDate all read this value and assign the result of UpdateStart or
        /// UpdateEnd back to it.
        /// </summary>
        private NotNullDateRange _dateRange;
        private bool _isStartDateRequired;
        private bool _isEndDateRequired;
        private bool _isJournalIdRequired;
        private bool _isInventorRequired;
        private string _journalId;
        private string _note;
        private ObservableCollection<InventorSelectionItemViewModel> _inventors;
        private bool _isPurposeRequired;
        private int? _selectedPurposeId;
        private ObservableCollection<IdTextItemModel> _purposeItems = new ObservableCollection<IdTextItemModel>();
        /// <summary>
        /// A start earlier than OtherPurposeDate is accepted only together with purpose
        /// OtherPurposeId, when such an item exists; otherwise the dates are pulled up to
        /// OtherPurposeDate.
        /// </summary>
        private const int OtherPurposeId = 6;
        private readonly DateTime OtherPurposeDate = new DateTime(1991,1,1);

        #endregion

        public ActivityCoreDataViewModel(
            IInventorRepository repository,
            IDialogService dialogService,
            ActivityStructure activity)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            if (dialogService == null) throw new ArgumentNullException("dialogService");
            if (activity == null) throw new ArgumentNullException("activity");
            _repository = repository;
            _dialogService = dialogService;
            _activity = activity;
            // Both ends hold the construction time until InitializeDate supplies the stored
            // values.
            _dateRange = new NotNullDateRange(DateTime.Now, DateTime.Now);
        }

        /// <summary>
        /// Replaces the range directly, skipping the checks in UpdateDateValue and raising no
        /// notifications, so bound views see it only on their next read.
        /// </summary>
        public void InitializeDate(DateTime? start, DateTime? end)
        {
            _dateRange = new NotNullDateRange(start, end);
        }

        #region Dates

        public bool IsShowTimeInStartDate { get; set; }
        public bool IsShowTimeInEndDate { get; set; }

        /// <summary>
        /// The setter keeps the start's day and minute, sets the seconds to 0 and replaces only the
        /// hour; for example, 14:30 with value 9 becomes 09:30:00 on the same day.
        /// </summary>
        public int StartHour
        {
            get { return _dateRange.Start.Hour; }
            set
            {
                if (value == _dateRange.Start.Hour)
                {
                    return;
                }

                // A value outside 0 to 23 makes the DateTime constructor throw
                // ArgumentOutOfRangeException before the range changes.
                _dateRange = _dateRange.UpdateStart(
                    new DateTime(
                        _dateRange.Start.Year, 
                        _dateRange.Start.Month,
                        _dateRange.Start.Day,
                        value, 
                        StartMinute,
                        0
                        ));

                // StartDate and EndDate are raised as well, because they expose the same range
                // values, time of day included.
                RaisePropertyChanged(() => StartHour);
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => EndDate);
            }
        }
        public int StartMinute
        {
            get { return _dateRange.Start.Minute; }
            set
            {
                if (value == _dateRange.Start.Minute)
                {
                    return;
                }

                _dateRange = _dateRange.UpdateStart(
                    new DateTime(
                        _dateRange.Start.Year,
                        _dateRange.Start.Month,
                        _dateRange.Start.Day,
                        StartHour,
                        value,
                        0
                        ));

                RaisePropertyChanged(() => StartMinute);
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => EndDate);
            }
        }
        /// <summary>
        /// Mirrors StartHour for the end, keeping the end's day and EndMinute.
        /// </summary>
        public int EndHour
        {
            get { return _dateRange.End.Hour; }
            set
            {
                if (value == _dateRange.End.Hour)
                {
                    return;
                }

                _dateRange = _dateRange.UpdateEnd(
                    new DateTime(
                        _dateRange.End.Year,
                        _dateRange.End.Month,
                        _dateRange.End.Day,
                        value,
                        EndMinute,
                        0
                        ));

                RaisePropertyChanged(() => EndHour);
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => EndDate);
            }
        }
        public int EndMinute
        {
            get { return _dateRange.End.Minute; }
            set
            {
                if (value == _dateRange.End.Minute)
                {
                    return;
                }

                _dateRange = _dateRange.UpdateEnd(
                    new DateTime(
                        _dateRange.End.Year,
                        _dateRange.End.Month,
                        _dateRange.End.Day,
                        EndHour,
                        value,
                        0
                        ));

                RaisePropertyChanged(() => EndMinute);
                RaisePropertyChanged(() => StartDate);
                RaisePropertyChanged(() => EndDate);
            }
        }

        public bool IsStartDateRequired
        {
            get { return _isStartDateRequired; }
            set
            {
                _isStartDateRequired = value;
                RaisePropertyChanged("IsStartDateRequired");
            }
        }

        public bool IsEndDateRequired
        {
            get { return _isEndDateRequired; }
            set
            {
                _isEndDateRequired = value;
                RaisePropertyChanged("IsEndDateRequired");
            }
        }

        public bool IsJournalIdRequired
        {
            get { return _isJournalIdRequired; }
            set
            {
                _isJournalIdRequired = value;
                RaisePropertyChanged("IsJournalIdRequired");
            }
        }

        public bool IsInventorRequired
        {
            get { return _isInventorRequired; }
            set
            {
                _isInventorRequired = value;
                RaisePropertyChanged("IsInventorRequired");
            }
        }

        public DateTime? StartDate
        {
            get { return _dateRange.Start; }
            set { UpdateDateValue(true, value); }
        }

        public DateTime? EndDate
        {
            get { return _dateRange.End; }
            set { UpdateDateValue(false, value); }
        }

        /// <summary>
        /// Evaluated on each read, so the upper bound moves with the clock.
        /// </summary>
        public DateTime MaxDate
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Applies a picked date in this order: reject an early year, cap a future start, write it
        /// into the range with the current time fields, enforce the purpose rule, then notify and
        /// rebuild the inventors. A null date leaves the range as it is, but the later steps still
        /// run.
        /// </summary>
        private void UpdateDateValue(bool isStartDate, DateTime? date)
        {
            // A year such as 1925 is replaced by the current moment and the user is told the
            // earliest allowed date is 1-1-1930.
            if (date.HasValue && date.Value.Year < 1930)
            {
                date = DateTime.Now;
                _dialogService.ShowErrorDialog("Datoen blev ændret til dags dato da den tidligste tilladte dato er 1-1-1930");
            }

            // A start on or after next midnight is silently replaced by now; the end date has no
            // such cap here.
            if (isStartDate && date.HasValue && date.Value >= DateTime.Now.AddDays(1).Date)
            {
                date = DateTime.Now;
            }

            if (date.HasValue)
            {
                // Setting the start also moves the end onto the same day, keeping EndHour and
                // EndMinute, so a new start day always drags the end along.
                if (isStartDate)
                {
                    _dateRange = _dateRange.UpdateStart(BuildStartDateWithTime(date));
                    _dateRange = _dateRange.UpdateEnd(BuildEndDateWithTime(date));
                }
                else
                {
                    _dateRange = _dateRange.UpdateEnd(BuildEndDateWithTime(date));
                }
            }

            // When OtherPurposeId is offered and the activity is new or IsEditable, an early start
            // switches the purpose to it, bypassing the check in UpdateSelectedPurposeId.
            if (HasOtherPurpose)
            {
                if (_activity.Id == Guid.Empty || IsEditable)
                {
                    if (StartDate < OtherPurposeDate)
                    {
                        _selectedPurposeId = OtherPurposeId;
                        RaisePropertyChanged(() => SelectedPurposeId);
                    }
                }
            }
            else
            {
                // Without that purpose on offer, both ends are moved to the OtherPurposeDate day,
                // each keeping its own time of day.
                if (StartDate < OtherPurposeDate)
                {
                    _dateRange = _dateRange.UpdateStart(BuildStartDateWithTime(OtherPurposeDate));
                    _dateRange = _dateRange.UpdateEnd(BuildEndDateWithTime(OtherPurposeDate));
                }
            }
            
            RaisePropertyChanged(() => StartDate);
            RaisePropertyChanged(() => EndDate);
            // Runs after every call, even when the date was null or unchanged.
            ActivityCoreDataBuilder.BuildInventors(this, _activity);
        }

        /// <summary>
        /// Going from OtherPurposeId to another purpose is refused while the start is before
        /// OtherPurposeDate, under the same conditions that apply in UpdateDateValue. The stored id
        /// is kept and an error dialog explains the rule. Any other choice is stored as given.
        /// </summary>
        private void UpdateSelectedPurposeId(int? value)
        {
            if (HasOtherPurpose)
            {
                if (_activity.Id == Guid.Empty || IsEditable)
                {
                    if (_selectedPurposeId == OtherPurposeId)
                    {
                        if(value != OtherPurposeId)
                        {
                            if (StartDate < OtherPurposeDate)
                            {
                                value = _selectedPurposeId;
                                _dialogService.ShowErrorDialog("Du kan kun sætte indsamlingsformål til andet end 'Øvrige data' hvis datoen er lig med eller senere end 1-1-1991");
                            }
                        }
                    }
                }
            }
            _selectedPurposeId = value;
            RaisePropertyChanged(() => SelectedPurposeId);
            // A second notification is queued on the dispatcher and runs after the current binding
            // update returns, so a bound selector that displayed a rejected choice re-reads the
            // kept id; this requires a running WPF Application.
            Application.Current.Dispatcher.BeginInvoke(
                    (Action)(() =>
                    {
                        RaisePropertyChanged(() => SelectedPurposeId);
                    }));
        }

        /// <summary>
        /// Takes only the day part of value, or of now if it is null, and applies the current
        /// StartHour and StartMinute with zero seconds; BuildEndDateWithTime does the same with the
        /// end's time.
        /// </summary>
        private DateTime BuildStartDateWithTime(DateTime? value)
        {
            var v = value.HasValue ? value.Value : DateTime.Now;
            return new DateTime(v.Year, v.Month, v.Day, StartHour, StartMinute, 0);
        }

        private DateTime BuildEndDateWithTime(DateTime? value)
        {
            var v = value.HasValue ? value.Value : DateTime.Now;
            return new DateTime(v.Year, v.Month, v.Day, EndHour, EndMinute, 0);
        }

        #endregion

        #region Other props

        public string JournalId
        {
            get { return _journalId; }
            set
            {
                if (value == _journalId)
                {
                    return;
                }

                _journalId = value;
                RaisePropertyChanged("JournalId");
            }
        }

        public string Note
        {
            get { return _note; }
            set
            {
                if (value == _note)
                {
                    return;
                }

                // Text longer than 1500 characters is cut to its first 1500 after an error dialog;
                // for example, 1600 characters keep 1500.
                if (!string.IsNullOrWhiteSpace(value) && value.Length > 1500)
                {
                    _dialogService.ShowErrorDialog("Du kan ikke indsætte mere end 1500 tegn i dette felt");
                    _note = value.Substring(0, 1500);
                }
                else
                {
                    _note = value;
                }
                RaisePropertyChanged("Note");
            }
        }

        public ObservableCollection<InventorSelectionItemViewModel> Inventors
        {
            get { return _inventors; }
            set
            {
                if (value == _inventors)
                {
                    return;
                }

                _inventors = value;
                RaisePropertyChanged(() => Inventors);
            }
        }

        /// <summary>
        /// Each read collects the Identifier of every checked item and queries the repository
        /// again, so IsConsideredAsCompleted may call it twice.
        /// </summary>
        public IEnumerable<InventorStructure> SelectedInventors
        {
            get
            {
                var ids = Inventors
                    .Where(x => x.IsSelected).Select(p => p.Identifier)
                    .ToList();
                return _repository.GetBy(ids);
            }
        }

        /// <summary>
        /// Returns false at the first required field that is missing, checking them in the order
        /// below; when no flag is set, the result is true.
        /// </summary>
        public bool IsConsideredAsCompleted
        {
            get
            {
                if (IsStartDateRequired)
                {
                    if (!StartDate.HasValue)
                    {
                        return false;
                    }
                }

                if (IsEndDateRequired)
                {
                    if (!EndDate.HasValue)
                    {
                        return false;
                    }
                }

                if (IsInventorRequired)
                {
                    if (SelectedInventors == null || !SelectedInventors.Any())
                    {
                        return false;
                    }
                }

                if (IsJournalIdRequired)
                {
                    if (string.IsNullOrWhiteSpace(JournalId))
                    {
                        return false;
                    }
                }

                if (IsPurposeRequired)
                {
                    if (!SelectedPurposeId.HasValue)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool IsPurposeRequired
        {
            get { return _isPurposeRequired; }
            set
            {
                _isPurposeRequired = value;
                RaisePropertyChanged(() => IsPurposeRequired);
            }
        }
        
        public int? SelectedPurposeId
        {
            get { return _selectedPurposeId; }
            set { UpdateSelectedPurposeId(value); }
        }

        public ObservableCollection<IdTextItemModel> PurposeItems
        {
            get { return _purposeItems; }
            set
            {
                if (value == _purposeItems)
                {
                    return;
                }

                _purposeItems = value;
                RaisePropertyChanged(() => PurposeItems);
            }
        }

        /// <summary>
        /// False when no purpose is selected.
        /// </summary>
        public bool IsOtherPurpose
        {
            get { return OtherPurposeId == _selectedPurposeId; }
        }

        /// <summary>
        /// Scans PurposeItems on each read; an empty list gives false.
        /// </summary>
        public bool HasOtherPurpose
        {
            get { return _purposeItems.Any(p => p.Id == OtherPurposeId); }
        }
        #endregion
    }
}
