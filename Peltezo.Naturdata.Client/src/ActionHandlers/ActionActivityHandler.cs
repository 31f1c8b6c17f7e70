/*
 * Base for handlers that act on a selection of child activities. Each subclass implements Handle,
 * and the constructor rejects a null for any of its eight shared services, so subclasses can use
 * them without checks. DownloadActivities fetches activities by server identifier once a security
 * token is obtained, and saves each result locally. It runs the fetches through a Worker whose
 * outcome comes back through three virtual hooks. The exception and failure hooks do nothing here,
 * and the completion hook closes the wait dialog; subclasses override them to add their own
 * follow-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Views.UserControls;
using log4net;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public abstract class ActionActivityHandler {

        public abstract void Handle();

        /// <summary>
        /// Taken from the ambient container when the instance is created rather than injected;
        /// subclasses use it to resolve view models on demand.
        /// </summary>
        protected readonly IWindsorContainer _container = IoC.Container.Current;

        protected readonly IActivityService _activityService;
        protected readonly IRequestSecurityToken _requestSecurityToken;
        protected readonly IActivityReadModelFacade _readFacade;
        protected readonly IChildActivityReadModelFacade _childActivityReadFacade;
        protected readonly IProgramRepository _programRepository;
        protected readonly IActivityDefinitionRepository _adRepository;
        protected readonly ILog _log;
        protected readonly IEventAggregator _eventAggregator;

        protected ActionActivityHandler(ILog log,
            IEventAggregator eventAggregator,
            IRequestSecurityToken requestSecurityToken,
            IActivityService activityService,
            IActivityReadModelFacade readFacade,
            IChildActivityReadModelFacade childActivityReadFacade,
            IProgramRepository programRepository,
            IActivityDefinitionRepository adRepository) {


            // Every dependency is checked before any field is assigned, and each exception names
            // the parameter that was null.
            if(log == null) {
                throw new ArgumentNullException("log");
            }

            if(eventAggregator == null) {
                throw new ArgumentNullException("eventAggregator");
            }

            if(activityService == null) {
                throw new ArgumentNullException("activityService");
            }

            if(requestSecurityToken == null) {
                throw new ArgumentNullException("requestSecurityToken");
            }

            if(readFacade == null) {
                throw new ArgumentNullException("readFacade");
            }

            if(childActivityReadFacade == null) {
                throw new ArgumentNullException("childActivityReadFacade");
            }

            if(programRepository == null) {
                throw new ArgumentNullException("programRepository");
            }

            if (adRepository == null) {
                throw new ArgumentNullException("adRepository");
            }

            _log = log;
            _eventAggregator = eventAggregator;
            _activityService = activityService;
            _requestSecurityToken = requestSecurityToken;
            _readFacade = readFacade;
            _childActivityReadFacade = childActivityReadFacade;
            _programRepository = programRepository;
            _adRepository = adRepository;
        }


        /// <summary>
        /// Default hooks wired to the Worker in DownloadActivities. They are virtual so a subclass
        /// can react, as the delete handler does for completion.
        /// </summary>
        protected virtual void DownloadActivityException(Exception exception) { }

        protected virtual void DownloadActivityFailed(ProcessStatus status) { }

        /// <summary>
        /// Closes the wait popup identified by the model's InstanceId. Overrides should call this
        /// base so the dialog is not left open.
        /// </summary>
        protected virtual void DownloadActivityCompleted(WaitDialogModel waitDialogModel) {
            AppWindowHelper.RemovePopupControl(waitDialogModel.InstanceId);
        }


        protected void DownloadActivities(IList<int> activityIds) {
            // All the work runs inside the token callback, so nothing is fetched until
            // RequestToken invokes it.
            _requestSecurityToken.RequestToken(delegate {

                // Builds one task per id: for ids [7, 9], two tasks are queued, and each result is
                // stored with SaveLocallyNewActivity as it arrives.
                var downloadActivities = (from activityId in activityIds
                                          select (ITask)new GetActivityByIdentifierTask(activityId,result => {
                                              _activityService.SaveLocallyNewActivity(result);
                                          },Logger.Current){
                                              StopOnFailed = false
                                          }).ToList();

                var scenario = new ManyServiceCallsScenarioImpl("Hent aktivitet online", _requestSecurityToken, downloadActivities);
                // After a successful run, the wait dialog closes by itself 500 ms later.
                var worker = new Worker(scenario, Logger.Current) {
                    AutoCloseDialogOnSuccess = true,
                    CloseDialogAfterMilliseconds = 500
                };

                // The hooks are attached before Run so that no outcome raised during the run goes
                // unobserved.
                worker.WorkerException += DownloadActivityException;
                worker.WorkerFailed += DownloadActivityFailed;
                worker.WorkerCompleted += DownloadActivityCompleted;

                worker.Run();
            });

        }
    }
}
