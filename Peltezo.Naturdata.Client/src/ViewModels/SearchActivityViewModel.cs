/*
 * Backs a WPF screen for searching activities: the user builds criteria in a criteria view model,
 * runs a paged search through a task worker, and narrows results by picking nodes in a facet tree
 * that the service returns one level at a time. Searches, tree loads, downloads and exports run
 * inside RequestToken's callback. The selected tree node, the current page and the result
 * collection are shared state that each later search reads. DoSearch clears the tree selection,
 * reloads the root tree and fetches page 0. Page changes and tree clicks then call SearchActivity
 * again, adding filters derived from the selected node and its parents. Selected results can be
 * downloaded for local storage, and the export commands hand this view model to an
 * ActivityExportViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels.UserControls;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// Derives from NotificationObject for RaisePropertyChanged. Setters here notify either by
    /// property name string or by lambda.
    /// </summary>
    public class SearchActivityViewModel : NotificationObject
    {
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IActivityService _activityService;
        /// <summary>
        /// Not readonly because DoReset swaps in a new instance. Any object that captured the old
        /// instance, such as a map view model created earlier, keeps the old one.
        /// </summary>
        private ISearchActivityCriteriaViewModel _searchActivityCriteria;
        private readonly IActivityDefinitionRepository _adRepository;
        private readonly IAuthorityRepository _authorityRepository;
        private readonly IRegionRepository _regionRepository;
        private readonly ISpeciesRepository _speciesRepository;
        private readonly IGeometryService _geometryService;
        private readonly ICommand _filterResultCommand;
        private readonly ICommand _resetCommand;
        private readonly ICommand _searchCommand;
        private readonly ICommand _selectActivityChangesCommand;
        private readonly ICommand _exportCommand;
        private readonly ICommand _exportGeometryShapeCommand;
        private readonly ICommand _exportGeometryMapInfoCommand;
        private readonly ICommand _exportGeometryGMLCommand;
        private readonly ICommand _exportActivitySpeciesCommand;
        private readonly ICommand _openActivityReportSiteCommand;
        /// <summary>
        /// Page size is set to 100 in the constructor. Its PageChanged event is what drives
        /// searches for pages other than the first.
        /// </summary>
        private PagingViewModel _pager;
        private int _totalCount;
        /// <summary>
        /// Holds a single item. IsGetActivityEnabled and DoGetActivity read only the
        /// multi-selection list _selectedResults, which DoSelectActivityChanges fills.
        /// </summary>
        private SearchResultStructure _selectedResult;
        private int _totalTime;
        private string _warningMessage;
        private ObservableCollection<SearchResultStructure> _searchResults;
        /// <summary>
        /// Null means the root tree has not been loaded (or was cleared by DoReset). The
        /// IsTreeShown setter tests this to decide whether to load the root.
        /// </summary>
        private ObservableCollection<ActivityTreeNodeModel> _filterTreeNodes;
        /// <summary>
        /// The tree node currently used as a filter. SearchActivity applies it to every page
        /// request, and ApplyTreeFilter falls back to it when no node is passed. Only ResetTree
        /// clears it.
        /// </summary>
        private ActivityTreeNodeModel _selectedNode;
        /// <summary>
        /// Both fields are replaced on every ShowGeometrySearch call and hold only the most recent
        /// map view model and view.
        /// </summary>
        private MapSearchViewModel _mapVm;
        private MapSearch _mapView;
        /// <summary>
        /// Receives the id returned by SaveLocallyNewActivity for each activity downloaded by
        /// DoGetActivity. Nothing in this class clears it.
        /// </summary>
        public List<Guid> DownloadedActivityIds { get; } = new List<Guid>();

        private List<SearchResultStructure> _selectedResults;
        
        /// <summary>
        /// Seven of the arguments are null-checked. authorityRepository, regionRepository and
        /// geometryService are stored without a check; in this class they are read only by
        /// ShowGeometrySearch. The commands are built once here, so bindings always get the same
        /// instances.
        /// </summary>
        public SearchActivityViewModel(IRequestSecurityToken requestSecurityToken,
              ISearchActivityCriteriaViewModel searchActivityCriteriaViewModel, 
            IActivityService activityService, 
            IDialogService dialogService, 
            ICommandSender commandSender,
            IActivityDefinitionRepository adRepository, 
            IAuthorityRepository authorityRepository,
            IRegionRepository regionRepository,
            ISpeciesRepository speciesRepository,
            IGeometryService geometryService)
        {
            if (requestSecurityToken == null)
                throw new ArgumentNullException("requestSecurityToken");
            
            if (activityService == null)
                throw new ArgumentNullException("activityService");
            
            if (commandSender == null)
                throw new ArgumentNullException("commandSender");
            
            if (searchActivityCriteriaViewModel == null)
                throw new ArgumentNullException("searchActivityCriteriaViewModel");

            if (dialogService == null)
                throw new ArgumentNullException("dialogService");

            if (adRepository == null)
                throw new ArgumentNullException("adRepository");

            if (speciesRepository == null)
                throw new ArgumentNullException("speciesRepository");

            SearchActivityCriteria = searchActivityCriteriaViewModel;
            _requestSecurityToken = requestSecurityToken;
            _activityService = activityService;
            _adRepository = adRepository;
            _authorityRepository = authorityRepository;
            _regionRepository = regionRepository;
            _speciesRepository = speciesRepository;
            _geometryService = geometryService;
            // SearchActivity copies this PageSize into the criteria, so each request asks for one
            // page of at most 100 results.
            _pager = new PagingViewModel { PageSize = 100 };
            _pager.PageChanged += OnPageChanged;
            _resetCommand = new DelegateCommand(DoReset);
            _filterResultCommand = new DelegateCommand<ActivityTreeNodeModel>(DoFilterResultCommand);
            _searchCommand = new DelegateCommand(DoSearch);
            _selectActivityChangesCommand = new DelegateCommand<object>(DoSelectActivityChanges);
            _exportCommand = new DelegateCommand(DoExportCommand);
            _exportGeometryShapeCommand = new DelegateCommand(DoExportGeometryShapeCommand);
            _exportGeometryMapInfoCommand = new DelegateCommand(DoExportGeometryMapInfoCommand);
            _exportGeometryGMLCommand = new DelegateCommand(DoExportGeometryGMLCommand);
            _exportActivitySpeciesCommand = new DelegateCommand(DoExportActivitySpeciesCommand);
            _openActivityReportSiteCommand = new DelegateCommand<object>(DoOpenActivityReportSite);
        }

        public ICommand OpenActivityReportSiteCommand
        {
            get { return _openActivityReportSiteCommand; }
        }

        private void DoOpenActivityReportSite(object item)
        {
            var searchResult = item as SearchResultStructure;

            // Ignores anything that is not a SearchResultStructure, and results whose ActivityId
            // is 0.
            if (searchResult == null || searchResult.ActivityId == 0)
                return;

            // The id is appended directly to the configured value, so the setting must already end
            // with whatever precedes the id. If the setting is missing, concatenation with null
            // yields only the id text.
            Process.Start(ConfigurationManager.AppSettings["NatureReportSiteUrl"] + searchResult.ActivityId);
        }

        private void OnPageChanged(object sender, PageChangeEventArgs e)
        {
            // Passes the page number from the pager. Because it is not 0, SetSearchResults is told
            // this is not a reset.
            SearchActivity(e.CurrentPage);
        }

        private void DoReset()
        {
            // Takes a fresh criteria instance from the container instead of clearing the current
            // one; the setter notifies the view.
            SearchActivityCriteria = IoC.Container.Current.Resolve<ISearchActivityCriteriaViewModel>();
            SearchResults = new ObservableCollection<SearchResultStructure>();
            // Setting the tree to null makes the IsTreeShown setter load the root again the next
            // time the tree is switched on. _selectedNode is left as it is.
            FilterTreeNodes = null;
            Pager.Reset();
        }

        public ICommand FilterResultCommand
        {
            get { return _filterResultCommand; }
        }

        public ICommand ExportCommand
        {
            get { return _exportCommand; }
        }

        public ICommand ExportActivitySpeciesCommand
        {
            get { return _exportActivitySpeciesCommand; }
        }

        public ICommand ExportGeometryShapeCommand
        {
            get { return _exportGeometryShapeCommand; }
        }

        public ICommand ExportGeometryMapInfoCommand
        {
            get { return _exportGeometryMapInfoCommand; }
        }

        public ICommand ExportGeometryGMLCommand
        {
            get { return _exportGeometryGMLCommand; }
        }

        public ISearchActivityCriteriaViewModel SearchActivityCriteria
        {
            get { return _searchActivityCriteria; }
            private set
            {
                _searchActivityCriteria = value;
                RaisePropertyChanged("SearchActivityCriteria");
            }
        }

        public PagingViewModel Pager
        {
            get { return _pager; }
            private set
            {
                _pager = value;
                RaisePropertyChanged("Pager");
            }
        }

        /// <summary>
        /// DoGetActivity sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public bool ActivityAdded { get; private set; }

        public int TotalCount
        {
            get {return _totalCount;}
            set 
            {
                if (value == _totalCount) return;
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Depends only on the multi-selection list. DoSelectActivityChanges and the SelectedResult
        /// setter both raise change notifications for it.
        /// </summary>
        public bool IsGetActivityEnabled
        {
            get { return _selectedResults != null && _selectedResults.Count > 0 ; }
        }

        public SearchResultStructure SelectedResult
        {
            get { return _selectedResult; }
            set
            {
                if (value == _selectedResult)
                    return;

                _selectedResult = value;
                RaisePropertyChanged("SelectedResult");
                RaisePropertyChanged("IsGetActivityEnabled");
            }
        }

        /// <summary>
        /// Whole seconds spent on the last search, truncated. For example, 2.9 s of elapsed time
        /// becomes 2. It is written from the worker's completion handler.
        /// </summary>
        public int TotalTime
        {
            get { return _totalTime; }
            set
            {
                _totalTime = value;
                RaisePropertyChanged("TotalTime");
            }
        }

        public string WarningMessage
        {
            get
            {
                return _warningMessage;
            }
            set
            {
                if (value == _warningMessage) return;
                _warningMessage = value;
                RaisePropertyChanged(() => WarningMessage);
            }
        }

        public ObservableCollection<SearchResultStructure> SearchResults
        {
            get
            {
                return _searchResults;
            }
            set
            {
                if (value == _searchResults) return;
                _searchResults = value;
                RaisePropertyChanged(() => this.SearchResults);
            }
        }

        public ObservableCollection<ActivityTreeNodeModel> FilterTreeNodes
        {
            get
            {
                return _filterTreeNodes;
            }
            set
            {
                if (value == _filterTreeNodes) return;
                _filterTreeNodes = value;
                RaisePropertyChanged(() => this.FilterTreeNodes);
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand;
            }
        }

        public ICommand ResetSearchFilterCommand
        {
            get { return _resetCommand; }
        }

        /// <summary>
        /// Exports to a folder. The dialog's file name, for example the prefix followed by
        /// _yyyyMMdd_HHmm, is used as the folder path rather than as a file.
        /// </summary>
        private void DoExportCommand()
        {
            var up = AppConfigManager.Instance.GetUserPreference();

            var filePath = string.Format("{0}_{1:yyyyMMdd_HHmm}", "NaturApplHent", DateTime.Now);
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Hent aktiviteter",
                InitialDirectory = up.LastFileDialogFolderPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                RestoreDirectory = true,
                FileName = filePath
            };

            var result = dialog.ShowDialog();
            // A cancelled dialog gives an empty path, which the check below turns into an early
            // return.
            var folderPath = result == true ? dialog.FileName : string.Empty;
            
            if (string.IsNullOrWhiteSpace(folderPath))
                return;

            // Creates the folder before any export work starts. This succeeds even if the folder
            // already exists.
            Directory.CreateDirectory(folderPath);

            _requestSecurityToken.RequestToken(() =>
            {
                // The export view model receives this instance as searchActivity. The view is
                // added to the content grid before Export runs, so it is bound to the same
                // instance that does the work.
                var exportViewModel =
                     IoC.Container.Current.Resolve<ActivityExportViewModel>(
                         new { searchActivity = this });

                AppWindowHelper.AddControlToCurrentActiveContentGrid(
                    new ActivityExportView()
                    {
                        DataContext = exportViewModel
                    });

                exportViewModel.Export(folderPath);

                // Stores the parent of the created folder, so the next dialog opens beside it.
                // This line runs only after Export returns, so if Export throws the preference is
                // left unchanged.
                up.LastFileDialogFolderPath = Path.GetDirectoryName(folderPath);
                AppConfigManager.Instance.StoreUserPreference(up);
            });
        }

        /// <summary>
        /// Follows the same steps as DoExportCommand (folder path from the dialog, folder created
        /// first, preference saved afterwards) but calls ExportActivitySpecies.
        /// </summary>
        private void DoExportActivitySpeciesCommand()
        {
            var up = AppConfigManager.Instance.GetUserPreference();

            var filePath = string.Format("{0}_{1:yyyyMMdd_HHmm}", "NaturApplHent", DateTime.Now);
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Hent arter",
                InitialDirectory = up.LastFileDialogFolderPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                RestoreDirectory = true,
                FileName = filePath
            };

            var result = dialog.ShowDialog();
            var folderPath = result == true ? dialog.FileName : string.Empty;

            if (string.IsNullOrWhiteSpace(folderPath))
                return;

            Directory.CreateDirectory(folderPath);

            _requestSecurityToken.RequestToken(() =>
            {
                var exportViewModel =
                     IoC.Container.Current.Resolve<ActivityExportViewModel>(
                         new { searchActivity = this });

                AppWindowHelper.AddControlToCurrentActiveContentGrid(
                    new ActivityExportView()
                    {
                        DataContext = exportViewModel
                    });

                exportViewModel.ExportActivitySpecies(folderPath);

                up.LastFileDialogFolderPath = Path.GetDirectoryName(folderPath);
                AppConfigManager.Instance.StoreUserPreference(up);
            });
        }

        /// <summary>
        /// Unlike the folder exports, this one treats the dialog result as a zip file path.
        /// AddExtension with DefaultExt "zip" supplies the extension, and no directory is created.
        /// </summary>
        private void DoExportGeometryShapeCommand()
        {
            var up = AppConfigManager.Instance.GetUserPreference();

            var filePath = string.Format("{0}_{1:yyyyMMdd_HHmm}", "NaturApplHent", DateTime.Now);
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Export Geometry to",
                InitialDirectory = up.LastFileDialogFolderPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                AddExtension = true,
                DefaultExt = "zip",
                FileName = filePath,
                Filter = "Zip file |*.zip",
            };

            var result = dialog.ShowDialog();
            // filePath is reused: first it holds the default name, then it holds the chosen path,
            // or an empty string if the dialog was cancelled.
            filePath = result == true ? dialog.FileName : string.Empty;

            if (string.IsNullOrWhiteSpace(filePath))
                return;
            
            _requestSecurityToken.RequestToken(() =>
                {
                    var exportViewModel =
                         IoC.Container.Current.Resolve<ActivityExportViewModel>(
                             new { searchActivity = this });

                    AppWindowHelper.AddControlToCurrentActiveContentGrid(
                        new ActivityExportView()
                        {
                            DataContext = exportViewModel
                        });

                    exportViewModel.ExportGeometryToShapefile(filePath);

                    // Stores the folder that contains the zip as the next starting folder.
                    up.LastFileDialogFolderPath = Path.GetDirectoryName(filePath);
                    AppConfigManager.Instance.StoreUserPreference(up);
                });
        }

        /// <summary>
        /// Follows the same flow as the shapefile export but calls ExportGeometryToMapInfo.
        /// </summary>
        private void DoExportGeometryMapInfoCommand()
        {
            var up = AppConfigManager.Instance.GetUserPreference();

            var filePath = string.Format("{0}_{1:yyyyMMdd_HHmm}", "NaturApplHent", DateTime.Now);
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Export Geometry to",
                InitialDirectory = up.LastFileDialogFolderPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                AddExtension = true,
                DefaultExt = "zip",
                FileName = filePath,
                Filter = "Zip file |*.zip",
            };

            var result = dialog.ShowDialog();
            filePath = result == true ? dialog.FileName : string.Empty;

            if (string.IsNullOrWhiteSpace(filePath))
                return;

            _requestSecurityToken.RequestToken(() =>
            {
                var exportViewModel =
                     IoC.Container.Current.Resolve<ActivityExportViewModel>(
                         new { searchActivity = this });

                AppWindowHelper.AddControlToCurrentActiveContentGrid(
                    new ActivityExportView()
                    {
                        DataContext = exportViewModel
                    });

                exportViewModel.ExportGeometryToMapInfo(filePath);

                up.LastFileDialogFolderPath = Path.GetDirectoryName(filePath);
                AppConfigManager.Instance.StoreUserPreference(up);
            });
        }

        /// <summary>
        /// Follows the same flow as the shapefile export but calls ExportGeometryToGML.
        /// </summary>
        private void DoExportGeometryGMLCommand()
        {
            var up = AppConfigManager.Instance.GetUserPreference();

            var filePath = string.Format("{0}_{1:yyyyMMdd_HHmm}", "NaturApplHent", DateTime.Now);
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Export Geometry to",
                InitialDirectory = up.LastFileDialogFolderPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                AddExtension = true,
                DefaultExt = "zip",
                FileName = filePath,
                Filter = "Zip file |*.zip",
            };

            var result = dialog.ShowDialog();
            filePath = result == true ? dialog.FileName : string.Empty;

            if (string.IsNullOrWhiteSpace(filePath))
                return;

            _requestSecurityToken.RequestToken(() =>
            {
                var exportViewModel =
                     IoC.Container.Current.Resolve<ActivityExportViewModel>(
                         new { searchActivity = this });

                AppWindowHelper.AddControlToCurrentActiveContentGrid(
                    new ActivityExportView() {DataContext = exportViewModel});

                exportViewModel.ExportGeometryToGML(filePath);

                up.LastFileDialogFolderPath = Path.GetDirectoryName(filePath);
                AppConfigManager.Instance.StoreUserPreference(up);
            });
        }

        /// <summary>
        /// Read-only for bindings. The selection changes only through FilterResultCommand and
        /// ResetTree.
        /// </summary>
        public ActivityTreeNodeModel SelectedNode
        {
            get { return _selectedNode; }
        }

        private void DoFilterResultCommand(ActivityTreeNodeModel selectedNode)
        { 
            // Clicking the node that is already selected, or passing null, does nothing, so no
            // duplicate search runs.
            if (_selectedNode == selectedNode || selectedNode == null)
                return;

            // Clears the old node's IsSelected flag so only one node shows as selected.
            if (_selectedNode != null)
                _selectedNode.IsSelected = false; 

            _selectedNode = selectedNode;
            _selectedNode.IsSelected = true;
            // Expanding may start an asynchronous child load. The search below runs regardless and
            // filters on the new node straight away.
            ExpandNode(_selectedNode);
            // Runs with the default page 0, so the pager is reset for the filtered result.
            SearchActivity();
        }

        /// <summary>
        /// Clears the tree filter first, so both the root tree load and the page-0 search run on
        /// the plain criteria.
        /// </summary>
        private void DoSearch()
        {
            ResetTree();
            _requestSecurityToken.RequestToken(() =>
                {
                    // Passing null loads the top level of the tree. ApplyTreeFilter then finds no
                    // selected node and adds no tree filters.
                    LoadActivityTreeNode(null);
                    SearchActivity();
                 });
        }

        private void ResetTree()
        {

            if (_selectedNode != null)
            {
                _selectedNode.IsSelected = false;
                _selectedNode = null;
            }
        }

        /// <summary>
        /// Page 0 means a new search, and isReset tells the pager to start over. Any other page
        /// number comes from the pager's PageChanged event.
        /// </summary>
        private void SearchActivity(int page = 0)
        {
            _requestSecurityToken.RequestToken(() =>
            {
                var tasks = new List<ITask>();
                var stopwatch = new Stopwatch();

                stopwatch.Start();

                var isReset = (page == 0);
                // Page and PageSize are set on the criteria view model before SearchCriterion is
                // read, so the request carries them.
                SearchActivityCriteria.Page = page;
                SearchActivityCriteria.PageSize = _pager.PageSize;
                var criteria = SearchActivityCriteria.SearchCriterion;
                // Adds the program, year and authority filters from the selected node and its
                // ancestors to this criterion object.
                ApplyTreeFilter(_selectedNode, criteria);

                ActivitySearchResultStructure searchResult = null;

                // The task hands its result back through the callback into the local variable. The
                // completion handler below reads that variable.
                var searchActivityListTask = new SearchActivityListTask(Logger.Current, criteria.ToSearchRequest(),
                                                                        result => { searchResult = result; });
                tasks.Add(searchActivityListTask);
                var s = new Worker(new ScenarioImpl("Søg efter aktivitet", tasks), Logger.Current)
                {
                    AutoCloseDialogOnSuccess = true
                };
                // If the task produced no result, the previous results and paging are left as they
                // were. TotalTime is still updated.
                s.WorkerCompleted += (odel) =>
                    {
                        if (searchResult != null)
                            SetSearchResults(searchResult, isReset);

                        stopwatch.Stop();
                        TotalTime = (int)stopwatch.Elapsed.TotalSeconds;
                    };
                s.Run();

            });
           
        }

        /// <summary>
        /// Replaces the whole collection so bindings see a new list. TotalCount is the server's
        /// total across all pages, while SearchResults.Count is only this page. For example, a
        /// total of 250 with a page of 100 calls SetInfo(250, 100, isReset).
        /// </summary>
        private void SetSearchResults(ActivitySearchResultStructure searchResult, bool isReset)
        {
            SearchResults =
                            new ObservableCollection<SearchResultStructure>(searchResult.SearchResultStructures);

            TotalCount = searchResult.Total;
            _pager.SetInfo(TotalCount, SearchResults.Count, isReset);
        }

        /// <summary>
        /// A null node falls back to the selected node, and if that is also null the criteria are
        /// left untouched. The id lists are created first because ApplyTreeNodeFilter adds to them
        /// without checking.
        /// </summary>
        public void ApplyTreeFilter(ActivityTreeNodeModel node, SearchCriterionStructure criteria)
        {
            if (node == null)
                node = _selectedNode;

            if (node == null)
                return;

            if (criteria.ProgramIds == null)
                criteria.ProgramIds = new List<int>();

            if (criteria.AuthorityIds == null)
                criteria.AuthorityIds = new List<int>();

            ApplyTreeNodeFilter(node, criteria);
        }

        /// <summary>
        /// Each node adds its own filter and then its parent adds its own, up to the top. For
        /// example, an Authority node with Id 7 whose parent is a Year node under Program 3 adds 7
        /// to AuthorityIds, sets StartYear to the year node's Id, and adds 3 to ProgramIds. A Root
        /// node adds the ids of all its children.
        /// </summary>
        public void ApplyTreeNodeFilter(ActivityTreeNodeModel node, SearchCriterionStructure criteria)
        {
            var type = node.Data.Type;
            switch (type)
            {
                case ActivityTreeNodeType.Root:
                    criteria.ProgramIds.AddRange(node.Children.Select(p => p.Id));
                    break;
                case ActivityTreeNodeType.Program:
                    criteria.ProgramIds.Add(node.Id);
                    break;
                case ActivityTreeNodeType.Year:
                    criteria.StartYear = node.Id;
                    break;
                case ActivityTreeNodeType.Authority:
                    criteria.AuthorityIds.Add(node.Id);
                    break;
            }
            // Relies on Parent links. UpdateTreeNodes sets Parent only on the nodes it loads
            // directly under an existing node.
            if (node.Parent != null)
            {
                ApplyTreeNodeFilter(node.Parent, criteria);
            }

        }

        /// <summary>
        /// Always marks the node expanded. Children are fetched only for Program or Authority-type
        /// nodes that have no children yet. Root and Year nodes never trigger a load here.
        /// </summary>
        public void ExpandNode(ActivityTreeNodeModel node)
        {
            node.IsExpanded = true;
            var treeNodeStructure = node.Data;
            if (node.HasChild
                || treeNodeStructure.Type == ActivityTreeNodeType.Root
                || treeNodeStructure.Type == ActivityTreeNodeType.Year
                )
                return;

            LoadActivityTreeNode(node);


        }

        private void LoadActivityTreeNode(ActivityTreeNodeModel node)
        {
            // Works on a Clone() of the criterion. FacetType and the tree ids are therefore set on
            // the clone and not on the object that the search uses.
            var facetCriteria = SearchActivityCriteria.SearchCriterion.Clone();
            ApplyTreeFilter(node, facetCriteria);
            // Maps the request to a FacetType: 1 for the top level (null node), 2 for Program or
            // Root, 3 for Authority. For a Year node the FacetType is left as Clone() returned it.
            if (node == null)
            {
                facetCriteria.FacetType = 1;

            }
            else
            {
                var treeNodeStructure = node.Data;
                if (treeNodeStructure.Type == ActivityTreeNodeType.Program ||
                    treeNodeStructure.Type == ActivityTreeNodeType.Root)
                {
                    facetCriteria.FacetType = 2;
                }
                else if (treeNodeStructure.Type == ActivityTreeNodeType.Authority)
                {
                    facetCriteria.FacetType = 3;
                }

            }

            _requestSecurityToken.RequestToken(() =>
            {
                // The busy flag is raised only for top-level loads. Child loads under a node do
                // not set it, but the completion handler below still clears it.
                IsTreeFiltering = node == null;

                IList<ActivityTreeNodeStructure> treeNodes = null;
                var activityTreeNodeTask = new SearchActivityTreeNodesTask(Logger.Current, facetCriteria.ToSearchRequest(),
                    result => { treeNodes = result; });
                // The task's Execute runs on a worker thread. BackgroundWorker raises
                // RunWorkerCompleted on the thread that started it when that thread has a WPF
                // synchronization context, which lets UpdateTreeNodes modify the bound collections
                // there.
                var worker = new BackgroundWorker();

                worker.DoWork += (sender, e) => activityTreeNodeTask.Execute();
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    // If the task produced nothing, the tree is left unchanged. Setting
                    // IsTreeShown to true while the tree is hidden and FilterTreeNodes is still
                    // null makes its setter start another top-level load.
                    if (treeNodes != null)
                        UpdateTreeNodes(node, treeNodes);

                    IsTreeFiltering = false;
                    IsTreeShown = true;
                    worker.Dispose();
                };
                worker.RunWorkerAsync();
            });
        }

        /// <summary>
        /// A null node replaces the top-level collection. Otherwise the node's current children,
        /// including any placeholder, are cleared and replaced by the loaded ones.
        /// </summary>
        private void UpdateTreeNodes(ActivityTreeNodeModel node, IList<ActivityTreeNodeStructure> treeNodes)
        {
            var newTreeNodes = new ObservableCollection<ActivityTreeNodeModel>();
            
            foreach (var n in treeNodes)
            {
                var treeNode = TryCreateTreeNode(n);
                newTreeNodes.Add(treeNode);
                if (node != null)
                    treeNode.Parent = node;
            }

            if (node == null)
            {
                FilterTreeNodes = newTreeNodes;
                return;
            }

            node.Children.Clear();
            foreach (var newTreeNode in newTreeNodes)
            {
                node.Children.Add(newTreeNode);
            }
        }

        /// <summary>
        /// Builds a model recursively from the service structure, copying Id, Name and
        /// TotalActivities and keeping the structure in Data for type checks.
        /// </summary>
        private ActivityTreeNodeModel TryCreateTreeNode(ActivityTreeNodeStructure node)
        {
            var treeNode = new ActivityTreeNodeModel
            {
                Id = node.Id,
                Text = node.Name,
                Count = node.TotalActivities,
                Data = node,
            };

            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (var child in node.Children)
                {
                    var childTreeNode = TryCreateTreeNode(child);
                    treeNode.Children.Add(childTreeNode);
                }
            }
            else
            {
                // A childless node of any type except Year gets one placeholder child with Id
                // -999. It stays until UpdateTreeNodes clears the children after a load under that
                // node.
                if (treeNode.Data.Type != ActivityTreeNodeType.Year)
                    treeNode.Children.Add(new ActivityTreeNodeModel
                        {
                            Id = -999,
                            Text = "Henter...",
                        });
            }

            return treeNode;
        }

        /// <summary>
        /// Expects the view's selected-items list. A null argument throws in foreach, and an
        /// element that is not a SearchResultStructure throws an InvalidCastException at the cast.
        /// </summary>
        private void DoSelectActivityChanges(object items)
        {
            var selectedActivities = (IList)items;

            // Rebuilds the list from scratch each time, so it always mirrors the view's current
            // selection.
            _selectedResults = new List<SearchResultStructure>();
            foreach (SearchResultStructure selectedActivity in selectedActivities)
            {
                _selectedResults.Add(selectedActivity);
            }

            RaisePropertyChanged(() => IsGetActivityEnabled);
        }

        /// <summary>
        /// A new command object is returned on every get, unlike the commands built in the
        /// constructor or cached lazily below.
        /// </summary>
        public ICommand SearchSpeciesCommand
        {
            get { return new RelayCommand(DoSearchSpecies); }
        }

        public ICommand ShowGeometrySearchCommand
        {
            get { return new DelegateCommand(ShowGeometrySearch); }
        }

        /// <summary>
        /// Each call creates a new map view model and view, both sharing the current criteria
        /// instance. The view gets WithInLocation when it is constructed.
        /// </summary>
        private void ShowGeometrySearch()
        {
            _mapVm =
              new MapSearchViewModel(_authorityRepository, _regionRepository, _geometryService,
                  SearchActivityCriteria) { Title = "Kort", IsShowMap = true };
            _mapView = new MapSearch(SearchActivityCriteria.WithInLocation){ DataContext = _mapVm };
            AppWindowHelper.AddControlToCurrentActiveContentGrid(_mapView);
        }

        /// <summary>
        /// Opens the species picker. Inserted items replace the whole selected list, and removed
        /// ids are deleted from it.
        /// </summary>
        private void DoSearchSpecies(object obj)
        {
            var searchSpeciesViewModel = new SpeciesSearchViewModel(false, 0,
                                                                    insertedItems =>
                                                                        {
                                                                            if (insertedItems == null)
                                                                                return;

                                                                            // Assigns a new collection rather than adding to the
                                                                            // existing one. Only SpeciesStructure values from
                                                                            // the inserted items are kept.
                                                                            SearchActivityCriteria.SelectedSpeciesList = new ObservableCollection<SpeciesStructure>(insertedItems.Select(p => p.SpeciesStructure));
                                                                        }, removedIds =>
                                                                        {
                                                                            if (removedIds == null || removedIds.Count == 0)
                                                                                return;

                                                                            // ToList copies the matches first, because removing
                                                                            // items from an ObservableCollection while
                                                                            // enumerating it would throw.
                                                                            SearchActivityCriteria.SelectedSpeciesList.Where(x => removedIds.Contains(x.Id)).ToList().ForEach(x => SearchActivityCriteria.SelectedSpeciesList.Remove(x));   
                                                                        }
                , IoC.Container.Current.Resolve<ISpeciesRepository>());

            // Pre-fills the picker with species that are already chosen. This assumes
            // SelectedSpeciesList is not null.
            if (SearchActivityCriteria.SelectedSpeciesList.Count > 0)
            {
                var currentSpecies = SearchActivityCriteria.SelectedSpeciesList.Select(species => new CurrentSpeciesViewModel
                {
                    Identifier = species.Id,
                    DisplayName = StringFormatter.ToDisplayName(species),
                    SpeciesStructure = species
                }).ToList();
                searchSpeciesViewModel.Initialize(currentSpecies);
            }

            var view = IoC.Container.Current.Resolve<IView<SpeciesSearchViewModel>>();
            view.SetContext(searchSpeciesViewModel);
            // Shown as a dialog. The callbacks above update the criteria while the picker is in
            // use.
            view.ShowDialog();
        }

        public ICommand RemoveSelectedSpeciesCommand
        {
            get { return new DelegateCommand<SpeciesStructure>(DoRemoveSelectedSpecies); }
        }

        private void DoRemoveSelectedSpecies(SpeciesStructure species)
        {
            // Null is ignored. Removing a species that is not in the list leaves the list
            // unchanged.
            if (species == null)
                return;
            SearchActivityCriteria.SelectedSpeciesList.Remove(species);
        }

        public ICommand GetActivityCommand
        {
            get { return new RelayCommand(DoGetActivity); }
        }

        /// <summary>
        /// Downloads the selected activities that are not already stored locally. For example, with
        /// 3 selected and 1 already stored, 2 activities are fetched, giving 4 tasks.
        /// </summary>
        private void DoGetActivity(object obj)
        {
            if (_selectedResults == null || _selectedResults.Count == 0)
                return;

            // ActivityExists is checked for each selected result before any token request.
            var nonExistedResults = _selectedResults.Where(x => !_activityService.ActivityExists(x.ActivityId)).ToList();

            // When every selected activity already exists locally, only a message is shown, and
            // ActivityAdded stays as it was.
            if (nonExistedResults.Count == 0)
            {
                MessageBox.Show("Den valgte aktivitet eksisterer allerede lokalt.");
                return;
            }

            _requestSecurityToken.RequestToken(() =>
                {
                    // Each activity contributes a fetch task followed by an image task. The fetch
                    // callback gives its result to the image task, saves it locally and records
                    // the new local id. SelectMany is deferred, so the tasks are created when the
                    // scenario enumerates the sequence.
                    var taskGroups = nonExistedResults.SelectMany((x) =>
                        {
                            var generateImagesTask = new GenerateActivityImagesTask(x.ActivityId, Logger.Current);
                            var getADResponseTask = new GetActivityByIdentifierTask(x.ActivityId, (result) =>
                                        {
                                            generateImagesTask.Activity = result;
                                            var activityId = _activityService.SaveLocallyNewActivity(result);
                                            DownloadedActivityIds.Add(activityId);
                                        }, Logger.Current)
                                        {
                                            // StopOnFailed is true only when exactly one activity
                                            // is being downloaded.
                                            StopOnFailed = nonExistedResults.Count == 1
                                        };

                            return new List<ITask> { getADResponseTask, generateImagesTask};
                        });

                    // The scenario also receives the token requester. The worker closes its dialog
                    // 500 ms after a successful run.
                    var scenario = new ManyServiceCallsScenarioImpl("Hent aktivitet online", _requestSecurityToken, taskGroups);
                    new Worker(scenario, Logger.Current)
                    {
                        AutoCloseDialogOnSuccess = true,
                        CloseDialogAfterMilliseconds = 500
                    }.Run();
                });
            // Set as soon as RequestToken returns. It does not reflect whether any download
            // succeeded.
            ActivityAdded = true;
        }

        public ICommand SelectedActivitiesChangedCommand
        {
            get { return _selectActivityChangesCommand; }
        }

        /// <summary>
        /// The selection commands below are created on first access and then reused.
        /// </summary>
        private ICommand _selectBiologicalStatusIndexesCommand;

        public ICommand SelectBiologicalStatusIndexesCommand
        {
            get
            {
                return _selectBiologicalStatusIndexesCommand ??
                       (_selectBiologicalStatusIndexesCommand = new DelegateCommand(DoSelectBiologicalStatusIndexes));
            }
        }

        private ICommand _selectALTypeCommand;

        public ICommand SelectALTypeCommand
        {
            get
            {
                return _selectALTypeCommand ??
                       (_selectALTypeCommand = new DelegateCommand(DoSelectALType));
            }
        }
     
        /// <summary>
        /// Opens the AL type picker, starting from the current ALTypeIds, or an empty list when
        /// none are set.
        /// </summary>
        private void DoSelectALType()
        {
            var selectAlTypesViewModel = IoC.Container.Current.Resolve<SelectALTypeViewModel>(
                new
                {
                    selectedTypes = SearchActivityCriteria.ALTypeIds ?? new List<int>(),
                    completed = new Action<List<ALTypeItem>>(selectedTypes =>
                    {
                        // ALTypeIds takes the id of every item returned to the callback, while
                        // SelectedALTypeNames joins only the names of items whose IsChecked is
                        // true.
                        SearchActivityCriteria.ALTypeIds = selectedTypes.Select(al => al.Id).ToList();
                        SearchActivityCriteria.SelectedALTypeNames =
                            string.Join(", ", selectedTypes.Where(item => item.IsChecked).Select(item => item.Name));
                        SearchActivityCriteria.RefreshUI();
                    })
                });

            AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectALTypeView
            {
                DataContext = selectAlTypesViewModel
            });
        }

        /// <summary>
        /// This and the two methods below differ only in which criteria list they pass to
        /// SelectBiologicalType.
        /// </summary>
        private void DoSelectBiologicalStatusIndexes()
        {
            SelectBiologicalType(SearchActivityCriteria.BiologicalStatusIndexes);
        }

        private ICommand _selectSpeciesIndexesCommand;
        public ICommand SelectSpeciesIndexesCommand
        {
            get
            {
                return _selectSpeciesIndexesCommand ??
                 (_selectSpeciesIndexesCommand = new DelegateCommand(DoSelectSpeciesIndexes));

            }
        }
        private void DoSelectSpeciesIndexes()
        {
            SelectBiologicalType(SearchActivityCriteria.SpeciesIndexes);
        }

        private ICommand _selectStructuralIndexesCommand;
        public ICommand SelectStructuralIndexesCommand
        {
            get
            {
                return _selectStructuralIndexesCommand ??
                 (_selectStructuralIndexesCommand = new DelegateCommand(DoSelectStructuralIndexes));

            }
        }
        private void DoSelectStructuralIndexes()
        {
            SelectBiologicalType(SearchActivityCriteria.StructuralIndexes);
        }

        /// <summary>
        /// The list object itself is handed to the picker. The completion callback writes nothing
        /// back and only calls RefreshUI.
        /// </summary>
        private void SelectBiologicalType(List<string> selectedValues)
        {
            var selectBiologicalTypeViewModel = IoC.Container.Current.Resolve<SelectNumericClassesViewModel>(
                 new
                 {
                     selectedValues = selectedValues,
                     completed = (Action)(() =>
                     {
                         SearchActivityCriteria.RefreshUI();
                     })
                 });

            AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectNumericClassesView
            {
                DataContext = selectBiologicalTypeViewModel
            });
        }

        private bool _isTreeShown;
        private bool _isTreeFiltering;

        /// <summary>
        /// Switching the tree on for the first time, or after DoReset, triggers a top-level load.
        /// </summary>
        public bool IsTreeShown
        {
            get { return _isTreeShown; }
            set
            {
                // needLoad is true only when the value actually changes. Setting true when it is
                // already true never reloads, although the change notification is raised either
                // way.
                var needLoad = !(_isTreeShown == value);
                _isTreeShown = value;
                if (needLoad && _isTreeShown && FilterTreeNodes == null)
                    LoadActivityTreeNode(null);
                RaisePropertyChanged(() => IsTreeShown);
            }
        }

        /// <summary>
        /// True while a top-level tree load is running. LoadActivityTreeNode clears it when any
        /// tree load completes.
        /// </summary>
        public bool IsTreeFiltering
        {
            get { return _isTreeFiltering; }
            set
            {
                if (value == _isTreeFiltering)
                    return;
                _isTreeFiltering = value;
                RaisePropertyChanged(() => IsTreeFiltering);
            }
        }
    }
}
