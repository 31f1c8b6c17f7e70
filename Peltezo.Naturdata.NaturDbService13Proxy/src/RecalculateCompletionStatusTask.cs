using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Sends one recalculation command for all given activities, then copies the recalculated
    /// completion indicator and authority id back onto those same objects.
    /// </summary>
    public class RecalculateCompletionStatusTask : TaskBase
    {
        private readonly IEnumerable<ActivityStructure> _activities;
        private readonly ICommandSender _commandSender;
        private readonly IActivityReadModelFacade _activityReadModelFacade;
        private readonly int _authorityId;

        public RecalculateCompletionStatusTask(
            IEnumerable<ActivityStructure> activities,
            ICommandSender commandSender,
            IActivityReadModelFacade activityReadModelFacade,
            int authorityId,
            ILog log)
            : base(log, obj => { })
        {
            if (activities == null)
            {
                throw new ArgumentNullException("activities");
            }

            if (commandSender == null)
            {
                throw new ArgumentNullException("commandSender");
            }

            if (activityReadModelFacade == null)
            {
                throw new ArgumentNullException("activityReadModelFacade");
            }

            _activities = activities;
            _commandSender = commandSender;
            _activityReadModelFacade = activityReadModelFacade;
            _authorityId = authorityId;
        }

        public override string Title
        {
            get { return "Genberegner færdiggørelsesstatus og opdaterer kommune"; }
        }

        protected override void ExecuteTask()
        {
            // The id list is built once and reused for the command and the read model lookup, so
            // both see the same set even if the source enumerable is lazy.
            var ids = _activities.Select(act => act.Id).ToList();
            _commandSender.Send(new RecalculateCompletionStatusCommand(Guid.NewGuid(), ids, _authorityId));

            /* Update read model otherwise calculation result is not visible at this point!!
             * This's a bit ugly but the read model should probably NOT be updated while the the GUI is waiting for this task.
             */
            var updatedActivities = _activityReadModelFacade.GetByIds(ids).ToList();

            foreach (var activity in _activities)
            {
                // First throws if the read model returns no row for an id, so every sent id must
                // come back from GetByIds.
                var updatedActivity = updatedActivities.First(utd => utd.Id == activity.Id);
                activity.CompletionIndicator = updatedActivity.CompletionIndicator;
                activity.AuthorityId = updatedActivity.AuthorityId;
            }
            // Status is set only after every activity has been updated; an exception above leaves
            // it unchanged.
            ExecutionResult.Status = ProcessStatus.Done;
        }
    }
}
