/*
 * Window listing inventors for administration. The constructor loads its XAML and makes the
 * application's main window its owner. SetContext sets the view model as binding source, and the
 * IView members forward to Window's Show and ShowDialog.
 */
using System.Windows;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.Inventor;

namespace Peltezo.Naturdata.Client.Views.Inventor
{
    public partial class AdminInventorListView : Window, IView<AdminInventorListViewModel>
    {
        public AdminInventorListView()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public void SetContext(AdminInventorListViewModel viewModel)
        {
            DataContext = viewModel;
        }



        void IView<AdminInventorListViewModel>.Show()
        {
            Show();
        }

        bool? IView<AdminInventorListViewModel>.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
