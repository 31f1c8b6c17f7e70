/*
 * Shows, in a popup, each distinct species-list type that is flagged as a species attribute on any
 * species in the repository, and pre-checks the types whose ids the caller passed in. The item
 * list is filled once, during construction. Both commands remove the popup through AppWindowHelper
 * using this instance's id. The select command also passes the checked items to the caller's
 * callback.
 */
namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using global::Microsoft.Practices.Prism.Commands;
    using global::Microsoft.Practices.Prism.ViewModel;

    using global::Peltezo.Naturdata.Client.Helpers;
    using global::Peltezo.Naturdata.Client.Models;
    using Peltezo.Naturdata.Domain.Metadata;

    public class SelectALTypeViewModel : NotificationObject
    {
        private readonly ISpeciesRepository _speciesRepository;
        /// <summary>
        /// A new id is generated for each instance; DoClose uses it to remove this popup and no
        /// other.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();
        private readonly List<int> _selectedTypes;
        private readonly Action<List<ALTypeItem>> _completed;
        private string _title = "Vælg ArtsListeType";
        private readonly ObservableCollection<ALTypeItem> _aLTypeItems;
        private ICommand _selectCommand;
        private ICommand _closeCommand;

        public SelectALTypeViewModel(ISpeciesRepository speciesRepository, List<int> selectedTypes, Action<List<ALTypeItem>> completed)
        {
            _speciesRepository = speciesRepository;
            // This may be null, in which case no item starts checked.
            _selectedTypes = selectedTypes;
            _aLTypeItems = new ObservableCollection<ALTypeItem>();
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
                // Assigning the current title again raises no change notification.
                if (value == _title)
                {
                    return;
                }

                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public ObservableCollection<ALTypeItem> ALTypeItems
        {
            get { return _aLTypeItems; }
        }

        private void BindData()
        {
            // SortOrder sorting happens within each species, so the final order follows the
            // repository's species order first. When several species share a type, DistinctBy
            // reduces them to one item per SpeciesListTypeId.
            foreach (ALTypeItem sp in _speciesRepository.GetAll().
                                                SelectMany(sp => sp.SpeciesLists.Where(spl => spl.IsSpeciesAttribute).OrderBy(p => p.SortOrder).ToList().Select(spl => new ALTypeItem
                                                {                                                             
                                                    Id = spl.SpeciesListTypeId,
                                                    Name = spl.SpeciesListTypeName,
                                                    IsChecked = _selectedTypes != null && _selectedTypes.Any(a => a == spl.SpeciesListTypeId)
                                                })).DistinctBy(spl => spl.Id))
            {
                _aLTypeItems.Add(sp);
            }
        }

        #region Save Command

        public ICommand SelectCommand
        {
            get
            {
                // The command is created on first read, and the same instance is returned on every
                // later read.
                return _selectCommand ?? (_selectCommand = new DelegateCommand(DoSelect));
            }
        }

        private void DoSelect()
        {
            // The checked items are copied into a new list before the popup closes, so the
            // callback receives a fixed snapshot rather than the live collection.
            List<ALTypeItem> items = _aLTypeItems.Where(p => p.IsChecked).ToList();

            DoClose();

            _completed.Invoke(items);
        }
        #endregion

        #region Close Command
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new DelegateCommand(DoClose));
            }
        }

        private void DoClose()
        {
            // Closing through CloseCommand removes the popup without invoking the completion
            // callback.
            AppWindowHelper.RemovePopupControl(_instanceId);
        }
        #endregion
    }
}
