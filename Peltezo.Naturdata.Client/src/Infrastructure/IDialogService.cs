using System;
using System.Windows;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public interface IDialogService
    {
        void ShowWindow<T>(IView<T> view, T viewModel);

        /// <summary>
        ///  Yes or No dialog
        /// </summary>
        MessageBoxResult ShowQuestionDialog(string question, string yesButtonText, string noButtonText);

        /// <summary>
        /// Exclamation sign dialog
        /// </summary>
        MessageBoxResult ShowErrorDialog(string error);

        Nullable<bool> ShowDialog<T>(IView<T> view, T viewModel);

        /// <summary>
        /// Info sign dialog
        /// </summary>
        MessageBoxResult ShowInformationDialog(string message);

        MessageBoxResult ShowQuestionDialog(string title, string question, string yesButtonText, string noButtonText);
    }
}
