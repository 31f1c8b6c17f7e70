/*
 * Hosts the window for creating an inventor and guards against losing unsaved input. SetContext
 * makes the view model the binding source. OnClosing, hooked up in the constructor, lets the close
 * pass silently once ContentView.IsSaved is true. Otherwise it asks for confirmation: OK closes
 * the window with DialogResult true, while Cancel stops the close and sets ContentView.IsOpen back
 * to true. The explicit IView members forward to Window's own Show and ShowDialog.
 */
using System.ComponentModel;
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.Inventor;

namespace Peltezo.Naturdata.Client.Views.Inventor
{
    public partial class AdminInventorCreateView : Window, IView<AdminInventorCreateViewModel>
    {
        public AdminInventorCreateView()
        {
            InitializeComponent();
            Closing += OnClosing;
        }

        public void SetContext(AdminInventorCreateViewModel viewModel)
        {
            DataContext = viewModel;
        }
        
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // SetContext must have run, because for any other DataContext the cast yields null and
            // reading ContentView then throws.
            var vm = DataContext as AdminInventorCreateViewModel;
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

        void IView<AdminInventorCreateViewModel>.Show()
        {
            Show();
        }

        bool? IView<AdminInventorCreateViewModel>.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
