/*
 * Shows every BiologicalType as a selectable node in a popup and preselects the names found in the
 * caller's list. On select, the chosen names are written back into that same list, then the popup
 * closes and the caller is signalled. The list is the shared state between the two sides, because
 * the callback takes no arguments and the caller reads the result from the list it passed in.
 * Closing without selecting leaves that list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Models;

namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    public class SelectNumericClassesViewModel : NotificationObject
    {
        /// <summary>
        /// This list is owned by the caller. It is read for preselection and overwritten in place
        /// on select, so it must not be null.
        /// </summary>
        private readonly List<string> _selectedValues;
        private readonly Action _completed;
        private readonly Guid _instanceId = Guid.NewGuid();
        private string _title = "Vælg beregningstype";
        private readonly ObservableCollection<TreeNodeModel> _biologicalTypes;
        private ICommand _selectCommand;
        private ICommand _closeCommand;

        public SelectNumericClassesViewModel(List<string> selectedValues, Action completed)
        {
            _selectedValues = selectedValues;
            _biologicalTypes = new ObservableCollection<TreeNodeModel>();
            _completed = completed;
            BindData();
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public ObservableCollection<TreeNodeModel> BiologicalTypes
        {
            get { return _biologicalTypes; }
        }

        private void BindData()
        {
            foreach (var t in BiologicalType.All)
            {
                var tnm = new TreeNodeModel();
                tnm.Text = t.Name;
                // A node is preselected only when its name exactly matches an entry, using default
                // string equality.
                tnm.IsSelected = _selectedValues.Contains(t.Name);
                _biologicalTypes.Add(tnm);
            }
        }

        #region Save Command

        public ICommand SelectCommand
        {
            get
            {
                return _selectCommand ?? (_selectCommand = new DelegateCommand(DoSelect));
            }
        }

        private void DoSelect()
        {
            // Clearing first is safe because the query below reads only the tree nodes, even
            // though it runs lazily inside AddRange. For example, with a list of {"A","B"}, if the
            // user deselects B and selects C, the list becomes A and C in BiologicalType.All
            // order.
            _selectedValues.Clear();
            IEnumerable<string> selectedValues = _biologicalTypes.Where(p => p.IsSelected).Select(p => p.Text);

            _selectedValues.AddRange(selectedValues);

            // The list is refilled before the popup closes and the callback runs last, so the
            // caller already sees the new contents.
            DoClose();

            _completed.Invoke();
        }
        #endregion

        #region Close Command
        public ICommand CloseCommand
        {
            get
            {
                // Like SelectCommand, this command is created once on first read and then reused.
                return _closeCommand ?? (_closeCommand = new DelegateCommand(DoClose));
            }
        }

        private void DoClose()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }
        #endregion
    }
}
