/*
 * Hosts the main activity grid and links it to MainWindowViewModel. SetContext gives the view
 * model callbacks for showing child activities and reselecting rows. The grid's sorting handler
 * applies an ActivityComparer and saves the column and direction as a user preference. When the
 * view model raises SelectedView, that saved preference is read back and the sort arrow is set on
 * the matching column. Window placement is loaded each time the window becomes visible and saved
 * when it closes, and closing it shuts down the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Peltezo.Naturdata.Client.Comparers;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain.Models;

namespace Peltezo.Naturdata.Client.Views
{
	public partial class MainWindow : IView<MainWindowViewModel>
	{
		public MainWindow()
		{
			InitializeComponent();

			var title = ConfigurationManager.AppSettings["ApplicationTitle"];
			if (!string.IsNullOrWhiteSpace(title))
			{
				Title = title;
			}

			if (AppWindowHelper.IsTestMode())
			{
				var brush = new ImageBrush
				{
					ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/testversion.png", UriKind.RelativeOrAbsolute))
				};
				topStackPanel.Background = brush;
			}
			// Only a MainWindowViewModel context gets the SelectedView handler; any other context
			// is ignored.
			this.DataContextChanged += (sender, e) =>
			{
				var viewModel = DataContext as MainWindowViewModel;
				if (viewModel == null)
				{
					return;
				}
				viewModel.PropertyChanged += (s, evt) =>
				{
					if (evt.PropertyName != "SelectedView")
					{
						return;
					}
					var up = AppConfigManager.Instance.GetUserPreference();
					if (String.IsNullOrWhiteSpace(up.ActivityListSortColumn))
					{
						return;
					}
					// Runs at ApplicationIdle, after pending layout and binding work. Only the
					// column's arrow is restored here; CustomSort is not reapplied.
					Dispatcher.Invoke(new Action(()=>
						{
						    var col = grid.Columns.FirstOrDefault(x => x.SortMemberPath == up.ActivityListSortColumn);
						    if (col == null)
						    {
						        return;
						    }
						    col.SortDirection = up.ActivityListSortDirection;
						}),DispatcherPriority.ApplicationIdle);
				};
			};
			this.IsVisibleChanged += MainWindow_IsVisibleChanged;
		}

		#region Private Methods

		private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// NewValue is true when the window becomes visible, so saved placement is restored on
			// every show, once a setting exists.
			if ((bool)e.NewValue && Client.Properties.Settings.Default.MainWindow != null)
			{
				Client.Properties.Settings.Default.MainWindow.Load(this);
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);

			// On the first close there is no saved setting yet, so one is created for Save to
			// fill.
			if (Client.Properties.Settings.Default.MainWindow == null)
			{
				Client.Properties.Settings.Default.MainWindow = new UserWindowSetting();
			}
			Client.Properties.Settings.Default.MainWindow.Save(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Close all windows.
			Application.Current.Shutdown();
		}

		private void OnSortingDataGrid(object sender, DataGridSortingEventArgs e)
		{
			// Marking the event handled stops the grid's built-in sort, so only the custom
			// comparer orders the rows.
			e.Handled = true;
			var column = e.Column;
			// Ascending becomes Descending; Descending or unsorted (null) becomes Ascending, so
			// the first click sorts ascending.
			var sortDir = column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
			column.SortDirection = sortDir;
			var lcv =
				(ListCollectionView)CollectionViewSource.GetDefaultView(grid.ItemsSource);

			// A null ItemsSource gives a null default view, and the grid is left unsorted.
			if (lcv == null)
			{
				return;
			}

			// IComparer object based on SortMemberPath
			var genericComparer =
				new ActivityComparer(column.SortMemberPath, sortDir);

			// Apply sorting to the ListCollectionView
			lcv.CustomSort = genericComparer;

			// The sort is already applied; the preference is stored only when a
			// MainWindowViewModel is bound.
			if (!(this.DataContext is MainWindowViewModel))
			{
				return;
			}

			var up = Client.Helpers.AppConfigManager.Instance.GetUserPreference();
			up.ActivityListSortColumn = column.SortMemberPath;
			up.ActivityListSortDirection = sortDir;
			Peltezo.Naturdata.Client.Helpers.AppConfigManager.Instance.StoreUserPreference(up);
		}

		#endregion

		#region IView

		/// <summary>
		/// Disposes the previous view model before replacing it, then gives the new one the
		/// callbacks it uses to drive this view.
		/// </summary>
		public void SetContext(MainWindowViewModel viewModel)
		{
			(DataContext as MainWindowViewModel)?.Dispose();

			DataContext = viewModel;
			viewModel.ShowChildActivities = ShowChildActivities;
			viewModel.UpdateSelectedActivities = UpdateSelectedActivities;
		}

		private void ShowChildActivities(bool flag)
		{
			ChildActivities.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdateSelectedActivities(List<ActivityItemModel> selectedActivities)
		{
			// A null or empty list leaves the current selection as it is; otherwise the selection
			// is replaced and focus moves to the grid.
			if (selectedActivities == null || selectedActivities.Count == 0)
			{
				return;
			}
			grid.SelectedItems.Clear();
			selectedActivities.ForEach(p => grid.SelectedItems.Add(p));
			grid.Focus();
		}

		private void OnCopyingDataGrid(object sender, DataGridRowClipboardEventArgs e)
		{
			// Keeps only the current cell. For example, if a row is copied as three cells and the
			// current cell is in display column 1, the row content shrinks to that single cell.
			var currentColumn = grid.CurrentCell.Column;
			if (currentColumn == null)
			{
				return;
			}
			var cc = e.ClipboardRowContent[currentColumn.DisplayIndex];
			e.ClipboardRowContent.Clear();
			e.ClipboardRowContent.Add(cc);
		}

		#endregion IView	
	}
}
