/*
 * Task that runs a search over local activities with the given criterion and hands the finished
 * result list to the onFound callback. It logs through Logger.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Tasks
{
    public class SearchLocalActivitiesTask : TaskBase
    {
        private readonly SearchActivityOnViewCriterion _criterion;
        private readonly IActivityService _activityService;
        private readonly Action<List<ActivityItemModel>> _onFound;

        public SearchLocalActivitiesTask(SearchActivityOnViewCriterion criterion, IActivityService activityService, Action<List<ActivityItemModel>> onFound)
            : base(Logger.Current, null)
        {
            if (activityService == null) throw new ArgumentNullException("activityService");
            if (onFound == null) throw new ArgumentNullException("onFound");
            _criterion = criterion;
            _activityService = activityService;
            _onFound = onFound;
        }

        public override string Title { get { return "Henter aktiviteter"; } }

        protected override void ExecuteTask()
        {
            // ToList runs the whole search inside this task, so the callback receives a complete
            // list, which may be empty. The callback runs on whichever thread executes the task.
            _onFound(_activityService.Search(_criterion).ToList());
        }
    }
}
