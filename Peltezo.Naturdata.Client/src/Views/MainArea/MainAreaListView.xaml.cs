/*
 * Hosts the main-area list window: SetContext installs the view model as DataContext, and once the
 * window has loaded it asks that view model to load its items.
 */
namespace Peltezo.Naturdata.Client.Views.MainArea
{
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels.MainArea;
    using System.Windows;

    /// <summary>
    /// Interaction logic for MainAreaListView.xaml
    /// </summary>
    public partial class MainAreaListView : Window, IView<MainAreaListViewModel>
    {
        public MainAreaListView()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(this.MainAreaListView_Loaded);
        }

        /// <summary>
        /// Relies on SetContext having run first, since the cast expects DataContext to be a
        /// MainAreaListViewModel; LoadItems gets false.
        /// </summary>
        private void MainAreaListView_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainAreaListViewModel) this.DataContext).LoadItems(false);
        }

        public void SetContext(MainAreaListViewModel viewModel)
        {
            this.DataContext = viewModel;
        }
    }
}
