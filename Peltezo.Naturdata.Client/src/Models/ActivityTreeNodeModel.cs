using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.Models
{
    /// <summary>
    /// A node of the server search's facet tree (program, authority, year). A node whose children
    /// are not loaded yet holds one "Henter..." placeholder child with Id -999, which HasChild
    /// does not count; children added to a node get it as their Parent.
    /// </summary>
    public class ActivityTreeNodeModel : NotificationObject
    {
        private const int PlaceholderId = -999;
        private bool _isSelected;
        private bool _isExpanded;

        public ActivityTreeNodeModel()
        {
            Children = new ObservableCollection<ActivityTreeNodeModel>();
            Children.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (ActivityTreeNodeModel child in e.NewItems)
                    {
                        child.Parent = this;
                    }
                }
            };
        }

        public int Id { get; set; }
        public string Text { get; set; }
        public int Count { get; set; }
        public ActivityTreeNodeStructure Data { get; set; }
        public ActivityTreeNodeModel Parent { get; set; }
        public ObservableCollection<ActivityTreeNodeModel> Children { get; private set; }

        public bool HasChild
        {
            get { return Children.Any(c => c.Id != PlaceholderId); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }
    }
}
