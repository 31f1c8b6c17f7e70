/*
 * Runs an export popup that fetches activity, activity-species or geometry data from the service
 * for the current search, and shows progress as two task rows. Each public export method does its
 * work inside a security token request. The private method then resets the shared state
 * (_exportFilePath, ProcessModels, IsStopping), builds the criterion from the search view model
 * and runs the task on a BackgroundWorker. When the worker completes, the first row takes the
 * task's result. On success, the elapsed seconds go to the search view model and the file path is
 * stored, which enables the open-file command. CloseCommand removes the popup by its instance id.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Exports;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    public class ActivityExportViewModel : NotificationObject
    {
        /// <summary>
        /// Identifies this popup to AppWindowHelper so DoClose removes exactly this instance.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();

        private readonly ILog _log;
        private readonly IRequestSecurityToken _requestSecurityToken;

        /// <summary>
        /// Supplies the search criterion and selected tree node for every export, and receives the
        /// total run time after a successful one.
        /// </summary>
        private readonly SearchActivityViewModel _searchActivity;

        private string _title;

        /// <summary>
        /// Holds the two progress rows shown for the running export; every export clears it before
        /// adding its own rows.
        /// </summary>
        private readonly ObservableCollection<RunningTaskModel> _processModels;

        /// <summary>
        /// Starts true, so no export counts as running; it is false while a worker runs and, with
        /// _exportFilePath, decides CanExportFileOpen.
        /// </summary>
        private bool _isStopping = true;

        /// <summary>
        /// Stays empty until an export succeeds; the completion handler sets it to the target path,
        /// and the next export clears it again.
        /// </summary>
        private string _exportFilePath;

        private readonly ICommand _openFileCommand;
        private readonly ICommand _closeCommand;

        public ActivityExportViewModel(ILog log, IRequestSecurityToken requestSecurityToken, SearchActivityViewModel searchActivity)
        {
            _log = log;
            _requestSecurityToken = requestSecurityToken;
            _searchActivity = searchActivity;

            _title = "Eksporterer aktiviteter til fil";
            _processModels = new ObservableCollection<RunningTaskModel>();
            _openFileCommand = new DelegateCommand(DoOpenFile);
            _closeCommand = new DelegateCommand(DoClose);
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public string Title
        {
            get
            {
                return _title;
            }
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

        public bool IsStopping
        {
            get
            {
                return _isStopping;
            }
            set
            {
                if (value == _isStopping)
                {
                    return;
                }

                _isStopping = value;
                RaisePropertyChanged(() => IsStopping);
            }
        }

        public ObservableCollection<RunningTaskModel> ProcessModels
        {
            get { return _processModels; }
        }

        /// <summary>
        /// True only after a successful export and while none is running. It has no setter, so
        /// every change to its inputs is followed by an explicit RaisePropertyChanged for it.
        /// </summary>
        public bool CanExportFileOpen
        {
            get 
            {
                return !string.IsNullOrEmpty(_exportFilePath)
                       && IsStopping;    
            }
        }

        /// <summary>
        /// The export starts only when RequestToken invokes the callback.
        /// </summary>
        public void Export(string filePath)
        {
            _requestSecurityToken.RequestToken(() => ExportFromService(filePath));
        }

        public void ExportActivitySpecies(string filePath)
        {
            _requestSecurityToken.RequestToken(() => ExportActivitySpeciesFromService(filePath));
        }

        private void ExportFromService(string filePath)
        {
            // Reset first, so the open-file button is disabled and the old rows disappear before
            // the new export shows progress.
            _exportFilePath = string.Empty;
            _processModels.Clear();
            IsStopping = false;
            RaisePropertyChanged(() => CanExportFileOpen);

            // The first row starts as Processing; progress messages from the task overwrite its
            // Name.
            var exportRunningTask = new RunningTaskModel()
            {
                Name = "Hent eksport fil",
                Result = new ExecutionResult()
                {
                    Status = ProcessStatus.Processing
                }
            };
            _processModels.Add(exportRunningTask);

            // The second row starts with a default result and is set by the task's success
            // callback.
            var saveRunningTask = new RunningTaskModel()
            {
                Name = "Gemmer fil",
                Result = new ExecutionResult()
            };
            _processModels.Add(saveRunningTask);            

            var searchCriterion = GetSearchCriterion();
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // The task receives the target path itself; the callback here only updates the row
            // statuses.
            var exportTask = new ExportActivityTask(_log, _requestSecurityToken, filePath, searchCriterion,
                                                    message => exportRunningTask.Name = message,
                                                    result =>
                                                    {
                                                        exportRunningTask.Result.Status = ProcessStatus.Success;

                                                        saveRunningTask.Result.Status = ProcessStatus.Processing;

                                                        saveRunningTask.Result.Status = ProcessStatus.Success;
                                                    });
            
            // Execute task.
            ExecutionResult executionResult = null;
            // Execute runs on a worker thread; the completion handler runs afterwards and is where
            // view model state is updated.
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => executionResult = exportTask.Execute();
            worker.RunWorkerCompleted += (sender, e) =>
                {
                    // Replaces the row's result with the one Execute returned, so a failure status
                    // from the task shows in the row.
                    exportRunningTask.Result = executionResult;
                    IsStopping = true;
                    stopwatch.Stop();

                    if (exportRunningTask.Result.Status == ProcessStatus.Success)
                    {
                        // Stored as whole seconds, truncated: an export taking 12.8 s stores 12.
                        _searchActivity.TotalTime = (int) stopwatch.Elapsed.TotalSeconds;
                        _log.InfoFormat("Export activities to csv succeeded. Took: {0}", stopwatch.Elapsed);

                        _exportFilePath = filePath;
                        RaisePropertyChanged(() => CanExportFileOpen);
                    }
                    
                    GC.Collect();
                };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Reads the search view model's current criterion, sets Page and PageSize to 0, applies
        /// the selected tree node as a filter and returns that criterion.
        /// </summary>
        private SearchCriterionStructure GetSearchCriterion()
        {
            var searchCriterion = _searchActivity.SearchActivityCriteria.SearchCriterion;
            searchCriterion.Page = 0;
            searchCriterion.PageSize = 0;

            _searchActivity.ApplyTreeFilter(_searchActivity.SelectedNode, searchCriterion);
            return searchCriterion;
        }

        #region Export Geometry
        /// <summary>
        /// The three geometry entry points differ only in the ExportGeomFormat they pass on.
        /// </summary>
        public void ExportGeometryToShapefile(string filePath)
        {
            _requestSecurityToken.RequestToken(() => ExportGeometryFromService(filePath, ExportGeomFormat.ShapeFile));
        }

        public void ExportGeometryToMapInfo(string filePath)
        {
            _requestSecurityToken.RequestToken(() => ExportGeometryFromService(filePath, ExportGeomFormat.MapInfo));
        }

        public void ExportGeometryToGML(string filePath)
        {
            _requestSecurityToken.RequestToken(() => ExportGeometryFromService(filePath, ExportGeomFormat.GML));
        }
        
        /// <summary>
        /// Follows the same flow as ExportFromService, except the task hands back the file contents
        /// as bytes and the callback here writes them to filePath.
        /// </summary>
        private void ExportGeometryFromService(string filePath, ExportGeomFormat format)
        {
            _exportFilePath = string.Empty;
            _processModels.Clear();
            IsStopping = false;
            RaisePropertyChanged(() => CanExportFileOpen);

            var exportRunningTask = new RunningTaskModel()
            {
                Name = "Hent eksport fil",
                Result = new ExecutionResult()
                {
                    Status = ProcessStatus.Processing
                }
            };
            _processModels.Add(exportRunningTask);

            var saveRunningTask = new RunningTaskModel()
            {
                Name = "Gemmer fil",
                Result = new ExecutionResult()
            };
            _processModels.Add(saveRunningTask);

            var searchCriterion = GetSearchCriterion();
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var exportTask = new ExportGeometryTask(searchCriterion, format, 
                result =>
                    {
                        exportRunningTask.Result.Status = ProcessStatus.Success;

                        saveRunningTask.Result.Status = ProcessStatus.Processing;
                        // File.WriteAllBytes creates the file or overwrites an existing one at
                        // filePath.
                        File.WriteAllBytes(filePath, result);

                        saveRunningTask.Result.Status = ProcessStatus.Success;
                        
                    }, _log);

            // Execute task.
            ExecutionResult executionResult = null;
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => executionResult = exportTask.Execute();
            worker.RunWorkerCompleted += (sender, e) =>
                {
                    exportRunningTask.Result = executionResult;
                    IsStopping = true;
                    stopwatch.Stop();

                    if (exportRunningTask.Result.Status == ProcessStatus.Success)
                    {
                        _searchActivity.TotalTime = (int)stopwatch.Elapsed.TotalSeconds;
                        _log.InfoFormat("Export geometry to shape file succeeded. Took: {0}", stopwatch.Elapsed);

                        _exportFilePath = filePath;
                        RaisePropertyChanged(() => CanExportFileOpen);
                    }                    
                };
            worker.RunWorkerAsync();
        }
        #endregion

        #region Export ActivitySpecies
        /// <summary>
        /// Follows the same flow as ExportFromService but runs ExportActivitySpeciesTask, which
        /// also receives filePath and the callback that renames the first row.
        /// </summary>
        private void ExportActivitySpeciesFromService(string filePath)
        {
            _exportFilePath = string.Empty;
            _processModels.Clear();
            IsStopping = false;
            RaisePropertyChanged(() => CanExportFileOpen);

            var exportRunningTask = new RunningTaskModel()
            {
                Name = "Hent eksport fil",
                Result = new ExecutionResult()
                {
                    Status = ProcessStatus.Processing
                }
            };
            _processModels.Add(exportRunningTask);

            var saveRunningTask = new RunningTaskModel()
            {
                Name = "Gemmer fil",
                Result = new ExecutionResult()
            };
            _processModels.Add(saveRunningTask);

            var searchCriterion = GetSearchCriterion();
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var exportTask = new ExportActivitySpeciesTask(_log, _requestSecurityToken, filePath, searchCriterion,
                                                           message => exportRunningTask.Name = message,
                                                           result =>
                                                               {
                                                                   exportRunningTask.Result.Status = ProcessStatus.Success;

                                                                   saveRunningTask.Result.Status = ProcessStatus.Processing;

                                                                   saveRunningTask.Result.Status = ProcessStatus.Success;
                                                               }
                );

            // Execute task.
            ExecutionResult executionResult = null;
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => executionResult = exportTask.Execute();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                exportRunningTask.Result = executionResult;
                IsStopping = true;
                stopwatch.Stop();

                if (exportRunningTask.Result.Status == ProcessStatus.Success)
                {
                    _searchActivity.TotalTime = (int)stopwatch.Elapsed.TotalSeconds;
                    _log.InfoFormat("Export activity species to csv succeeded. Took: {0}", stopwatch.Elapsed);

                    _exportFilePath = filePath;
                    RaisePropertyChanged(() => CanExportFileOpen);
                }
                
            };
            worker.RunWorkerAsync();
        }
        #endregion

        #region Commands
        public ICommand OpenFileCommand
        {
            get
            {
                return _openFileCommand;
            }
        }

        /// <summary>
        /// Does nothing until an export has succeeded; otherwise Process.Start hands the path to
        /// the shell, which opens it with the program associated with its extension.
        /// </summary>
        private void DoOpenFile()
        {
            if (string.IsNullOrEmpty(_exportFilePath))
            {
                return;
            }

            Process.Start(_exportFilePath);
        }

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
        }

        /// <summary>
        /// Removes the popup that carries this instance's id.
        /// </summary>
        private void DoClose()
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }
        #endregion
    }
}
