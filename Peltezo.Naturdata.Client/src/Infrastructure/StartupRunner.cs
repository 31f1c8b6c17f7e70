/*
 * Runs the client's startup checks and metadata downloads and reports the result as an
 * ApplicationReadyEvent. CheckDataIsMissingAndStartDownloadingDataIfNot first applies change
 * scripts, then fetches messages when an endpoint is configured, and then updates out-of-date
 * metadata. DownloadMetadataAndOverrideExistingOnes runs a forced two-step metadata refresh
 * instead. When there is work to do, both paths request a security token and then let a Worker run
 * the download tasks behind a wait popup. Outcomes go through DispatchApplicationReadyEvent: true
 * when nothing needs downloading or the worker completes, false when it fails or throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.Infrastructure;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.SqlDataAccess;
using Microsoft.Practices.Prism.Events;
using log4net;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class StartupRunner : IStartupRunner
    {

        private readonly IMetadata _metadata;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly ILog _log;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// All four dependencies are required, and a null one throws ArgumentNullException before
        /// any field is set.
        /// </summary>
        public StartupRunner(IMetadata metadata, IRequestSecurityToken requestSecurityToken, ILog log, IEventAggregator eventAggregator)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            if (requestSecurityToken == null)
            {
                throw new ArgumentNullException("requestSecurityToken");
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }

            _eventAggregator = eventAggregator;
            _metadata = metadata;
            _requestSecurityToken = requestSecurityToken;
            _log = log;
        }

        public void CheckDataIsMissingAndStartDownloadingDataIfNot()
        {
            _log.Debug("Startup: Checking .... ");

            // Change scripts are detected and run before messages or metadata are read from local
            // storage.
            var scriptManager = new ChangeScriptManager(_log);
            scriptManager.DetectAndRun();
     
            //Fetch messages
            var endpointUrl = ConfigurationManager.AppSettings["MessageEndpoint"];
            Logger.Current.Debug("DataLocation: " + AppConfigManager.Instance.GetDataLocationAndCreateIfNotExistsForLoggedInUser());
            // Message fetching is skipped when the MessageEndpoint setting is missing or blank.
            // The repository gets its own context factory built from the connection string, not
            // one from the container.
            if (!string.IsNullOrWhiteSpace(endpointUrl))
            {
                var messageRepos = new MessageRepository(new SqlObjectContextFactory(AppConfigManager.Instance.BuildConnectionString()));
                var fetchMessagesTask = new FetchMessagesFromExternalEndpointTask(endpointUrl, messageRepos, _eventAggregator);
                fetchMessagesTask.Execute();
            }

            // The metadata check runs synchronously after the message fetch, and the ready event
            // is published from there.
            DownloadMetadataInternally();
        }

        public void DispatchApplicationReadyEvent(bool ready)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, and Invoke runs the
            // publish synchronously on it before this method returns. The error message is always
            // empty.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(r =>
            {
                _eventAggregator.GetEvent<ApplicationReadyEvent>().Publish(new ApplicationReadyEventData { Ready = r, ErrorMessage = "" });
            }), ready);
        }

        private void DownloadMetadataInternally()
        {
            // When offline, the local metadata is used as it stands and the application is
            // reported ready.
            if (!InternetHelper.HasInternetConnection())
            {
                DispatchApplicationReadyEvent(true);
                return;
            }

            ClientMetadata metadataIndex = null;
            List<ClientMetadata> outOfDateMetadatas = null;

            // A failure while reading local metadata is logged and leaves outOfDateMetadatas null,
            // which the next check treats as nothing to update.
            try
            {
                var localClientMetadatas = _metadata.GetMetadatasFromStorage().ToList();
                metadataIndex =
                    localClientMetadatas.FirstOrDefault(p => p.ObjectName == "MetadataIndex");
                outOfDateMetadatas = _metadata.FindOutOfDateOrMissedMetadatas(localClientMetadatas, false).ToList();
            }
            catch (Exception exception)
            {
                _log.Error(exception);
            }

            if (outOfDateMetadatas == null || outOfDateMetadatas.Count == 0)
            {
                DispatchApplicationReadyEvent(true);
                return;
            }
            //Only need to update metadataindex
            if (outOfDateMetadatas.Count == 1 && outOfDateMetadatas[0].ObjectName == "MetadataIndex")
            {
                // When the index entry is the only stale item, it is updated at once from the
                // locally stored index entry, with no token request and no worker.
                _metadata.UpdateIndex(metadataIndex);
                DispatchApplicationReadyEvent(true);
                return;
            }

            // The first callback builds and runs the download. The second shows the user selection
            // view with ChangeUserAfterLoaded set and publishes no ready event.
            _requestSecurityToken.RequestToken(() =>
            {
                var taskList =
                  MetadataTasksBuilder.BuildTaskList(IoC.Container.Current, outOfDateMetadatas).ToList();

                // An empty task list reports ready without starting a worker.
                if (taskList.Count <= 0)
                {
                    DispatchApplicationReadyEvent(true);
                    return;

                }

                // InvokeOnCompleteCloseButtonClicked makes WorkerCompleted fire through the wait
                // dialog's completion callback, rather than as soon as the tasks succeed.
                var worker = new Worker(new ScenarioImpl("Hent manglende metadata", taskList), _log)
                {
                    InvokeOnCompleteCloseButtonClicked = true
                };
                worker.WorkerException += status => { DispatchApplicationReadyEvent(false); };
                worker.WorkerFailed += status =>
                {
                    DispatchApplicationReadyEvent(false);
                };

                worker.WorkerCompleted += waitModel =>
                {
                    // The index is updated only after the other downloads complete, using the
                    // index entry captured before they started.
                    _metadata.UpdateIndex(metadataIndex);
                    DispatchApplicationReadyEvent(true);
                };

                worker.Run();

            }, () =>
            {
                var viewModel = IoC.Container.Current.Resolve<SelectUserViewModel>();
                viewModel.ChangeUserAfterLoaded = true;
                AppWindowHelper.AddControlToCurrentActiveContentGrid(new SelectUserView { DataContext = viewModel });
            });

        }


        public void DownloadMetadataAndOverrideExistingOnes()
        {
            var hasInternetConnection = InternetHelper.HasInternetConnection();
            var clientMetadataRepository = IoC.Container.Current.Resolve<IClientMetadataRepository>();
            var localClientMetadatas = clientMetadataRepository.GetAll();

            // An empty local metadata store is handled like being offline: nothing runs and ready
            // true is published.
            if (!hasInternetConnection || localClientMetadatas.Count == 0)
            {
                DispatchApplicationReadyEvent(true);
                return;
            }

            _requestSecurityToken.RequestToken(() =>
            {
                // The check task runs first and supplies MetadataIndex, which the completion
                // handler passes to UpdateIndex; the complete task runs second.
                var checkTask = new CheckForceUpdateClientMetadataTask(_log, null, IoC.Container.Current, _metadata);
                var completeTask = new CompleteForceUpdateClientMetadataTask(_log, null);
                var taskList = new List<ITask>
                                   {
                                       checkTask,
                                       completeTask
                                   };

                // This scenario is given the application's dispatcher, unlike the ScenarioImpl
                // used in the startup path.
                var worker = new Worker(new MultiStepsTaskScenario("Hent manglende metadata", taskList, Application.Current.Dispatcher), _log)
                {
                    InvokeOnCompleteCloseButtonClicked = true
                };
                worker.WorkerException += status => { DispatchApplicationReadyEvent(false); };
                worker.WorkerFailed += status =>
                {
                    DispatchApplicationReadyEvent(false);
                };

                worker.WorkerCompleted += waitModel =>
                {
                    _metadata.UpdateIndex(checkTask.MetadataIndex);
                    DispatchApplicationReadyEvent(true);
                };

                worker.Run();

            });

        }
    }
}
