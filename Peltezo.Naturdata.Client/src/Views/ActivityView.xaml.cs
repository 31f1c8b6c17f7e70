/*
 * PC window of the activity editor (ActivityViewModel). Closing it with unsaved changes asks
 * first; the answer sets DialogResult to whether the activity was saved.
 */
using System.ComponentModel;
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views
{
    public partial class ActivityView : Window, IView<ActivityViewModel>
    {
        public ActivityView()
        {
            InitializeComponent();
            // Subscribed once per window, so every close attempt passes through OnClosing.
            Closing += OnClosing;
        }

        public void SetContext(ActivityViewModel viewModel)
        {
            DataContext = viewModel;
            Title = viewModel.DialogTitle;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as ActivityViewModel;
            // No prompt when the context is not an ActivityViewModel, confirmation is off, or the
            // activity is not editable; the window then closes with DialogResult untouched.
            if (viewModel == null || !viewModel.ConfirmBeforeClosing || !viewModel.IsEditable)
            {
                return;
            }

            // Choosing Cancel or dismissing the box cancels the close.
            e.Cancel = MessageBox.Show("Er du sikker på du vil lukke? Ikke gemte opdateringer vil være tabt.", "NaturAppl", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK;
            if (e.Cancel)
            {
                // Setting IsOpen back to true keeps the view model in step with the window that
                // stays open.
                viewModel.IsOpen = true;
                return;
            }

            // Event tokens are released only when the close goes ahead.
            viewModel.ReleaseEventTokens();
            DialogResult = viewModel.IsSavePressed;
        }
    }
}
