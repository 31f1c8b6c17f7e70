/*
 * A selectable list entry holding a name, a numeric identifier and a special flag. IsSelected
 * raises a change notification only when its value actually changes.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class CustomSelectionView : NotificationObject
    {
        private bool _isSelected;

        public string Name { get; set; }
        public int Identifier { get; set; }
        public bool Special { get; set; }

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

        /// <summary>
        /// Copies Identifier, Name and Special into a new instance. The copy's IsSelected keeps its
        /// default of false, so it starts unselected whatever the source's state.
        /// </summary>
        public CustomSelectionView CopyWithoutSelected()
        {
            return new CustomSelectionView()
            {
                Identifier = Identifier,
                Name = Name,
                Special = Special,
            };
        }
    }
}
