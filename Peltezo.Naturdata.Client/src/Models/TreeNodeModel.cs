using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.Models
{
    /// <summary>
    /// A checkable tree node: a taxon of the species tree (Data is its SpeciesStructure) or an
    /// index class in the numeric-class picker.
    /// </summary>
    public class TreeNodeModel : NotificationObject
    {
        private bool _isSelected;

        public TreeNodeModel()
        {
            Children = new ObservableCollection<TreeNodeModel>();
        }

        public int Id { get; set; }
        public string Text { get; set; }
        public object Data { get; set; }
        public int? ParentId { get; set; }
        public TreeNodeModel Parent { get; set; }
        public ObservableCollection<TreeNodeModel> Children { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
