/*
 * A WPF user control used as a popup dialog that reports the instance id held by its view model.
 */
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.Views.Inventor
{
    /// <summary>
    /// Interaction logic for AdminInventorInfoView.xaml
    /// </summary>
    public partial class AdminInventorInfoView : UserControl, Infrastructure.IPopupDialog
    {
        public AdminInventorInfoView()
        {
            InitializeComponent();
        }

        public System.Guid InstanceId
        {
            // Reads the id from the DataContext on every call; the cast throws if the DataContext
            // is not an AdminInventorInfoViewModel.
            get { return ((Client.ViewModels.Inventor.AdminInventorInfoViewModel)DataContext).InstanceId; }

        }
    }
}
