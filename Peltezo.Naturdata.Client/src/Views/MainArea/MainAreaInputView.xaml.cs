/*
 * Popup dialog view that reports its view model's instance identifier as its own.
 */
using System;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.MainArea;

namespace Peltezo.Naturdata.Client.Views.MainArea
{
    public partial class MainAreaInputView : UserControl, IPopupDialog
    {
        public MainAreaInputView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A DataContext of another type throws InvalidCastException here, and a null DataContext
        /// makes InstanceId throw.
        /// </summary>
        private MainAreaInputViewModel ViewModel => (MainAreaInputViewModel) DataContext;

        public Guid InstanceId => ViewModel.InstanceId;
    }
}
