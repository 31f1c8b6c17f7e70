/*
 * Lets the user pick a child activity type under a parent activity and opens the activity editor
 * for a new child. Programs lists the active children of the parent's program. On add, the popup
 * closes and the root program is found by walking ParentId upward. The chosen type's activity
 * definition is loaded, and an ActivityViewModel is resolved with a new activity linked to the
 * parent and a copy of its location. A true dialog result publishes ReselectParentActivityEvent
 * for the parent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Castle.Windsor;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
	public class SelectActivityTypeViewModel : NotificationObject
	{
		#region Private variables
		private readonly IEventAggregator _eventAggregator;
		private readonly ICommand _cancelCommand;
		private readonly ICommand _addCommand;
		private readonly ActivityStructure _parentActivity;
		private readonly IProgramRepository _programRepository;
		private readonly IActivityDefinitionRepository _adRepository;
		private ProgramStructure _selectedActivityType;
		private readonly Guid _instanceId = Guid.NewGuid();
		/// <summary>
		/// Taken from the static IoC holder when the view model is built, not from the
		/// constructor's arguments.
		/// </summary>
		private readonly IWindsorContainer _container = IoC.Container.Current;
		#endregion

		#region Public methods

		public Guid InstanceId
		{
			get { return _instanceId; }
		}
		#endregion

		#region Constructor
		public SelectActivityTypeViewModel(IActivityReadModelFacade readFacade, IEventAggregator eventAggregator, IProgramRepository programRepository,
										   IActivityDefinitionRepository adRepository, IActivityService activityService, IRequestSecurityToken requestSecurityToken,
										   ActivityStructure parentActivity )
		{
			if (readFacade == null)
			{
				throw new ArgumentNullException("readFacade");
			}
			if (programRepository == null)
			{
				throw new ArgumentNullException("programRepository");
			}
			if (adRepository == null)
			{
				throw new ArgumentNullException("adRepository");
			}
			if (activityService == null)
			{
				throw new ArgumentNullException("activityService");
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
			_programRepository = programRepository;
			_adRepository = adRepository;

			_cancelCommand = new DelegateCommand(() =>
													 {
														 AppWindowHelper.RemovePopupControl(_instanceId);
													 });

			_addCommand = new DelegateCommand(DoAddCommand);
			_parentActivity = parentActivity;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Queried from the repository on every read; the list is not cached.
		/// </summary>
		public IList<ProgramStructure> Programs { get { return _programRepository.GetActiveChildren(_parentActivity.ProgramId); } }

		public ProgramStructure SelectedActivityType
		{
			get { return _selectedActivityType; }
			set
			{
				if (value == _selectedActivityType) return;
				_selectedActivityType = value;

				RaisePropertyChanged(() => SelectedActivityType);
			}
		}
		#endregion

		#region Methods
		private void DoAddCommand()
		{
			if (SelectedActivityType == null)
			{
				return;
			}
			// The popup is removed before the editor dialog opens, so cancelling the dialog does
			// not bring it back.
			AppWindowHelper.RemovePopupControl(_instanceId);

			var rootProgram = FindRootProgram(_programRepository.GetBy(_parentActivity.ProgramId));
			var activityDefinition = _adRepository.GetBy(_selectedActivityType.Identifier);
			if (activityDefinition == null)
			{
				throw new ArgumentException("Cannot find activity definition for selected version");
			}
			// The child gets a clone of the parent's location with its ID reset to Guid.Empty, so
			// the child's location carries none of the parent's id.
			var location = _parentActivity.Location.Clone();
			location.ID = Guid.Empty;
			// Windsor matches the anonymous object's property names to ActivityViewModel
			// constructor parameters; forceDisableStation is always true from here.
			var vm = _container.Resolve<ActivityViewModel>(new
			{
				activityDefinition,
				activity = new ActivityStructure
				{
					ParentActivity = new ParentActivityStructure
					{
						ActivityId = _parentActivity.Identifier,
						LocalActivityId = _parentActivity.Id,
						Location = location,
						ProgramId = _parentActivity.ProgramId,
						ProgramName = _parentActivity.ProgramName
					}
				},
				program = rootProgram, activityType = SelectedActivityType, forceDisableStation = true
			});
			var activityWindow = _container.Resolve<IView<ActivityViewModel>>();
			activityWindow.SetContext(vm);
			bool? result = activityWindow.ShowDialog();
			// Only an explicit true result publishes; ChildActivityId is sent as Guid.Empty.
			if (result != null && result == true)
			{
				_eventAggregator.GetEvent<ReselectParentActivityEvent>().Publish(new ReselectParentActivityEventData{ ParentActivityId = _parentActivity.Id, ChildActivityId = Guid.Empty });
			}
			// The editor's view model is disposed whatever the dialog returned.
			vm.Dispose();
		}
		/// <summary>
		/// A ParentId of 0 marks a root. The walk repeats lookups while the parent's ParentId is
		/// positive, e.g. program 12 with parent 5 whose ParentId is 0 returns program 5. A missing
		/// parent yields null.
		/// </summary>
		private ProgramStructure FindRootProgram(ProgramStructure program)
		{
			ProgramStructure parent = null;
			if (program.ParentId == 0)
			{
				return program;
			}
			parent = _programRepository.GetBy(program.ParentId);
			if (parent != null && parent.ParentId > 0)
			{
				return FindRootProgram(parent);
			}
			return parent;
		}
		#endregion

		#region Commands
		public ICommand CancelCommand
		{
			get { return _cancelCommand; }
		}
		/// <summary>
		/// Exposes the add command that DoAddCommand backs.
		/// </summary>
		public ICommand UpdateCommand
		{
			get { return _addCommand; }
		}

		#endregion
	}
}
