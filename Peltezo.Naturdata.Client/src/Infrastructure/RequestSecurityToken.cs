/*
 * Either runs the callback at once when ApiTokenProvider reports a valid token, or shows the
 * sign-in view on the UI thread. Both callbacks are handed to the sign-in view model, which
 * decides when they run. RequestNewUserToken skips the token check and always shows sign-in.
 */
using System;
using System.Windows;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.ViewModels.UserControls;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Events;
using log4net;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    /// <summary>
    /// Runs an action that needs the service token: at once while the token is valid, otherwise after the
    /// user has signed in on the sign-in page laid over the main window.
    /// </summary>
    public class RequestSecurityToken : IRequestSecurityToken
    {
        private readonly ILog _log;
        private readonly IEventAggregator _eventAggregator;

        public RequestSecurityToken(ILog log, IEventAggregator eventAggregator)
        {
            if (log == null) throw new ArgumentNullException("log");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator");
            _log = log;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// No validity check here, so the user can sign in again even while the current token is
        /// still valid.
        /// </summary>
        public void RequestNewUserToken(Action afterHavingToken, Action onCancelledLoginForm)
        {
            ShowLogin(afterHavingToken, onCancelledLoginForm);
        }

        public void RequestToken(Action afterHavingToken)
        {
            // Passes no cancel callback.
            RequestToken(afterHavingToken, null);
        }

        public void RequestToken(Action afterHavingToken, Action onCancelledLoginForm)
        {
            if (ApiTokenProvider.IsValid())
            {
                // When the token is valid, the callback runs synchronously on the caller's thread
                // and is not dispatched.
                afterHavingToken();
                return;
            }
            ShowLogin(afterHavingToken, onCancelledLoginForm);
        }

        private void ShowLogin(Action afterHavingToken, Action onCancelledLoginForm)
        {
            _log.Info("Sign-in requested");
            // Dispatcher.Invoke moves the work onto the UI thread, so this can be called from a
            // worker thread; the caller is blocked until LoginDialogHelper.Show returns.
            Application.Current.Dispatcher.Invoke(new Action(() => LoginDialogHelper.Show(new OidcLogin
            {
                DataContext = new OidcLoginViewModel(_log, _eventAggregator, afterHavingToken, onCancelledLoginForm)
            })));
        }
    }
}
