/*
 * Observable result of a process. Setting Status or ErrorMessage raises PropertyChanged with that
 * property's name, even when the value has not changed. AddNewSubResult goes through the
 * ErrorMessage setter, so every appended line also notifies.
 */
using System;
using System.ComponentModel;

namespace Peltezo.Naturdata.Domain
{
    public class ExecutionResult : INotifyPropertyChanged
    {
        private ProcessStatus _status;
        private string _errorMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public ProcessStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        /// <summary>
        /// Appends a line to the message of this result.
        /// </summary>
        public void AddNewSubResult(string message)
        {
            // Null or "" plus "a" gives "a"; "a" plus "b" gives "a", a newline and then "b".
            ErrorMessage = string.IsNullOrEmpty(ErrorMessage) ? message : ErrorMessage + Environment.NewLine + message;
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
