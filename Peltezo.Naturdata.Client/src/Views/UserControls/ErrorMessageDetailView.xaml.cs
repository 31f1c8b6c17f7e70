/*
 * A popup that shows the error text passed to its constructor and closes itself when its button is
 * clicked. A Guid created per instance is both the InstanceId it reports and the key it passes to
 * AppWindowHelper.RemovePopupControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for ErrorMessageDetailView.xaml
    /// </summary>
    public partial class ErrorMessageDetailView : UserControl, IPopupDialog
    {
        private readonly Guid _instanceId;

        public ErrorMessageDetailView(string message)
        {
            InitializeComponent();
            _instanceId = Guid.NewGuid();
            txtMessage.Text = message;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppWindowHelper.RemovePopupControl(_instanceId);
        }

        #region IPopupDialog Members

        public Guid InstanceId
        {
            get { return _instanceId; }
        }

        #endregion
    }
}
