/*
 * Tablet view for a pinpoint matrix view model: SetContext makes the model the data context, and
 * the explicit IView members forward to the class's own Show and ShowDialog.
 */
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views.Tablet
{
    public partial class PinpointMatrixPerfView : IView<PinpointMatrixViewModel>

    {
        public PinpointMatrixPerfView()
        {
            InitializeComponent();
        }

        public void SetContext(PinpointMatrixViewModel viewModel)
        {
            DataContext = viewModel;
        }

        #region IView<PinpointMatrixViewModel> implementation

        void IView<PinpointMatrixViewModel>.Show()
        {
            Show();
        }

        /// <summary>
        /// Passes the nullable dialog result through unchanged.
        /// </summary>
        bool? IView<PinpointMatrixViewModel>.ShowDialog()
        {
            return ShowDialog();
        }
        #endregion
    }
}
