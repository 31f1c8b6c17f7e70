/*
 * Popup that shows a Worker's progress (WaitDialogModel); the close button is offered only once
 * the work has ended.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    public partial class WaitPopup : UserControl, IPopupDialog
    {
        public WaitPopup()
        {
            InitializeComponent();
        }

        public Guid InstanceId
        {
            get { return ((WaitDialogModel)DataContext).InstanceId; }
        }

        public void TurnCloseButton(bool on)
        {
            btClose.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
            btStop.Visibility = on ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
