/*
 * Opens one child activity in an ActivityViewModel dialog. If the child has a server id that is
 * not present locally, Handle downloads it and stops. The DownloadActivityCompleted override then
 * opens it and asks the parent view to reselect this child. Otherwise the child opens at once.
 * OpenActivity resolves the view model and the view from the container, shows the dialog and
 * disposes the view model once ShowDialog returns.
 */
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Exceptions;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Models;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using log4net;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.ActionHandlers
{
    public class OpenChildActivityHandler : ActionActivityHandler
    {
        private readonly ActivityStructure _parentActivity;
        private readonly ChildActivityItemModel _childActivity;

        public OpenChildActivityHandler(ILog log, IEventAggregator eventAggregator, IRequestSecurityToken requestSecurityToken, IActivityService activityService, IActivityReadModelFacade readFacade, IChildActivityReadModelFacade childActivityReadFacade, IProgramRepository programRepository, IActivityDefinitionRepository adRepository, ActivityStructure parentActivity, ChildActivityItemModel childActivity)
            : base(log, eventAggregator, requestSecurityToken, activityService, readFacade, childActivityReadFacade, programRepository, adRepository)
        {
            _parentActivity = parentActivity;
            _childActivity = childActivity;
        }

        public override void Handle()
        {
            // A child with ActivityId 0 or less counts as local only and is never downloaded.
            if (_childActivity.ActivityId > 0 && !_activityService.ActivityExists(_childActivity.ActivityId))
            {
                DownloadActivities(new[] { _childActivity.ActivityId });
                return;
            }

            OpenActivity();
        }

        private void OpenActivity()
        {
            // Without a positive ActivityId the local id is used. If that is also null, .Value
            // throws InvalidOperationException.
            var child = _childActivity.ActivityId > 0
                            ? _readFacade.GetById(_childActivity.ActivityId)
                            : _readFacade.GetById(_childActivity.LocalChildActivityId.Value);

            // The definition and the program are both looked up by the child's ProgramId. The
            // program's ParentId then gives the parent program, which is passed as program, while
            // the child's own program goes in as activityType.
            var ad = _adRepository.GetBy(_childActivity.ProgramId);

            var program = _programRepository.GetBy(_childActivity.ProgramId);
            if (program == null)
                throw new MissingMetadataException("Cannot find activity type for the activity. Id: " + _childActivity.ProgramId);

            var parentProgram = _programRepository.GetBy(program.ParentId);
            if (parentProgram == null)
                throw new MissingMetadataException("Cannot find program for the activity. Id: " + program.ParentId);

            // forceDisableStation is true for every child opened here.
            var childViewModel = _container.Resolve<ActivityViewModel>(new { activityDefinition = ad, activity = child, program = parentProgram, activityType = program, forceDisableStation = true });

            var navigator = _container.Resolve<IView<ActivityViewModel>>();
            navigator.SetContext(childViewModel);
            navigator.ShowDialog();
            childViewModel.Dispose();
        }

        protected override void DownloadActivityCompleted(WaitDialogModel waitDialogModel)
        {
            base.DownloadActivityCompleted(waitDialogModel);
            // OpenActivity returns only after ShowDialog returns and the view model is disposed,
            // so the reselect event is published after that.
            OpenActivity();

            _eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData
            {
                ParentActivityId = _parentActivity.Id,
                ChildActivityId = _childActivity.Id
            });
        }
    }
}
