namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System;
    using System.Windows.Controls;

    using Peltezo.Naturdata.Client.ViewModels;

    /// <summary>
    /// Interaction logic for ActivitySetStatusView.xaml.
    /// </summary>
    public partial class ActivitySetStatusView : UserControl, Peltezo.Naturdata.Client.Infrastructure.IPopupDialog
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivitySetStatusView"/> class.
        /// </summary>
        public ActivitySetStatusView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties
        public Guid InstanceId
        {
            get { return ((ActivitySetStatusViewModel)this.DataContext).InstanceId; }
        }
           #endregion

    }
}
