/*
 * A location-picking window with a prompt title, owned by the main window by default or by a given
 * parent.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.Views
{
    /// <summary>
    /// Interaction logic for PickLocationView.xaml
    /// </summary>
    public partial class PickLocationView : Window
    {
        public PickLocationView()
        {
          InitializeComponent();
          Title = " Tryk på det område du vil hen til";
          Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Chains to the default constructor, then replaces its main-window owner with the given
        /// parent.
        /// </summary>
        public PickLocationView(Window parent):this()
       	{
            this.Owner = parent;
        }

    }

}
