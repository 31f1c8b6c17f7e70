/*
 * A menu entry for a sub-activity, adding its numeric identifier, a status and a visibility flag.
 * Status and IsVisible raise a change notification on every set, even when the value is unchanged.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public class SubActivityMenuView : MenuView
    {
        private SubActivityStatus _status;
        private bool _visible;

        public int SubActivityIdentifier { get; set; }
        public SubActivityStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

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
