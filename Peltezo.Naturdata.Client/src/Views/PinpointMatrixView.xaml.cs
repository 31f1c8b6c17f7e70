/*
 * WPF window that displays a PinpointMatrixViewModel through IView: the view model becomes the
 * data context for bindings, and the interface's Show and ShowDialog forward to the window's own.
 */
namespace Peltezo.Naturdata.Client.Views
{
    using System.Windows;

    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels;

    public partial class PinpointMatrixView : Window, IView<PinpointMatrixViewModel>
    {
        public PinpointMatrixView()
        {
            this.InitializeComponent();
        }

        public void SetContext(PinpointMatrixViewModel viewModel)
        {
            this.DataContext = viewModel;
        }

        void IView<PinpointMatrixViewModel>.Show()
        {
            // This calls Window.Show rather than recursing, because explicitly implemented
            // interface members aren't reachable through this.
            this.Show();
        }

        bool? IView<PinpointMatrixViewModel>.ShowDialog()
        {
            // Blocks until the window closes, then returns its DialogResult.
            return this.ShowDialog();
        }
    }
}
