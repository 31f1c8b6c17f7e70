/*
 * Holds a running task's id, name and result for display, and raises a change notification each
 * time the name or the result is assigned.
 */
using System;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.Models
{
    public class RunningTaskModel : NotificationObject
    {
        private string _name;
        private ExecutionResult _result;

        public Guid Id { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public ExecutionResult Result
        {
            get { return _result; }
            set
            {
                _result = value;
                RaisePropertyChanged("Result");
            }
        }

        public void UpdateName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Lets a caller that changed the existing ExecutionResult object in place refresh the
        /// bindings without assigning it again.
        /// </summary>
        public void NotifyResultChanged()
        {
            RaisePropertyChanged("Result");
        }
    }
}
