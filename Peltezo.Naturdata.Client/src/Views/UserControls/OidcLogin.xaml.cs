using System;
using System.Windows;
using System.Windows.Controls;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels.UserControls;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using MessageBox = System.Windows.MessageBox;
    using UserControl = System.Windows.Controls.UserControl;

    /// <summary>
    /// Interaction logic for OidcLogin.xaml
    /// </summary>
    public partial class OidcLogin : UserControl
    {
        private readonly WebBrowser webBrowser;

        public OidcLogin()
        {
            InitializeComponent();
            // Called before the browser control is created or navigated.
            WinInetHelper.SuppressCookiePersist();

            var uri = ApiTokenProvider.BuildLoginUri();

            // The WinForms browser, not the WPF one, which is why the file aliases MessageBox and
            // UserControl back to their WPF types.
            webBrowser = new WebBrowser();
            webBrowser.Navigate(uri);
            webBrowser.Navigated += WebBrowser_Navigated;
            wfHost.Child = webBrowser;

            Unloaded += OidcLogin_Unloaded;
        }

        private void OidcLogin_Unloaded(object sender, RoutedEventArgs e)
        {
            WinInetHelper.EndBrowserSession();
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            var url = webBrowser.Document.Url.ToString();

            // Only the part before the first '?' or '#' is logged, so a URL ending "cb?code=1#s"
            // is logged up to "cb" and query or fragment values stay out of the log.
            Logger.Current.Info("OidLogin url: " + url.Split('?', '#')[0]);

            var returnUrl = System.Configuration.ConfigurationManager.AppSettings["identity:returnUrl"];
            // This is a prefix match, so any query or fragment after the return URL still matches,
            // and the full URL is passed to TryToGetAccessToken.
            if (url.StartsWith(returnUrl))
            {
                wfHost.Visibility = Visibility.Hidden;
                var vm = DataContext as OidcLoginViewModel;

                List<UserClaim> claims;
                string error;
                if (ApiTokenProvider.TryToGetAccessToken(url, out claims, out error))
                {
                    vm.ProcessLogin(claims);
                }
                else
                {
                    Logger.Current.Error("OidLogin error: " + error);
                    vm.StopLogin(error);
                }
            }


            // This is checked independently of the return-URL branch, and any such page is
            // answered with the firewall hint.
            if (url.StartsWith("res://ieframe.dll"))
            {
                ShowSuggestionMessage();
            }
        }

        /// <summary>
        /// Set on the first call and never cleared, so the hint appears at most once per control
        /// instance.
        /// </summary>
        private bool _showSuggestion;
        private void ShowSuggestionMessage()
        {
            if (_showSuggestion)
            {
                return;
            }

            _showSuggestion = true;

            var authorizeUrl = System.Configuration.ConfigurationManager.AppSettings["identity:authorizeUrl"];
            // Builds the forms-login address by swapping one path segment. If authorizeUrl lacks
            // "oauth2/authorize.idp", Replace leaves it unchanged.
            var loginUrl = authorizeUrl.Replace("oauth2/authorize.idp", "ldap/formsbasedlogin.idp"); ;
            var tokenUrl = System.Configuration.ConfigurationManager.AppSettings["identity:tokenUrl"];
            var returnUrl = System.Configuration.ConfigurationManager.AppSettings["identity:returnUrl"];
            var message =
@"Der er muligvist problem med dit netværk da vi ikke kan kontakte brugerstyringen eller natur servicens snitflader. Luk login dialog og prøv igen og tjek at der i jeres firewall er åbent for følgende URL'er:"
+ Environment.NewLine + authorizeUrl
+ Environment.NewLine + loginUrl
+ Environment.NewLine + tokenUrl
+ Environment.NewLine + returnUrl;

            MessageBox.Show(message, "NaturAppl", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
