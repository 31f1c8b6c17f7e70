/*
 * Window for downloading an offline map, whose constructor loads the XAML and sets the
 * application's main window as owner.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.Views.OfflineMap
{
    /// <summary>
    /// Interaction logic for DownloadOfflineMapView.xaml
    /// </summary>
    public partial class DownloadOfflineMapView : Window
    {
        public DownloadOfflineMapView()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
