namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System;
    using System.Windows.Controls;

    using Peltezo.Naturdata.Client.ViewModels;

    /// <summary>
    /// Interaction logic for DownloadSted.xaml.
    /// </summary>
    public partial class DownloadSted : UserControl, Peltezo.Naturdata.Client.Infrastructure.IPopupDialog
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadSted"/> class.
        /// </summary>
        public DownloadSted()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties
        public Guid InstanceId
        {
            get { return ((DownloadStedViewModel)this.DataContext).InstanceId; }
        }
           #endregion

    }
}
