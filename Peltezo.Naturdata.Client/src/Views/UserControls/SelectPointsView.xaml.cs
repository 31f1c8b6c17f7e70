/*
 * Popup for picking 16-point pinpoints (SelectPointsViewModel); shown by adding it to the active
 * window's content grid, and the view model removes it again by InstanceId.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    public partial class SelectPointsView : UserControl, IPopupDialog, IView<SelectPointsViewModel>
    {
        public SelectPointsView()
        {
            InitializeComponent();
        }

        public Guid InstanceId
        {
            get { return ((SelectPointsViewModel)DataContext).InstanceId; }
        }

        public void SetContext(SelectPointsViewModel viewModel)
        {
            DataContext = viewModel;
        }

        public void Show()
        {
            AppWindowHelper.AddControlToCurrentActiveContentGrid(this);
        }

        public bool? ShowDialog()
        {
            Show();
            return null;
        }
    }
}
