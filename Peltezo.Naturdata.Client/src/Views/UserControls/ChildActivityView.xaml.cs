namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChildActivityView.xaml.
    /// </summary>
    public partial class ChildActivityView : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChildActivityView"/> class.
        /// </summary>
        public ChildActivityView()
        {
            this.InitializeComponent();
        }
        #endregion
    }
}
