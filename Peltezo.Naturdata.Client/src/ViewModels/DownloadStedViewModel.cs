/*
 * Drives a popup that downloads location (Sted) metadata. The Download command first publishes
 * DownloadStedCompletedEvent with false. It then requests a security token. When the token
 * arrives, it resolves the location-list task from the container, gives it the client's stored
 * metadata and the FreshDownload flag, and runs it in a Worker. CleanUp publishes the event with
 * true and removes the popup identified by InstanceId. CleanUp runs when the worker completes,
 * when it is passed to RequestToken as the second callback, or when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class DownloadStedViewModel : NotificationObject
    {
        
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IMetadata _metadata;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommand _downloadCommand;
        private readonly ICommand _cancelCommand;
        /// <summary>
        /// Set once per instance, so AppWindowHelper can find and remove exactly this view model's
        /// popup.
        /// </summary>
        private readonly Guid _instanceId = Guid.NewGuid();
        private bool _downloadCompleted;
        private bool _downloadNewestSted;
        private bool _freshDownload;

        public ICommand DownloadSted
        {
            get { return _downloadCommand; }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        public DownloadStedViewModel(IRequestSecurityToken requestSecurityToken, IMetadata metadata, IEventAggregator eventAggregator)
        {
            _requestSecurityToken = requestSecurityToken;
            _metadata = metadata;
            _downloadCommand = new DelegateCommand(DoDownload);
            _cancelCommand = new DelegateCommand(DoCancel);
            // Uses the property rather than the field, so a change notification is raised during
            // construction.
            DownloadNewestSted = true;
            _eventAggregator = eventAggregator;
        }

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        public bool DownloadCompleted
        {
            get
            {
                return _downloadCompleted;
            }
            set
            {
                _downloadCompleted = value;
                RaisePropertyChanged(() => DownloadCompleted);
            }
        }

        public bool DownloadNewestSted
        {
            get
            {
                return _downloadNewestSted;
            }
            set
            {
                _downloadNewestSted = value;
                RaisePropertyChanged(() => DownloadNewestSted);
            }
        }

        /// <summary>
        /// Copied into the task when a download starts, so changing it later does not affect a
        /// download that is already running.
        /// </summary>
        public bool FreshDownload
        {
            get
            {
                return _freshDownload;
            }
            set
            {
                _freshDownload = value;
                RaisePropertyChanged(() => FreshDownload);
            }
        }


        private void DoDownload()
        {
            // Publishing false marks the download as in progress. CleanUp later publishes true to
            // mark it finished.
            _eventAggregator.GetEvent<DownloadStedCompletedEvent>().Publish(false);
            _requestSecurityToken.RequestToken(() =>
            {
                // The resolved task is cast with as, so the registration must map to
                // GetLocationListTask for the following property assignments to work.
                var task1 = (IoC.Container.Current.Resolve<IProxyTask<LocationDto, StedStructure>>() as GetLocationListTask);
                task1.ClientMetadata = _metadata.GetStedMetadata();
                task1.FreshDownload = _freshDownload;
                var list = new List<IMetatadataTask>(){task1};
                // The worker runs a single-task scenario. Its completion handler triggers CleanUp.
                var worker = new Worker(new ScenarioImpl("Hent manglende metadata", list), Logger.Current) {InvokeOnCompleteCloseButtonClicked = true};
                // The failure handler is empty, so of the two worker events only WorkerCompleted
                // leads to CleanUp.
                worker.WorkerFailed += status => { };
                worker.WorkerCompleted += w => CleanUp();
                worker.Run();
            }, CleanUp);
        }

        /// <summary>
        /// This is the shared exit path for completion and cancellation. It signals completion
        /// first and then closes the popup.
        /// </summary>
        private void CleanUp()
        {
            _eventAggregator.GetEvent<DownloadStedCompletedEvent>().Publish(true);
            AppWindowHelper.RemovePopupControl(InstanceId);
        }

        /// <summary>
        /// Cancelling only runs the same cleanup. It does not touch any worker that may be running.
        /// </summary>
        private void DoCancel()
        {
            CleanUp();
        }
    }


}
