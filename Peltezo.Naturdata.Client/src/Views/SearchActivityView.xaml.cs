/*
 * An activity search dialog whose DialogResult on closing mirrors the view model's ActivityAdded
 * flag. Its window placement is kept in user settings: restored each time it becomes visible and
 * saved on every close. It also opens the geometry-download context menu under its button. It
 * shows a help tooltip on click and hides it when the mouse leaves. Expanded tree items are passed
 * to the view model's ExpandNode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for SearchActivityView.xaml
    /// </summary>
    public partial class SearchActivityView : Window
    {
        public SearchActivityView()
        {
            InitializeComponent();

            // This handler runs inside base.OnClosing below, before the settings are saved.
            // Without a SearchActivityViewModel as DataContext, DialogResult is left unset.
            Closing += (sender, e) =>
            {
                var viewModel = DataContext as SearchActivityViewModel;
                if (viewModel != null)
                {
                    DialogResult = viewModel.ActivityAdded;
                }
            };
            
            btCancel.Click += (sender, e) =>
            {
                Close();
            };
            Owner = Application.Current.MainWindow;

            IsVisibleChanged += SearchActivityView_IsVisibleChanged;
        }

        private void SearchActivityView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the window becomes visible, so the saved placement is
            // reapplied on every showing, not only the first.
            if ((bool)e.NewValue)
            {
                if (Properties.Settings.Default.SearchActivityView != null)
                {
                    Properties.Settings.Default.SearchActivityView.Load(this);
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (Properties.Settings.Default.SearchActivityView == null)
            {
                // On the first close there is no stored setting yet, so one is created before
                // saving into it.
                Properties.Settings.Default.SearchActivityView = new UserWindowSetting();
            }
            Properties.Settings.Default.SearchActivityView.Save(this);
        }

        private void ButtonDownloadGeometry_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The context menu is opened from code, aimed at the clicked button, so a left click
            // drops it directly below the button.
            button.ContextMenu.IsEnabled = true;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            button.ContextMenu.IsOpen = true;
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((ToolTip)helper.ToolTip).IsOpen = true;
        }

        private void helper_MouseLeave(object sender, MouseEventArgs e)
        {

            ((ToolTip)helper.ToolTip).IsOpen = false;
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up, so OriginalSource is the item that actually expanded, which may
            // be a nested one. Other sources are ignored.
            TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;

            if (treeViewItem == null) return;

            var viewModel = DataContext as SearchActivityViewModel;
            // Only nodes backed by an ActivityTreeNodeModel are passed to the view model.
            if (treeViewItem.DataContext is ActivityTreeNodeModel)
            {
                viewModel.ExpandNode(treeViewItem.DataContext as ActivityTreeNodeModel);
            }
        }
    }
}
