/*
 * Backs a popup that lets the user tick target entries for moving selected species. MoveCommand
 * passes the Ids of the checked entries to the caller's callback and closes the popup, while
 * CancelCommand only closes it. The popup is found again through a Guid fixed per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MoveSpeciesViewModel : NotificationObject
    {
        private readonly ICommand _cancelCommand;
        private readonly ICommand _moveCommand;
        private readonly List<RegItem> _dataSources;
        private readonly Action<List<Guid>> _callback;
        /// <summary>
        /// Fixed for the instance's lifetime, so both commands remove the same popup.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();
        

        public MoveSpeciesViewModel(List<RegItem> dataSources, Action<List<Guid>> callbackOnSelectedItem)
        {
            if (dataSources == null) throw new ArgumentNullException("dataSources");
            if (callbackOnSelectedItem == null) throw new ArgumentNullException("callbackOnSelectedItem");
            _dataSources = dataSources;
            _callback = callbackOnSelectedItem;
            _cancelCommand = new DelegateCommand(() =>
            {
                AppWindowHelper.RemovePopupControl(_instanceId);
            });

            _moveCommand = new DelegateCommand(() =>
            {
                // Ids are taken in list order. An empty list is still passed on when nothing is
                // checked.
                var ids = DataSources.Where(x => x.IsChecked)
                                     .Select(x => x.Id)
                                     .ToList();

                // The callback runs before the popup is removed.
                _callback(ids);
                AppWindowHelper.RemovePopupControl(_instanceId);
            });

            Introduction = "Vælg specifikke dokfelt(er) hvortil de valgte arter skal flyttes:";
            
        }

        public Guid InstanceId { get { return _instanceId; } }

        public string Introduction { get; set; }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public ICommand MoveCommand
        {
            get { return _moveCommand; }
        }

        /// <summary>
        /// The caller's own list, so checks made in the popup are visible to the caller too.
        /// </summary>
        public List<RegItem> DataSources { get { return _dataSources; } }

        public class RegItem : NotificationObject
        {
            private bool _isChecked;
            public RegItem(Guid id, string name)
            {
                // Guid.Empty and blank names are rejected with ArgumentNullException, so every
                // item has a real Id and a name.
                if(id == Guid.Empty) throw new ArgumentNullException("id");
                if(string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
                Id = id;
                Name = name;
            }

            public Guid Id { get; private set; }

            public string Name { get; private set; }

            public bool IsChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    if (value == _isChecked) return;
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }
    }
}
