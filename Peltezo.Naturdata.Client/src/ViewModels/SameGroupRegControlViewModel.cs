/*
 * Groups child registration controls with no behaviour of its own: copying and resetting pass
 * through to every child, and CreateChild gives a new empty group.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;

    public class SameGroupRegControlViewModel : RegControlViewModelBase
    {
        public override RegControlViewModelBase CreateChild()
        {
            return new SameGroupRegControlViewModel();
        } 

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // Only the children's value-free copies are kept; unlike the text control, no common
            // values are applied to the copy.
            return new SameGroupRegControlViewModel()
                       {
                           Children = new ObservableCollection<RegControlViewModelBase>(this.Children.Select(x => x.CreateCopyWithoutValue()))
                       };
        }

        public override void ResetValues()
        {
            foreach (var item in Children)
            {
                item.ResetValues();
            }
        }
    }
}
