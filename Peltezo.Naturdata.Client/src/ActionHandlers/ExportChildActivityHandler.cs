/*
 * Exports a parent's child activities to a .nat file the user picks. Handle first looks for
 * children that exist only on the server. If there are any, it downloads them and stops, and the
 * DownloadActivityCompleted override then re-reads the child rows and exports. If there are none,
 * it exports the local ids straight away. Both paths end in ExportActivities, which asks for a
 * path and runs one ExportActivityTask through a Worker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using log4net;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class ExportChildActivityHandler : ActionActivityHandler
    {
        private readonly ActivityStructure _parentActivity;
        private readonly List<ChildActivityItemModel> _childActivities;

        public ExportChildActivityHandler(ILog log, IEventAggregator eventAggregator, IRequestSecurityToken requestSecurityToken, IActivityService activityService, IActivityReadModelFacade readFacade, IChildActivityReadModelFacade childActivityReadFacade, IProgramRepository programRepository, IActivityDefinitionRepository adRepository, ActivityStructure parentActivity, List<ChildActivityItemModel> childActivities)
            : base(log, eventAggregator, requestSecurityToken, activityService, readFacade, childActivityReadFacade, programRepository, adRepository)
        {
            _parentActivity = parentActivity;
            _childActivities = childActivities;
        }

        public override void Handle()
        {
            // Example: child A has a local id, B has ActivityId 7 and no local id, and C has
            // ActivityId 0 and no local id. Only B is downloaded, and C is neither downloaded nor
            // exported.
            var notDownloadedActivities = GetNotDownloadedActivities();
            if (notDownloadedActivities.Count > 0)
            {
                DownloadActivities(notDownloadedActivities.Select(t => t.ActivityId).ToList());
                return;
            }

            var localActivityIds = _childActivities.Where(t => t.LocalChildActivityId != null).Select(t => t.LocalChildActivityId.Value).ToList();
            ExportActivities(localActivityIds);
        }

        /// <summary>
        /// A positive ActivityId marks a server copy. A child with neither a local id nor a
        /// positive ActivityId is left out of both lists.
        /// </summary>
        private List<ChildActivityItemModel> GetNotDownloadedActivities()
        {
            return _childActivities.Where(t => t.LocalChildActivityId == null && t.ActivityId > 0).ToList();
        }

        private void ExportActivities(IList<Guid> localActivityIds)
        {
            // The default name takes a timestamp in the invariant culture with the pattern
            // yyyy-MM-dd-HH-mm, so it has no locale-specific separators.
            var dialog = new SaveFileDialog
            {
                Filter = "NaturAppl files (*.nat)|*.nat|All files (*.*)|*.*",
                FileName = "Naturdata – " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture)
            };

            bool? result = dialog.ShowDialog();

            // ShowDialog gives null or false when the user cancels or closes the dialog, and
            // nothing is exported then.
            if (result == null || !(bool)result)
                return;

            var path = dialog.FileName;

            var task = new ExportActivityTask(localActivityIds, path, _activityService, _readFacade);
            var scenario = new ScenarioImpl(string.Empty, new[] { task });
            // The scenario holds only this one task and has an empty title. The wait dialog closes
            // by itself on success.
            var worker = new Worker(scenario, _log) { AutoCloseDialogOnSuccess = true, InvokeOnCompleteCloseButtonClicked = false };
            worker.Run();
        }

        protected override void DownloadActivityCompleted(WaitDialogModel waitDialogModel)
        {
            base.DownloadActivityCompleted(waitDialogModel);

            _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData
            {
                ParentActivityId = _parentActivity.Id,
                ChildActivityId = Guid.Empty
            });

            // The models in _childActivities still have the null local ids from before the
            // download, so the ids are read again by each child's Id.
            List<Guid> localActivityIds = _childActivityReadFacade
                .GetByIds(_childActivities.Select(t => t.Id).ToList())
                .Where(t => t.LocalChildActivityId != null)
                .Select(t => t.LocalChildActivityId.Value)
                .ToList();

            ExportActivities(localActivityIds);
        }
    }
}
