/*
 * Popup view over RemoveLocalUserViewModel; its InstanceId is the bound view model's, so DataContext is set first.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.UserControls;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    public partial class RemoveLocalUserView : UserControl, IPopupDialog
    {
        public RemoveLocalUserView()
        {
            InitializeComponent();
        }

        public Guid InstanceId
        {
            get { return ((RemoveLocalUserViewModel)DataContext).InstanceId; }
        }
    }
}
