/*
 * Base for view models that start open and raise a change notification whenever IsOpen actually
 * changes. Setting the same value again raises nothing, and setting it false marks the model
 * closed.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public abstract class ClosableViewModel : NotificationObject
    {
        private bool _isOpen;

        protected ClosableViewModel()
        {
            _isOpen = true;
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (value == _isOpen)
                {
                    return;
                }

                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
    }
}
