/*
 * Runs the main tablet window, whose data grid lists activities and keeps the user's last sort.
 * Clicking a column header sorts the grid's default collection view with an ActivityComparer and
 * stores the column and direction in the user preferences. When the view model's SelectedView
 * changes, the stored direction is put back on the matching column. SetContext disposes any
 * previous view model and hands the new one a callback that pushes a selection into the grid.
 */
namespace Peltezo.Naturdata.Client.Views.Tablet
{
    using Peltezo.Naturdata.Client.Comparers;
    using Peltezo.Naturdata.Client.Helpers;
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.Models;
    using Peltezo.Naturdata.Client.ViewModels;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System;
    using System.Windows.Threading;
    using Peltezo.Naturdata.Domain.Models;

    /// <summary>
    /// Interaction logic for MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView : Window, IView<MainWindowViewModel>
    {
        public MainWindowView()
        {
            this.InitializeComponent();

            // An empty or missing ApplicationTitle setting keeps the window's existing title.
            var title = ConfigurationManager.AppSettings["ApplicationTitle"];
            if (!string.IsNullOrWhiteSpace(title))
            {
                this.Title = title;
            }

            if (AppWindowHelper.IsTestMode())
            {
                var imgbrush = new ImageBrush { ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/testversion.png", UriKind.RelativeOrAbsolute)) };
                this.topStackPanel.Background = imgbrush;
            }

            DataContextChanged += (sender, e) =>
            {
                var viewModel = this.DataContext as MainWindowViewModel;
                if (viewModel == null)
                {
                    return;
                }

                // A handler is added on each DataContext change, and it reads the preference
                // afresh every time SelectedView changes.
                viewModel.PropertyChanged += (s, evt) =>
                {
                    if (evt.PropertyName != "SelectedView")
                    {
                        return;
                    }
                    var up = AppConfigManager.Instance.GetUserPreference();
                    if (string.IsNullOrWhiteSpace(up.ActivityListSortColumn))
                        return;

                    // Deferred to ApplicationIdle so the lookup runs after the dispatcher has
                    // processed higher-priority work. The column is matched by SortMemberPath, and
                    // when nothing matches the grid is left unchanged.
                    Dispatcher.Invoke(new Action(() =>
                                                     {
                                                         var sortedColumn =
                                                             this.grid.Columns.FirstOrDefault(
                                                                 x => x.SortMemberPath == up.ActivityListSortColumn);
                                                         if (sortedColumn != null)
                                                             sortedColumn.SortDirection =
                                                                 up.ActivityListSortDirection;
                                                     }), DispatcherPriority.ApplicationIdle);
                };
            };
        }

        private void grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled replaces the grid's built-in sort with the custom sort
            // below.
            e.Handled = true;

            var column = e.Column;
            // Ascending becomes Descending, while Descending or no direction yet becomes
            // Ascending, so the first click on a column sorts ascending.
            ListSortDirection direction= column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            column.SortDirection = direction;

            // The cast expects the items source's default view to be a ListCollectionView, the
            // type that offers CustomSort.
            ListCollectionView view =(ListCollectionView)CollectionViewSource.GetDefaultView(grid.ItemsSource);

            view.CustomSort = new ActivityComparer(column.SortMemberPath, direction);

            // The sort is applied regardless, but preferences are saved only when a
            // MainWindowViewModel is the DataContext.
            if (!(this.DataContext is MainWindowViewModel))
            {
                return;
            }

            var up = AppConfigManager.Instance.GetUserPreference();
            up.ActivityListSortColumn = column.SortMemberPath;
            up.ActivityListSortDirection = direction;
            AppConfigManager.Instance.StoreUserPreference(up);            
        }

        public void SetContext(MainWindowViewModel viewModel)
        {
            (this.DataContext as MainWindowViewModel)?.Dispose();
            this.DataContext = viewModel;
            viewModel.UpdateSelectedActivities = this.UpdateSelectedActivities;
        }

        private void UpdateSelectedActivities(List<ActivityItemModel> selectedActivities)
        {
            // A null or empty list leaves the current grid selection as it is rather than clearing
            // it.
            if (selectedActivities == null || selectedActivities.Count == 0)
            {
                return;
            }

            this.grid.SelectedItems.Clear();
            selectedActivities.ForEach(p =>
            {
                this.grid.SelectedItems.Add(p);
            });

            this.grid.Focus();
        }
    }
}
