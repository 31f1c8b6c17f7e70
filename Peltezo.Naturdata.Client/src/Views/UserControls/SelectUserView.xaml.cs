/*
 * Popup view over SelectUserViewModel; its InstanceId is the bound view model's, so DataContext is set first.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    public partial class SelectUserView : UserControl, IPopupDialog
    {
        public SelectUserView()
        {
            InitializeComponent();
        }

        public Guid InstanceId
        {
            get { return ((SelectUserViewModel)DataContext).InstanceId; }
        }
    }
}
