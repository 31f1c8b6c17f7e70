/*
 * Window for sending a bug report (BugReportViewModel); it closes when the view model's IsOpen
 * turns false.
 */
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views
{
    public partial class BugReportView : Window, IView<BugReportViewModel>
    {
        public BugReportView()
        {
            InitializeComponent();
        }

        public void SetContext(BugReportViewModel viewModel)
        {
            DataContext = viewModel;
        }
    }
}
