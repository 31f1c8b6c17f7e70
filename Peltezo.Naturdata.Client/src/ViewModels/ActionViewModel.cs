/*
 * Wraps one ActionRoleStructure as a selectable list entry. IsSelected raises a change
 * notification only when its value actually changes. DisplayName joins the action name with its
 * ToStatusID in parentheses, and FromStatus is carried alongside as a plain string.
 */
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using System;
using System.ComponentModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class ActionViewModel : NotificationObject
    {
        #region Fields

        private bool _isSelected;

        #endregion

        #region Props

        public ActionRoleStructure Action { get; set; }

        public string FromStatus { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public string DisplayName
        {
            // Reads Action on every call, so Action must be set before binding, or this getter
            // throws NullReferenceException; for example, a name of "Approve" with ToStatusID 3
            // shows "Approve (3)".
            get { return Action.ActionName + " (" + Action.ToStatusID + ")"; }
        }

        #endregion
    }
}
