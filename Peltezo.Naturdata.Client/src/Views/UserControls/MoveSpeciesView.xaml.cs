namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System;
    using System.Windows.Controls;
    using Peltezo.Naturdata.Client.ViewModels;


    /// <summary>
    /// Interaction logic for MoveSpeciesView.xaml.
    /// </summary>
    public partial class MoveSpeciesView : UserControl, Peltezo.Naturdata.Client.Infrastructure.IPopupDialog
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveSpeciesView"/> class.
        /// </summary>
        public MoveSpeciesView()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Properties
        public Guid InstanceId
        {
            get { return ((MoveSpeciesViewModel)this.DataContext).InstanceId; }
        }
           #endregion

    }
}
