/*
 * Popup view over SelectNumericClassesViewModel; its InstanceId is the bound view model's, so DataContext is set first.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.UserControls;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    public partial class SelectNumericClassesView : UserControl, IPopupDialog
    {
        public SelectNumericClassesView()
        {
            InitializeComponent();
        }

        public Guid InstanceId
        {
            get { return ((SelectNumericClassesViewModel)DataContext).InstanceId; }
        }
    }
}
