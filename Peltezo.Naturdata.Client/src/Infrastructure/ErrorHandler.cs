/*
 * Reports errors in a modal bug report window, centred on screen, whose message is the title and
 * the error text on separate lines.
 */
namespace Peltezo.Naturdata.Client.Infrastructure
{
    using System;
    using System.Windows;

    using Peltezo.Naturdata.Client.ViewModels;
    using Peltezo.Naturdata.Client.Views;
    using Peltezo.Naturdata.Infrastructure;

    /// <summary>
    /// The error handler.
    /// </summary>
    public class ErrorHandler : IErrorHandler
    {
        #region Methods

        public void ShowErrorWindow(string title, string errorMessage)
        {

            // Runs on the UI dispatcher so that callers on any thread can report errors; Invoke
            // blocks the caller until the window is closed.
            Application.Current.Dispatcher.Invoke(new Action(
                () =>
                    {
                        BugReportViewModel viewModel = new BugReportViewModel { Message = title + Environment.NewLine + errorMessage };

                        BugReportView view = new BugReportView
                        {
                            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                        };

                        view.SetContext(viewModel);

                        view.ShowDialog();
                    }));
        }

        #endregion
    }
}
