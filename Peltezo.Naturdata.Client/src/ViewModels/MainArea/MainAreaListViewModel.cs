/*
 * Lists the current user's main areas and offers create, edit and delete. Rows are rebuilt from
 * UserMainAreasInCache, which a worker task fills after a security token is granted; LoadItems
 * reuses the cache unless forced or the cache is empty. Create and edit open an input view that is
 * given LoadItems and UpdateMainAreasMetadata as callbacks. Delete runs a delete task and then a
 * re-fetch that writes into the metadata repository; after that the local row is removed on
 * success and the list reloads. UserMainAreasInCache is never assigned here, so callers must set
 * it before any load or delete.
 */
using Castle.Windsor;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Views.MainArea;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.ViewModels.MainArea
{
    /// <summary>
    /// One display row; InUse holds the text from ConvertInUse rather than a bool.
    /// </summary>
    public class MainAreaItemViewModel
    {
        public int MainAreaId { get; set; }
        public string Name { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedByUsername { get; set; }
        public string InUse { get; set; }
    }

    public class MainAreaListViewModel : NotificationObject
    {
        private readonly ILog _log;
        private readonly ICurrentUser _currentUser;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IGeometryService _geometryService;
        private readonly IWindsorContainer _container;
        private readonly IMainAreaRepository _mainAreaRepository;
        private readonly IUserSettingsRepository _userSettingsRepo;

        public MainAreaListViewModel(ILog log, ICurrentUser currentUser, IRequestSecurityToken requestSecurityToken, IGeometryService geometryService, IMainAreaRepository mainAreaRepository, IUserSettingsRepository userSettingsRepo, IWindsorContainer container)
        {
            if (log == null)
                throw new ArgumentNullException("log");
            if (requestSecurityToken == null)
                throw new ArgumentNullException("requestSecurityToken");
            if (geometryService == null)
                throw new ArgumentNullException("geometryService");
            if (mainAreaRepository == null)
                throw new ArgumentNullException("mainAreaRepository");
            if (userSettingsRepo == null)
                throw new ArgumentNullException("userSettingsRepository");

            _log = log;
            _currentUser = currentUser;
            _requestSecurityToken = requestSecurityToken;
            _geometryService = geometryService;
            _mainAreaRepository = mainAreaRepository;
            _userSettingsRepo = userSettingsRepo;
            _container = container;

            _createCommand = new DelegateCommand(DoCreate);
            _editCommand = new DelegateCommand(DoEdit);
            _deleteCommand = new DelegateCommand(DoDelete);
            _items = new ObservableCollection<MainAreaItemViewModel>();
        }

        //****************************
        // Current selected item
        //****************************
        MainAreaItemViewModel _selectedItem;
        public MainAreaItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // Null clears the selection, but a non-null value that is not in Items is ignored.
                // The edit and delete flags are re-raised because they depend on the selection.
                if (value == _selectedItem || (value != null && !_items.Contains(value))) return;
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                RaisePropertyChanged(() => CanEditing);
                RaisePropertyChanged(() => CanDeleting);
            }
        }

        public bool CanEditing
        {
            get { return _selectedItem != null; }
        }

        public bool CanDeleting
        {
            get { return _selectedItem != null; }
        }

        // ***************************************
        // Items, to show in list
        // ***************************************
        readonly ObservableCollection<MainAreaItemViewModel> _items;
        public ObservableCollection<MainAreaItemViewModel> Items { get { return _items; } }

        bool _isOnlyOwn;
        public bool IsOnlyOwn
        {
            get { return _isOnlyOwn; }
            set
            {
                if (value == _isOnlyOwn) return;
                _isOnlyOwn = value;
                RaisePropertyChanged(() => IsOnlyOwn);
                // Changing the filter forces a reload from the service, because the cache holds
                // only the previous filter's results.
                LoadItems(true);
            }
        }

        // *******************************
        // Create
        // *******************************
        private readonly ICommand _createCommand;
        public ICommand CreateCommand { get { return _createCommand; } }
        private void DoCreate()
        {
            OpenInput(null);
        }

        // *******************************
        // Edit
        // *******************************
        private readonly ICommand _editCommand;
        public ICommand EditCommand { get { return _editCommand; } }
        private void DoEdit()
        {
            if (!CanEditing) return;
            // If the selected id is not found in the cache, FirstOrDefault passes null and the
            // input opens the same way as for create.
            OpenInput(UserMainAreasInCache.FirstOrDefault(p => p.Id == _selectedItem.MainAreaId));
        }

        private void OpenInput(MainAreaItemDto mainArea)
        {
            // LoadItems and UpdateMainAreasMetadata are passed as callbacks, so the input view can
            // refresh this list and the metadata repository.
            var view = new MainAreaInputView
                           {
                               DataContext = new MainAreaInputViewModel(_log, _currentUser, _requestSecurityToken, _geometryService, _container, _userSettingsRepo, LoadItems, UpdateMainAreasMetadata, mainArea)
                           };
            AppWindowHelper.AddControlToCurrentActiveContentGrid(view);
        }


        // *******************************
        // Delete
        // *******************************
        private readonly ICommand _deleteCommand;
        public ICommand DeleteCommand { get { return _deleteCommand; } }
        void DoDelete()
        {
            if (!CanDeleting) return;
            // ExecuteDeleteItem runs only after a token is granted.
            _requestSecurityToken.RequestToken(ExecuteDeleteItem);
        }

        private void ExecuteDeleteItem()
        {
            _log.Info("Delete MainArea: " + _selectedItem.MainAreaId);

            // Clear cache
            UserMainAreasInCache.Clear();

            // Build task list to do
            List<ITask> tasks = new List<ITask>();

            DeleteUserMainAreaTask deleteTask = new DeleteUserMainAreaTask(_log, _selectedItem.MainAreaId, _selectedItem.Name);
            tasks.Add(deleteTask);

            // The re-fetch uses false for the own-only filter, and its results go to the metadata
            // repository, not into the cache, so the cache stays empty until the reload below.
            GetCollectionUserMainAreaListTask getTask = new GetCollectionUserMainAreaListTask(
                _log, 
                (items) =>
                    {
                        UpdateMainAreasMetadata(items);
                    },
                _currentUser, 
                false);
            getTask.SetTitle("Henter hovedområder");
            tasks.Add(getTask);

            // Build worker scenario
            ScenarioImpl scenario = new ScenarioImpl("", tasks);
            var worker = new Worker(scenario, _log) { InvokeOnCompleteCloseButtonClicked = true };
            worker.WorkerCompleted += w =>
            {
                // The local repository row is removed only when the worker finishes with status
                // Completed; the forced reload runs in every case.
                if (w.Status == ProcessStatus.Completed)
                {
                    _mainAreaRepository.DeleteById(_selectedItem.MainAreaId);
                }

                // Load items from cache
                LoadItems(true);
            };
            worker.Run();
        }

        

        //*************************************
        // Update Metadata cache
        //*************************************
        void UpdateMainAreasMetadata(IEnumerable<MainAreaItemDto> items)
        {
            // Maps each DTO to a MainAreaStructure, copying five fields, and stores them all in
            // one InsertOrReplace call; empty input results in a call with an empty list.
            List<MainAreaStructure> temps = new List<MainAreaStructure>();
            foreach (var item in items)
            {
                MainAreaStructure temp = new MainAreaStructure();
                temp.AuthorityId = item.AuthorityId;
                temp.Id = item.Id;
                temp.Name = item.Name;
                temp.UsageType = item.UsageType;
                temp.ShapeWkt = item.ShapeWkt;

                temps.Add(temp);
            }

            _mainAreaRepository.InsertOrReplace(temps);
        }

        // ***********************************
        // Loading items
        // ***********************************
        public void LoadItems(bool forceLoad)
        {
            // For example, forceLoad false with three cached areas rebuilds the rows from the
            // cache with no service call; forceLoad true or an empty cache requests a token and
            // loads from the service.
            if (!forceLoad && UserMainAreasInCache.Count > 0)
            {
                // Load Items filling to _items
                UpdateItems();
                return;
            }

            _requestSecurityToken.RequestToken(() => ExecuteLoadItems());
        }

        /// <summary>
        /// The cache for holding main areas being loaded - by getting them from service or metadata.
        /// </summary>
        public List<MainAreaItemDto> UserMainAreasInCache { get; set; }

        private void ExecuteLoadItems()
        {
            _log.Info("Load MainArea list");

            // Clear cache
            UserMainAreasInCache.Clear();

            // _isOnlyOwn is read when the task is built, so a later toggle needs another load.
            List<ITask> tasks = new List<ITask>
                                       {
                                               new GetCollectionUserMainAreaListTask(
                                                       _log,
                                                       (items) =>
                                                       {
                                                           UserMainAreasInCache.AddRange(items);
                                                       },
                                                       _currentUser,
                                                       _isOnlyOwn)
                                       };

            // Build worker scenario
            ScenarioImpl scenario = new ScenarioImpl("", tasks);
            Worker worker = new Worker(scenario, _log) { InvokeOnCompleteCloseButtonClicked = false, AutoCloseDialogOnSuccess = true };
            // The rows are rebuilt whatever the worker status is; if the task added nothing, the
            // list ends up empty.
            worker.WorkerCompleted += w =>
            {
                // Load Items filling to _items
                UpdateItems();
            };
            worker.Run();
        }

        private void UpdateItems()
        {
            // Clear items
            _items.Clear();

            foreach (var cacheItem in UserMainAreasInCache)
            {
                // New row objects are created on every rebuild, so earlier instances, including
                // the one held as SelectedItem, are no longer in Items.
                _items.Add(
                    new MainAreaItemViewModel
                        {
                            MainAreaId = cacheItem.Id,
                            Name = cacheItem.Name,
                            CreatedByUsername = cacheItem.CreatedByUsername,
                            CreatedDate = cacheItem.CreatedAt,
                            InUse = ConvertInUse(cacheItem.InUse)
                        });
            }
        }

        /// <summary>
        /// Renders the flag as Danish yes/no text: "Ja" for true, "Nej" for false.
        /// </summary>
        private string ConvertInUse(bool inUse)
        {
            if (!inUse)
            {
                return "Nej";
            }

            return "Ja";
        }
    }
}
