/*
 * Base for the inventor form view models: an open flag that notifies bindings only when it
 * actually changes, plus a saved flag and a callback for reporting a completed save.
 */
using System;
using Peltezo.Naturdata.Client.Helpers;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public abstract class AdminInventorEditableViewModel : EditableObject
    {
        #region Properties

        private bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (value == _isOpen) return;
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }

        public bool IsSaved { get; set; }

        public Action OnSaved { get; set; }        

        #endregion
    }
}
