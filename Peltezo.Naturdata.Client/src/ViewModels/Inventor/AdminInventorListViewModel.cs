/*
 * Lists the inventors owned by the logged-in user's municipality and starts create, edit and
 * delete flows for them. The constructor stores the repositories, builds the title from the
 * municipality name, wires the three commands and loads the list once. Create and edit resolve a
 * view model and a dialog view from the container and reload the list through an OnSaved callback.
 * Delete first requests a security token, then runs a worker whose completion also reloads the
 * list. The Contains checks in SelectedInventor, DoEdit and DoDelete tie the selection to the
 * current contents of InventorItems.
 */
namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
    using Peltezo.Naturdata.Domain.Metadata;
    using Peltezo.Naturdata.Domain.Tasks;
    using Peltezo.Naturdata.NaturDbService13Proxy;

    using log4net;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;

    public class AdminInventorListViewModel : NotificationObject
    {
        /// <summary>
        /// The municipality name is inserted at {0} in the constructor, and the result becomes the
        /// dialog title.
        /// </summary>
        private const string TITLE_PATTERN = "Administrér Inventører for {0}";

        private readonly ILog _log;

        private readonly IRequestSecurityToken _requestSecurityToken;

        private readonly IInventorRepository _inventorRepository;
        private readonly IAuthorityRepository _authorityRepository;

        private string _dialogTitle;

        private InventorItemViewModel _selectedInventor;

        public AdminInventorListViewModel(
            ILog log,
            IRequestSecurityToken requestSecurityToken,
            IInventorRepository inventorRepository,
            IAuthorityRepository authorityRepository)
        {
            if (inventorRepository == null)
            {
                throw new ArgumentNullException("inventorRepository");
            }

            if (authorityRepository == null)
            {
                throw new ArgumentNullException("authorityRepository");
            }

            this._log = log;
            this._requestSecurityToken = requestSecurityToken;
            this._inventorRepository = inventorRepository;
            this._authorityRepository = authorityRepository;

            // ApplicationContext.Current.LoggedInUser and its UserMetadata must be set before
            // construction. After this point the title changes only through the DialogTitle
            // setter.
            this._dialogTitle = string.Format(TITLE_PATTERN, ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityName);

            this._inventorItems = new ObservableCollection<InventorItemViewModel>();
            this._createCommand = new DelegateCommand(this.DoCreate);
            this._editCommand = new DelegateCommand(this.DoEdit);
            this._deleteCommand = new DelegateCommand(this.DoDelete);

            // Loading runs synchronously inside the constructor, so the repositories are queried
            // before the instance is returned. The fields and the collection above must therefore
            // be assigned before this call.
            this.LoadInventors();
        }

        public string DialogTitle
        {
            get
            {
                return this._dialogTitle;
            }

            set
            {
                if (value == this._dialogTitle)
                {
                    return;
                }
                this._dialogTitle = value;
                this.RaisePropertyChanged(() => this.DialogTitle);
            }
        }

        public InventorItemViewModel SelectedInventor
        {
            get
            {
                return this._selectedInventor;
            }
            set
            {
                // A call with the same reference does nothing, and so does any non-null value that
                // is not in InventorItems. The selection is therefore either null or an item of
                // the current list, and null is accepted to clear it.
                if (ReferenceEquals(value, this._selectedInventor) || (value != null && !this._inventorItems.Contains(value)))
                {
                    return;
                }

                this._selectedInventor = value;
                this.RaisePropertyChanged(() => this.SelectedInventor);

                // CanEditing and CanDeleting are computed from the selection and have no setters,
                // so their change notifications are raised here for bindings to refresh.
                this.RaisePropertyChanged(() => this.CanEditing);
                this.RaisePropertyChanged(() => this.CanDeleting);
            }
        }

        public bool CanEditing
        {
            get
            {
                return this._selectedInventor != null;
            }
        }

        public bool CanDeleting
        {
            get
            {
                return this._selectedInventor != null;
            }
        }

        // =================================================
        #region Data Binding

        private readonly ObservableCollection<InventorItemViewModel> _inventorItems;

        public ObservableCollection<InventorItemViewModel> InventorItems
        {
            get
            {
                return this._inventorItems;
            }
        }

        private void LoadInventors()
        {
            // Clearing first makes each load a full rebuild. Items from earlier loads are dropped,
            // so an earlier selection may no longer be found in the list.
            this._inventorItems.Clear();

            // Authorities are read once per load and reused for every inventor in the loop below.
            var authorities = this._authorityRepository.GetAll();

            foreach (var inventor in this._inventorRepository.GetOwners(ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID))
            {
                // This is one repository call per inventor, keyed by the person id and the
                // municipality id.
                var authorityIds = this._inventorRepository.GetOtherAuthorityIdsByPersonId(
                    inventor.PersonId,
                    ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID);
                // For example, ids {3, 7} against authorities 3 "A", 7 "B" and 9 "C" give "A, B"
                // after the Join below. Ids with no matching authority are skipped, and Distinct
                // removes repeated names.
                var otherAuthorityNames = authorities
                    .Where(p => authorityIds.Contains(p.Id))
                    .Select(p => p.Name)
                    .Distinct()
                    .ToList();

                var item = new InventorItemViewModel();
                item.Id = inventor.Identifier;
                item.PersonId = inventor.PersonId;
                item.AuthorityId = inventor.AuthorityId;
                item.Alias = inventor.Alias;
                item.FirstName = inventor.FirstName;
                item.LastName = inventor.LastName;
                item.OtherAuthorities = string.Join(", ", otherAuthorityNames);

                this._inventorItems.Add(item);
            }
        }

        #endregion


        // =================================================
        #region Create Action

        private readonly ICommand _createCommand;

        public ICommand CreateCommand
        {
            get
            {
                return this._createCommand;
            }
        }

        private void DoCreate()
        {
            // The anonymous object passes constructor arguments by name. Here authorityId is the
            // municipality id, not an id taken from a selected item.
            var vm = IoC.Container.Current.Resolve<AdminInventorCreateViewModel>(
                new
                    {
                        inventorRepository = this._inventorRepository,
                        authorityRepository = this._authorityRepository,
                        authorityId = ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID
                    });
            // A reload after saving makes the new inventor appear in InventorItems.
            vm.OnSaved = () => { this.LoadInventors(); };

            var view = IoC.Container.Current.Resolve<IView<AdminInventorCreateViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }

        #endregion


        // =================================================
        #region Edit Action

        private readonly ICommand _editCommand;

        public ICommand EditCommand
        {
            get
            {
                return this._editCommand;
            }
        }

        private void DoEdit()
        {
            // The commands are created without a can-execute check, so this method can run with no
            // selection or with a stale one. The guard turns those cases into no-ops.
            if (this._selectedInventor == null || !this._inventorItems.Contains(this._selectedInventor))
            {
                return;
            }

            // AdminInventorEditViewModel throws ArgumentException for an inventorId of zero or
            // less. The authority id comes from the selected item here, unlike in DoCreate.
            var vm = IoC.Container.Current.Resolve<AdminInventorEditViewModel>(
                new
                    {
                        inventorRepository = this._inventorRepository,
                        authorityRepository = this._authorityRepository,
                        authorityId = this._selectedInventor.AuthorityId,
                        inventorId = this._selectedInventor.Id,
                        personId = this._selectedInventor.PersonId
                    });
            vm.OnSaved = () => { this.LoadInventors(); };

            var view = IoC.Container.Current.Resolve<IView<AdminInventorEditViewModel>>();
            view.SetContext(vm);
            view.ShowDialog();
        }

        #endregion


        // =================================================
        #region Delete Action

        private readonly ICommand _deleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                return this._deleteCommand;
            }
        }

        private void DoDelete()
        {
            if (this._selectedInventor == null || !this._inventorItems.Contains(this._selectedInventor))
            {
                return;
            }

            // Deletion happens only if RequestToken invokes the callback, and the selection is
            // read again when it runs.
            this._requestSecurityToken.RequestToken(() => this.ExecuteDeleteInventor());
        }

        private void ExecuteDeleteInventor()
        {
            // The tasks capture the selected inventor as it is at the moment the callback runs.
            var tasks = this.BuildTasks();

            var worker = new Worker(new ScenarioImpl("Slet inventører", tasks), this._log);
            worker.InvokeOnCompleteCloseButtonClicked = true;
            // The list is reloaded when the worker completes, so the deleted inventor disappears
            // from InventorItems.
            worker.WorkerCompleted += w => { this.LoadInventors(); };

            worker.Run();
        }

        private IEnumerable<ITask> BuildTasks()
        {
            var tasks = new List<ITask>();

            // The delete task receives the inventor's Id and its DisplayName.
            var deleteTask = new InventorDeleteTask(Logger.Current, this._selectedInventor.Id, this._selectedInventor.DisplayName);
            tasks.Add(deleteTask);

            // The cast throws InvalidCastException if the container resolves any implementation
            // other than GetInventorListTask. The flag is set before the task is added after the
            // delete task.
            var getListTask = (GetInventorListTask)IoC.Container.Current.Resolve<IProxyTask<InventorItemDto, Domain.InventorStructure>>();
            getListTask.IsGettingFromService = true;

            tasks.Add(getListTask);

            return tasks;
        }

        #endregion
    }
}
