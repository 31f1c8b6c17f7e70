/*
 * Presents the BSACS results of an activity and its sub-activities for one chosen calculation
 * time. The constructor turns the activity's BSACS entries into a newest-first list of
 * CalculatedAtItem choices and selects the newest. Each assignment to SelectedItem then calls
 * UpdateData, which picks the entries with exactly that CalculatedAt from the activity and from
 * each sub-activity and publishes them through ActivityBSACSs and SubActivityBSACSs. The activity
 * row also receives the TotalSpecies of the sub-activity row with the highest SpeciesIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class BSACSViewModel : NotificationObject
    {
        private readonly ActivityStructure _activity;

        public BSACSViewModel(ActivityStructure activity)
        {
            _activity = activity;

            // With no BSACS entries the constructor stops here, so CalculatedAtItems and
            // SelectedItem stay null and no data is built.
            if (_activity.BSACSs == null || _activity.BSACSs.Count == 0)
                return;

            // One choice per entry, newest first: entries calculated at t1 < t2 give [t2, t1], so
            // index 0 is the latest calculation.
            CalculatedAtItems = _activity.BSACSs.OrderByDescending(x => x.CalculatedAt).Select(x => new CalculatedAtItem { CalculatedAt = x.CalculatedAt }).ToList();
            CalculatedAtItems[0].IsLatest = true;

            // Going through the property setter, not the field, is what triggers the first
            // UpdateData call and fills both collections.
            SelectedItem = CalculatedAtItems[0];
            SelectedItem.IsSelected = true;
        }

        private ObservableCollection<BSACSModel> _activityBSACSs;
        public ObservableCollection<BSACSModel> ActivityBSACSs
        {
            get { return _activityBSACSs; }
            set
            {
                _activityBSACSs = value;
                RaisePropertyChanged(() => ActivityBSACSs);
            }
        }

        private ObservableCollection<BSACSModel> _subActivityBSACSs;
        public ObservableCollection<BSACSModel> SubActivityBSACSs
        {
            get { return _subActivityBSACSs; }
            set
            {
                _subActivityBSACSs = value;
                RaisePropertyChanged(() => SubActivityBSACSs);
            }
        }

        public List<CalculatedAtItem> CalculatedAtItems { get; private set; }

        private CalculatedAtItem _selectedItem;
        public CalculatedAtItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Clearing the flag on the previous choice keeps at most one item marked
                // IsSelected.
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }

                _selectedItem = value;
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }

                UpdateData();

                RaisePropertyChanged(() => SelectedItem);
                RaisePropertyChanged(() => ActivityBSACSs);
                RaisePropertyChanged(() => SubActivityBSACSs);
            }
        }

        private void UpdateData()
        {
            // Takes the first activity entry whose CalculatedAt equals the selected time; matching
            // is by exact DateTime equality.
            var activityBSACSModel =
                _activity.BSACSs.Where(x => x.CalculatedAt == _selectedItem.CalculatedAt)
                    .Select(x => BSACSModel.From(x))
                    .FirstOrDefault();

            var subActivityBSACSModels = new List<BSACSModel>();
            // Only sub-activities with at least one entry are considered, in Identifier order, and
            // that order becomes the row order of SubActivityBSACSs.
            foreach (var subActivity in _activity.SubActivityStructures.Where(x => x.BSACSs.Count > 0).OrderBy(x => x.Identifier).ToList())
            {
                var subActivityBSACSStructure =
                    subActivity.BSACSs.Find(x => x.CalculatedAt == _selectedItem.CalculatedAt);

                if (subActivityBSACSStructure != null)
                {
                    var subActivityBSACSModel = BSACSModel.From(subActivityBSACSStructure);
                    // Every sub-activity row gets the same fixed label text, with the location
                    // name appended after " - " when the sub-activity has a location.
                    subActivityBSACSModel.Label = "Artsindeks, dok. felt";
                    if (subActivity.Location != null)
                        subActivityBSACSModel.Label += " - " + subActivity.Location.Name;

                    subActivityBSACSModels.Add(subActivityBSACSModel);
                }
            }

            if (activityBSACSModel != null && subActivityBSACSModels.Count > 0)
            {
                // The winner is the row with the largest SpeciesIndex. For rows (SpeciesIndex 4,
                // TotalSpecies 20) and (SpeciesIndex 7, TotalSpecies 15), TotalSpeciesWinner
                // becomes 15. On a tie, the stable sort keeps the first row in Identifier order.
                var winner = subActivityBSACSModels.OrderByDescending(x => x.SpeciesIndex).FirstOrDefault();
                activityBSACSModel.TotalSpeciesWinner = winner.TotalSpecies;
            }
            else
            {
                activityBSACSModel.TotalSpeciesWinner = null;
            }

            // The activity side is always a single-row collection, so it can be bound like the
            // sub-activity list.
            ActivityBSACSs = new ObservableCollection<BSACSModel>(new[] { activityBSACSModel });
            SubActivityBSACSs = new ObservableCollection<BSACSModel>(subActivityBSACSModels);
        }
    }

    public class CalculatedAtItem
    {
        public DateTime CalculatedAt { get; set; }

        public bool IsLatest { get; set; }

        public bool IsSelected { get; set; }

        public string Text
        {
            // The displayed text is the timestamp as day-month-year with 24-hour time; the latest
            // calculation gets a fixed suffix.
            get { return CalculatedAt.ToString("dd-MM-yyyy HH:mm:ss") + (IsLatest ? " (gældende)" : ""); }
        }
    }
}
