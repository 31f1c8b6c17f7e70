/*
 * Base class for view models with an edit flag. IsReadOnly is always its inverse, and both are
 * notified together when the flag changes.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public abstract class EditableObject : NotificationObject
    {
        /// <summary>
        /// Objects start out editable.
        /// </summary>
        private bool _isEditable = true;

        public virtual bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                if (value == _isEditable) return;
                _isEditable = value;
                RaisePropertyChanged(() => IsEditable);
                // IsReadOnly has no backing field, so it is raised here to keep bindings on it in
                // step.
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public bool IsReadOnly { get { return !IsEditable; } }
    }
}
