/*
 * Code-behind for the login view that only moves keyboard focus to the username box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        public Login()
        {
            InitializeComponent();
            // Focus is set on Loaded, once the control is in the visual tree, rather than in the
            // constructor.
            this.Loaded+=(sender,e)=>{
                                         Keyboard.Focus(txtUsername);                
            };
        }
    }
}
