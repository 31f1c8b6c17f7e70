/*
 * A reg control for choosing one nature type from a code list, with an optional percentage.
 * Selecting a non-null item through SelectedItem reports the control's Identifier and the item's
 * Id to the trigger manager, scoped by SubActivityUniqueId. SetSelectedItem bypasses this.
 * Percentage is clamped to 1–100 and forced to -1 whenever ShowPercentage is off.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class OneNatTypeControlViewModel : RegControlViewModelBase, ITriggerable
    {
        private bool _enabledSelection;
        private NatureTypeStructure _selected;
        private ObservableCollection<NatureTypeStructure>  _codeList;
        /// <summary>
        /// The trigger manager is resolved from the IoC container when the instance is created, so
        /// it must already be registered.
        /// </summary>
        private readonly VbvTriggerManager _triggerManager = IoC.Container.Current.Resolve<VbvTriggerManager>();
        private int _percentage;
        private bool _showPercentage;

        /// <summary>
        /// ShowPercentage is still false here, so setting 100 actually stores -1 until percentages
        /// are shown.
        /// </summary>
        public OneNatTypeControlViewModel()
        {
            EnabledSelection = true;
            Percentage = 100;
        }

        public bool EnabledSelection
        {
            // Reads false whenever the control is not editable, whatever was set.
            get { return _enabledSelection && IsEditable; }
            set
            {
                _enabledSelection = value;
                RaisePropertyChanged("EnabledSelection");
            }
        }

        public int DefaultPercentage { get; set; }

        public NatureTypeStructure SelectedItem
        {
            get
            {
                return _selected;
            }
            set
            {
                if (value == _selected)
                    return;
                _selected = value;
                if (_selected != null)
                    _triggerManager.TriggerIfHasRule(Identifier, _selected.Id, true, SubActivityUniqueId);
                RaisePropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<NatureTypeStructure> CodeList
        {
            get { return _codeList ?? (_codeList = new ObservableCollection<NatureTypeStructure>()); }
            set
            {
                _codeList = value;
                RaisePropertyChanged("CodeList");
            }
        }

        public int Percentage
        {
            // Out-of-range values read as 100, then a hidden percentage reads as -1. A stored -1
            // therefore reads as 100 once ShowPercentage is turned on.
            get
            {
                if (_percentage > 100 || _percentage < 1)
                    _percentage = 100;
                if (!this._showPercentage)//reset back to -1
                    _percentage = -1;
                return _percentage;
            }
            set
            {
                // The equality check runs before clamping. Setting 150 while 100 is stored still
                // stores 100 and raises change.
                if (value == _percentage)
                    return;
                if (value > 100 || value < 1)
                    value = 100;

                if (!this._showPercentage)//reset back to -1
                    value = -1;
                
                _percentage = value;
                RaisePropertyChanged("Percentage");
            }
        }

        public bool ShowPercentage
        {
            get { return _showPercentage; }
            set
            {
                _showPercentage = value;
                if (!this._showPercentage)//reset back to -1
                    _percentage = -1;
                RaisePropertyChanged("ShowPercentage");
            }
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // ShowPercentage is set before Percentage in this initializer, so the default
            // percentage is not forced to -1 when percentages are shown. The code list gets a new
            // collection that holds the same items.
            var result = new OneNatTypeControlViewModel
            {
                SelectedItem = null,
                CodeList =  new ObservableCollection<NatureTypeStructure>(this.CodeList),
                ShowPercentage = ShowPercentage,
                DefaultPercentage = this.DefaultPercentage,
                Percentage = this.DefaultPercentage
            };
            // A default code of 0 means no default. SetSelectedItem sets the field directly, so
            // the copy fires no trigger rule.
            if (this.DefaultSelectedCode != 0)
                result.SetSelectedItem(this.DefaultSelectedCode);

            ApplyCommonValues(result);
            return result;
        }

        public override void ResetValues()
        {
            // Goes through the SelectedItem setter, so a matching default fires its trigger. With
            // no match, the selection becomes null and nothing fires.
            SelectedItem = this.CodeList.FirstOrDefault(x => x.Id == DefaultSelectedCode);
            Percentage = this.DefaultPercentage;
        }

        public void SetSelectedItem(int identifier)
        {
            _selected = this.CodeList.FirstOrDefault(x => x.Id == identifier);
        }

        public int SelectedValue
        {
            // Reports 0 when nothing is selected.
            get { return SelectedItem != null ? SelectedItem.Id : 0; }
        }
    }
}
