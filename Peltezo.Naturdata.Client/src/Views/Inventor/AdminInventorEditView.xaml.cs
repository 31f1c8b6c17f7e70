/*
 * Same close guard as the create window, but for editing an existing inventor. The view model
 * given to SetContext becomes the DataContext. When ContentView.IsSaved is false, closing shows an
 * OK/Cancel prompt. Confirming sets DialogResult to true and lets the window close. Declining
 * cancels the close and sets ContentView.IsOpen to true again. IView.Show and IView.ShowDialog
 * call the Window methods of the same name.
 */
using System.ComponentModel;
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.Inventor;

namespace Peltezo.Naturdata.Client.Views.Inventor
{
    public partial class AdminInventorEditView : Window, IView<AdminInventorEditViewModel>
    {
        public AdminInventorEditView()
        {
            InitializeComponent();
            Closing += OnClosing;
        }

        public void SetContext(AdminInventorEditViewModel viewModel)
        {
            DataContext = viewModel;
        }
        
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Relies on SetContext having set an AdminInventorEditViewModel; anything else leaves
            // vm null.
            var vm = DataContext as AdminInventorEditViewModel;
            if (vm.ContentView.IsSaved)
            {
                return;
            }
            var result = MessageBox.Show(messageBoxText: "Er du sikker på du vil lukke? Ikke gemte opdateringer vil være tabt.", caption: "NaturAppl", button: MessageBoxButton.OKCancel, icon: MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                DialogResult = true;
            }
            else
            {
                vm.ContentView.IsOpen = true;
            }
            e.Cancel = result != MessageBoxResult.OK;
        }

        void IView<AdminInventorEditViewModel>.Show()
        {
            Show();
        }

        bool? IView<AdminInventorEditViewModel>.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
