using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.Models
{
    /// <summary>A species list type (AL type) offered as a search filter.</summary>
    public class ALTypeItem : NotificationObject
    {
        private bool _isChecked;

        public int Id { get; set; }
        public string Name { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
