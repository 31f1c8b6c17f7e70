/*
 * A menu entry with an IsVisible flag that raises a change notification on every set.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public class StatelessMenuView : MenuView
    {
        private bool _visible;

        public bool IsVisible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
    }
}
