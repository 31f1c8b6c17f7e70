/*
 * Loads the revision log of one activity through an HTTP task, once at construction and again
 * whenever FetchRevisionDataCommand runs. The returned entries are grouped by their ChangedAt
 * timestamp into selectable items, newest first. Selecting an item serializes the entries with
 * that timestamp into indented JSON for display. FetchDataErrorMessage drives HasError, and an
 * empty log shows an explanatory message instead of items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Converters;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActivityRevisionViewModel : NotificationObject
    {
        /// <summary>
        /// Server-side identifier of the activity whose log is fetched.
        /// </summary>
        private readonly int _activityId;
        /// <summary>
        /// Shared by all instances: null properties are left out of the JSON, and dates pass
        /// through CustomDateTimeConverter.
        /// </summary>
        private static JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new CustomDateTimeConverter()
            }
        };
        /// <summary>
        /// One item per distinct ChangedAt timestamp in the log; several log entries can share an
        /// item.
        /// </summary>
        public class RevisionChangedAtItem
        {
            public DateTime ChangedAt { get; set; }

            public bool IsLatest { get; set; }

            public bool IsSelected { get; set; }

            public String Text
            {
                get { 
                    // Day-month-year with 24-hour time to the second.
                    return ChangedAt.ToString("dd-MM-yyyy HH:mm:ss");
                }
            }
        }

        private IList<ActivityRevisionDto> _activityRevisions;
        private ICommand _fetchRevisionDataCommand;


        public ActivityRevisionViewModel(int activityId)
        {
            _activityId = activityId;
            FetchRevisionData();
        }

        public IList<ActivityRevisionDto> ActivityRevisions
        {
            get { return _activityRevisions; }
            set { _activityRevisions = value; }
        }

        /// <summary>
        /// The catch only covers exceptions thrown from the Execute call itself. Results arrive
        /// through OnFetchDataCompleted.
        /// </summary>
        private void FetchRevisionData()
        {
            try
            {
                new FetchActivityRevisionsHttpClientTask(_activityId)
                {
                    ExecuteCompleted = OnFetchDataCompleted
                }.Execute();
            }
            catch (Exception)
            {
                FetchDataErrorMessage = "Der opstod et problem med adgang til web servicen. Prøv igen senere.";
            }
        }

        public ICommand FetchRevisionDataCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _fetchRevisionDataCommand ?? (_fetchRevisionDataCommand = new DelegateCommand(FetchRevisionData));
            }
        }

        /// <summary>
        /// A null result counts as an empty log. For an empty log the method sets the message and
        /// returns, leaving the previous ChangedAtItems and SelectedItem in place.
        /// </summary>
        private void OnFetchDataCompleted(IList<ActivityRevisionDto> data)
        {
            ActivityRevisions = data ?? new List<ActivityRevisionDto>(); 
            HasData = ActivityRevisions.Any();
            if (!ActivityRevisions.Any())
            {
                FetchDataErrorMessage = "Der er ingen log. Der oprettes kun log poster mellem godkendte versioner af aktiviteten. Hvis der ikke er lavet ændringer eller aktiviteten kun har været indleveret én gang, så vil loggen være tom.";
                return;
            }
            FetchDataErrorMessage = null;
            // For example, five entries with two distinct timestamps give two items, with the
            // newer one first. Index 0 below always exists because the list was checked as
            // non-empty.
            ChangedAtItems = ActivityRevisions.GroupBy(t => t.ChangedAt).OrderByDescending(x => x.Key).Select(x => new RevisionChangedAtItem { ChangedAt = x.Key }).ToList();

            ChangedAtItems[0].IsLatest = true;
            // Going through the setter marks the item selected and fills RevisionText.
            SelectedItem = ChangedAtItems[0];
            SelectedItem.IsSelected = true;
            // ChangedAtItems is an auto-property, so the change notification has to be raised
            // here.
            RaisePropertyChanged(() => ChangedAtItems);
        }

        public List<RevisionChangedAtItem> ChangedAtItems { get; private set; }

        private RevisionChangedAtItem _selectedItem;
         
        public RevisionChangedAtItem SelectedItem
        {
            get { return _selectedItem; }
            set { 
                // Moves the IsSelected flag from the old item to the new one. Setting null clears
                // the selection but keeps the last RevisionText.
                if(_selectedItem != null) { _selectedItem.IsSelected = false; }
                _selectedItem = value;
                if(_selectedItem != null) { _selectedItem.IsSelected = true; UpdateData(); }
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        private string _revisionText;
         
        public string RevisionText
        {
            get { return _revisionText; }
            set
            {
                _revisionText = value;
                RaisePropertyChanged(() => RevisionText);
            }
        }

        private string _fetchDataErrorMessage;

        public string FetchDataErrorMessage
        {
            get { return _fetchDataErrorMessage; }
            set
            {
                _fetchDataErrorMessage = value;
                // HasError is true exactly when the message is neither null nor empty.
                HasError = !string.IsNullOrEmpty(_fetchDataErrorMessage);
                RaisePropertyChanged(() => FetchDataErrorMessage);
            }
        }

        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                // Equal values return early, so no notification is raised for them.
                if(value == _hasError) { return; }
                _hasError = value;
                RaisePropertyChanged(() => HasError);
            }
        }

        private bool _hasData;

        public bool HasData
        {
            get { return _hasData; }
            set
            {
                if(value == _hasData) { return; }
                _hasData = value;
                RaisePropertyChanged(() => HasData);
            }
        }

        private void UpdateData()
        {
            // Takes only the entries at the selected timestamp and orders them by sub-activity
            // name, then by field.
            var logText = ActivityRevisions.Where(x => x.ChangedAt == _selectedItem.ChangedAt).OrderBy(x => x.ChangedAt).ThenBy(x => x.SubActivityName).ThenBy(x => x.Field).ToList();
            RevisionText = JsonConvert.SerializeObject(logText, Formatting.Indented, _jsonSettings);
        }
    }
}
