/*
 * Shows a read-only summary of one person's inventor records, one row per authority, in a popup.
 * The constructor checks the repositories and loads everything once through BindData, so the rows
 * are not refreshed later. The close command removes the popup by this instance's generated id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain.Metadata;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class AdminInventorInfoViewModel : NotificationObject
    {
        #region Properties

        private readonly IInventorRepository _inventorRepository;
        private readonly IAuthorityRepository _authorityRepository;
        private string _title;
        private readonly ObservableCollection<InventorInfoItemViewModel> _inventorItems;
        /// <summary>
        /// A fresh Guid for each instance; DoClose passes it to AppWindowHelper.RemovePopupControl.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();
        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public AdminInventorInfoViewModel(IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int personId)
        {
            if (inventorRepository == null)
                throw new ArgumentNullException("inventorRepository");
            if (authorityRepository == null)
                throw new ArgumentNullException("authorityRepository");

            _inventorRepository = inventorRepository;
            _authorityRepository = authorityRepository;
            _inventorItems = new ObservableCollection<InventorInfoItemViewModel>();          
            _closeCommand = new DelegateCommand(DoClose);

            BindData(personId);
        }

        public string Title
        {
            get { return _title; }
            set 
            {
                if (value == _title) return;
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public ObservableCollection<InventorInfoItemViewModel> InventorItems { get { return _inventorItems; } }

        #endregion

        #region Data Bindings

        private void BindData(int personId)
        {
            // The title comes from the first record's DisplayName; with no records the
            // null-conditional leaves Title null and no rows are added.
            var inventors = _inventorRepository.GetByPersonId(personId);
            Title = inventors.FirstOrDefault()?.DisplayName;

            foreach (var inventor in inventors)
            {
                // One authority lookup per inventor record. Records whose authority name is null
                // or empty are skipped, so a person with two records, one at an unnamed authority,
                // shows a single row.
                var authority = _authorityRepository.GetBy(inventor.AuthorityId);
                if (!String.IsNullOrEmpty(authority.Name))
                {
                    var item = new InventorInfoItemViewModel();
                    item.AuthorityName = authority.Name;
                    item.Alias = inventor.Alias;
                    item.CVR = inventor.CVR;
                    item.CompanyName = inventor.CompanyName;
                    item.Email = inventor.Email;
                    item.Telephone = inventor.Telephone;

                    _inventorItems.Add(item);
                }
            }
        }

        #endregion

        #region Close Command

        private readonly ICommand _closeCommand;
        public ICommand CloseCommand { get { return _closeCommand; } }
        /// <summary>
        /// Only removes the popup; nothing is saved.
        /// </summary>
        private void DoClose()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }

        #endregion
    }
}
