/*
 * Commits the locally stored copies of the selected child activities, but only when none of them
 * has a status marked as not editable. Handle narrows the selection to items that have a local id.
 * CommitActivities loads those activities from the read facade and checks their status codes
 * against the status repository. It then either shows a warning and stops, or passes the whole
 * list to the commitment service. When the commitment service calls back, a reselect event is
 * published for the parent activity with no child chosen.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Events;
using Peltezo.Naturdata.Domain.Models;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Peltezo.Naturdata.Client.Events;
using log4net;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class CommitChildActivityHandler : ActionActivityHandler {
        private readonly IStatusRepository _statusRepository;
        private readonly IActivityCommitmentService _activityCommitmentService;
        /// <summary>
        /// Only its Id is used, as the parent to reselect once the commit reports back.
        /// </summary>
        private readonly ActivityStructure _parentActivity;
        private readonly List<ChildActivityItemModel> _childActivities;

        public CommitChildActivityHandler(ILog log,
            IEventAggregator eventAggregator,
            IRequestSecurityToken requestSecurityToken,
            IActivityService activityService,
            IActivityReadModelFacade readFacade,
            IChildActivityReadModelFacade childActivityReadFacade,
            IProgramRepository programRepository,
            IActivityDefinitionRepository adRepository,
            IStatusRepository statusRepository,
            IActivityCommitmentService activityCommitmentService,
            ActivityStructure parentActivity,
            List<ChildActivityItemModel> childActivities)
            : base(log,
            eventAggregator,
            requestSecurityToken,
            activityService,
            readFacade,
            childActivityReadFacade,
            programRepository,
            adRepository) {

            if(statusRepository == null) {
                throw new ArgumentNullException("statusRepository");
            }

            if(activityCommitmentService == null) {
                throw new ArgumentNullException("activityCommitmentService");
            }

            _activityCommitmentService = activityCommitmentService;
            _statusRepository = statusRepository;
            _parentActivity = parentActivity;
            _childActivities = childActivities;
        }


        public override void Handle() {

            // Items without a local id have no local copy to commit, so they are skipped.
            var localChildActivityIdsToCommit = (from t in _childActivities
                                                 where t.LocalChildActivityId.HasValue
                                                 select t.LocalChildActivityId.Value).ToList();

            CommitActivities(localChildActivityIdsToCommit);
        }


        private void CommitActivities(List<Guid> list) {

            var activities = _readFacade.GetByIds(list).ToList();

            // Collects the distinct status codes of the loaded activities; codes 3, 3, 5 give [3,
            // 5].
            var statusId = activities.Select(x => x.StatusCode).Distinct().ToList<int>();

            // Keeps only statuses whose code is in that list and whose IsEditable is false. If
            // status 5 is not editable and status 3 is, only status 5 ends up here.
            var notEditableStatuses = (from x in _statusRepository.GetAll()
                                       where x.IsEditable == false && statusId.Contains(x.Id)
                                       select x
                                  ).ToList();

            // A single non-editable status blocks the whole batch. The warning lists the names of
            // those statuses joined by "; ", and nothing is committed.
            if(notEditableStatuses.Count > 0) {
                MessageBox.Show(
                    string.Format("Én eller flere af de aktiviteter du forsøger at indlevere har en status, som ikke tillader at brugere redigerer dem. Det drejer sig om:{0}{1}{0}Da du ikke har ændret nogen informationer for aktiviteten lokalt, så giver det heller ikke meget mening at indlevere dem, da serveren allerede har de nyeste informationer. Hvis du indleverer ifm at indlevere ændrede status, så er det faktisk ikke nødvendigt. Ifm brugen af Sæt Status knappen, så opdateres aktiviteternes status med det samme på serveren som en del af processen og du behøves ikke efterfølgende indlevere",
                                  Environment.NewLine,
                                  string.Join("; ", notEditableStatuses.Select(x=>x.Name))),
                    "Indlever",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            // Dispatcher.CurrentDispatcher is the dispatcher of the thread running Handle, so the
            // thread that Handle is called from decides which dispatcher the commitment service
            // receives.
            _activityCommitmentService.Commit(activities,
                Dispatcher.CurrentDispatcher,
                  true,
                  commited => {
                    // Guid.Empty as ChildActivityId asks for the parent to be reselected without
                    // any particular child.
                    _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(
                        new ReselectParentActivityEventData {

                            ParentActivityId = _parentActivity.Id,
                            ChildActivityId = Guid.Empty
                        }
                      );
            });
        }
    }
}
