/*
 * A menu entry with an id, an image URI and a name that raises change notification only when it
 * actually changes.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class NavMenuItem : NotificationObject
    {
        public int Id { get; set; }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == _name) return;
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        
        public Uri ImageSource { get; set; }
    }
}
