/*
 * Shows windows and message boxes for the client. Views receive their view model through
 * SetContext before they are shown. The question dialogs set the MessageBoxManager button captions
 * before showing a yes/no box, and the other boxes use the fixed application title.
 */
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class DialogService : IDialogService
    {

        private const string Title = "NaturAppl";

        /// <summary>
        /// Non-modal: returns as soon as the view is shown.
        /// </summary>
        public void ShowWindow<T>(IView<T> view, T viewModel)
        {
            view.SetContext(viewModel);
            view.Show();
        }

        /// <summary>
        /// Modal: returns the view's dialog result once it closes.
        /// </summary>
        public bool? ShowDialog<T>(IView<T> view, T viewModel)
        {
            view.SetContext(viewModel);
            return view.ShowDialog();
        }

        public MessageBoxResult ShowQuestionDialog(string question, string yesButtonText, string noButtonText)
        {
            // The captions are not restored afterwards, so later message boxes keep these texts
            // until they are changed again.
            MessageBoxManager.Unregister();
            MessageBoxManager.Yes = yesButtonText;
            MessageBoxManager.No = noButtonText;
            MessageBoxManager.Register();
            return MessageBox.Show(question, Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public MessageBoxResult ShowQuestionDialog(string title, string question, string yesButtonText, string noButtonText)
        {
            MessageBoxManager.Unregister();
            MessageBoxManager.Yes = yesButtonText;
            MessageBoxManager.No = noButtonText;
            MessageBoxManager.Register();
            return MessageBox.Show(question, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public MessageBoxResult ShowErrorDialog(string error)
        {
            var result = MessageBox.Show(error, Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return result;
        }

        public MessageBoxResult ShowInformationDialog(string message)
        {
            return MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
