/*
 * Popup view for deleting activities. Its InstanceId is read from the ActivityDeletionViewModel
 * bound as DataContext, so that view model must be set first.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
	public partial class ActivityDeletionView : UserControl, IPopupDialog
	{
		#region Constructors

		public ActivityDeletionView()
		{
			InitializeComponent();
		}

		public Guid InstanceId
		{
			get { return ((ActivityDeletionViewModel)this.DataContext).InstanceId; }
		}

		#endregion Constructors
	}
}
