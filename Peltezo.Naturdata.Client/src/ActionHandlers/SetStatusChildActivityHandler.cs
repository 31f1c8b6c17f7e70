/*
 * Shows the set-status panel for a parent's child activities. Handle loads the children that have
 * a local copy and passes them to an ActivitySetStatusViewModel resolved from the container. It
 * then adds an ActivitySetStatusView bound to that view model to the current active content grid.
 * Handle returns as soon as the view is added and does not wait for any result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Tasks;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using log4net;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class SetStatusChildActivityHandler : ActionActivityHandler
    {
        private readonly IStatusRepository _statusRepository;
        private readonly IActivityCommitmentService _activityCommitmentService;
        private readonly ActivityStructure _parentActivity;
        private readonly List<ChildActivityItemModel> _childActivities;

        public SetStatusChildActivityHandler(ILog log, IEventAggregator eventAggregator, IRequestSecurityToken requestSecurityToken, IActivityService activityService, IActivityReadModelFacade readFacade, IChildActivityReadModelFacade childActivityReadFacade, IProgramRepository programRepository, IActivityDefinitionRepository adRepository, IStatusRepository statusRepository, IActivityCommitmentService activityCommitmentService, ActivityStructure parentActivity, List<ChildActivityItemModel> childActivities)
            : base(log, eventAggregator, requestSecurityToken, activityService, readFacade, childActivityReadFacade, programRepository, adRepository)
        {
            // Only the two services are checked for null. A null childActivities list fails only
            // later, when Handle runs.
            if (statusRepository == null) throw new ArgumentNullException("statusRepository");
            if (activityCommitmentService == null) throw new ArgumentNullException("activityCommitmentService");

            _activityCommitmentService = activityCommitmentService;
            _statusRepository = statusRepository;
            _parentActivity = parentActivity;
            _childActivities = childActivities;
        }

        public override void Handle()
        {
            // Children without a local id are skipped and, unlike in the export and open handlers,
            // are not downloaded first.
            List<Guid> localChildActivityIds = _childActivities.Where(x => x.LocalChildActivityId != null).Select(x => x.LocalChildActivityId.Value).ToList();
            List<ActivityStructure> children = _readFacade.GetByIds(localChildActivityIds).ToList();

            var set_status = _container.Resolve<ActivitySetStatusViewModel>(new { acts = children });
            // ParentActivity is set after the container builds the view model, so it is not yet
            // set while the view model is being constructed.
            set_status.ParentActivity = _parentActivity;

            var userControl = new ActivitySetStatusView()
            {
                DataContext = set_status
            };
            // The view goes into the grid with its DataContext already set.
            AppWindowHelper.AddControlToCurrentActiveContentGrid(userControl);
        }
    }
}
