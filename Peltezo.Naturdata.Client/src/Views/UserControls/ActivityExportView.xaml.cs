namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System;
    using System.Windows.Controls;

    using Peltezo.Naturdata.Client.ViewModels.UserControls;

    /// <summary>
    /// Interaction logic for ActivityExportView.xaml.
    /// </summary>
    public partial class ActivityExportView : UserControl, Peltezo.Naturdata.Client.Infrastructure.IPopupDialog
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityExportView"/> class.
        /// </summary>
        public ActivityExportView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties
        public Guid InstanceId
        {
            get { return ((ActivityExportViewModel)this.DataContext).InstanceId; }
        }
           #endregion

    }
}
