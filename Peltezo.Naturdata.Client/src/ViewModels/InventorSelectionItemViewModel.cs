/*
 * A selectable list entry with an optional end date. The end date is appended to its display text,
 * and IsSelected notifies only on a real change.
 */
using System;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class InventorSelectionItemViewModel : NotificationObject
    {
        private bool _isSelected;

        public string Name { get; set; }
        public int Identifier { get; set; }
        public bool Special { get; set; }
        public DateTime? EndDate { get; set; }
        public string DisplayName
        {
            get
            {
                // With an end date the text becomes Name followed by "(Indtil: dd-MM-yyyy)".
                // Without one, only Name is shown.
                return EndDate.HasValue ? string.Format("{0} (Indtil: {1})", Name, EndDate.Value.ToString("dd-MM-yyyy")) : Name;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
