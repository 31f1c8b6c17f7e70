/*
 * A notifying menu entry with an image and a display name. Id is a plain property without change
 * notification.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MenuView : NotificationObject
    {
        private Uri _imageUri;
        private string _name;

        public Uri ImageUri
        {
            get { return _imageUri; }
            set
            {
                _imageUri = value;
                RaisePropertyChanged("ImageUri");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Id raises no change notification, unlike ImageUri and Name.
        /// </summary>
        public string Id { get; set; }
    }
}
