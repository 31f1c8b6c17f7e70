/*
 * Holds one species entry: two ids, a display name, its SpeciesStructure, and a selection flag.
 */
using Peltezo.Naturdata.Domain;

using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class CurrentSpeciesViewModel : NotificationObject
    {
        public int Identifier { get; set; }

        public int RegIdentifier { get; set; }

        public string DisplayName { get; set; }

        public SpeciesStructure SpeciesStructure { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            // Only IsSelected raises change notifications; changes to the other properties are not
            // announced to bindings.
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
