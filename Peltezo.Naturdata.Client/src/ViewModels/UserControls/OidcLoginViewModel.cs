/*
 * Handles the result of a login: it fetches the current user from the service, checks that user,
 * stores local user metadata and signals the application. ProcessLogin runs GetCurrentUserTask
 * synchronously and stops at the first failed check: no user returned, a municipality id of zero
 * or less, or no role from a fixed list. Each failure publishes ApplicationReadyEvent with Ready
 * false and a message, then returns false. On success it finds or creates saved metadata with its
 * own data folder, attaches it to the logged-in user, marks the application ready and runs the
 * after-login callback. StopLogin publishes the same not-ready event for errors raised elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Events;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    public class OidcLoginViewModel : NotificationObject
    {
        private readonly ILog _log;

        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Run at the end of a successful ProcessLogin; may be null.
        /// </summary>
        private readonly Action _afterLoginAction;
        /// <summary>
        /// Run after the dialog is hidden on cancel; may be null.
        /// </summary>
        private readonly Action _onCancelAction;

        private ICommand _cancelCommand;

        public OidcLoginViewModel(ILog log, IEventAggregator eventAggregator, Action afterLoginAction, Action onCancelAction)
        {
            _log = log;
            _eventAggregator = eventAggregator;
            _afterLoginAction = afterLoginAction;
            _onCancelAction = onCancelAction;
        }


        #region Commands
        public ICommand CancelCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(DoCancel));
            }
        }

        private void DoCancel(object obj)
        {
            LoginDialogHelper.Hide();

            if (_onCancelAction != null)
            {
                _onCancelAction.Invoke();
            }
        }

        #endregion

        /// <summary>
        /// Publishes a not-ready event carrying errorMessage; unlike DoCancel, it does not hide the
        /// login dialog.
        /// </summary>
        public void StopLogin(string errorMessage)
        {
            _eventAggregator.GetEvent<ApplicationReadyEvent>().Publish(new ApplicationReadyEventData
            {
                Ready = false,
                ErrorMessage = errorMessage
            });
        }

        /// <summary>
        /// Returns true only when the user passes every check; the claims are attached to the user
        /// fetched from the service and are not used to find that user.
        /// </summary>
        public bool ProcessLogin(List<UserClaim> claims)
        {
            CurrentUser currentUser = null;
            // The callback fills currentUser; if it is still null after Execute, the login fails
            // whatever status the result has.
            var task = new GetCurrentUserTask(cu =>
            {
                currentUser = cu;
            }, _log);

            var executionResult = task.Execute();
            if (currentUser == null)
            {
                var msg = "";
                _log.Error("Cannot get the current user from service.: " + executionResult.ErrorMessage);
                // Uses the service's error message when there is one, and a fixed text when it is
                // null or empty.
                if (!string.IsNullOrEmpty(executionResult.ErrorMessage))
                {
                    msg = executionResult.ErrorMessage;
                }
                else
                {
                    msg = "Der opstop et midlertidigt problem. Prøv at logge ind igen om få sekunder. Hvis problemet fortsætter kontakt da support@kundeservice.example";
                }

                _eventAggregator.GetEvent<ApplicationReadyEvent>().Publish(new ApplicationReadyEventData
                {
                    Ready = false,
                    ErrorMessage = msg
                });

                return false;
            }

            currentUser.Claims = claims;

            _log.Info("Api - CurrentUser: " + JsonConvert.SerializeObject(currentUser));

            // The dialog is hidden before the remaining checks, so any later failure is reported
            // only through the event.
            LoginDialogHelper.Hide();

            // A municipality id of 0 or less blocks the login.
            if (currentUser.MunicipalityID <= 0)
            {
                _eventAggregator.GetEvent<ApplicationReadyEvent>().Publish(new ApplicationReadyEventData
                {
                    Ready = false,
                    ErrorMessage = "Der er problemer med dit Pnummer som ikke kunne genkendes på Naturdatabasen. Du vil ikke kunne fortsætte brugen af NaturAppl før dette problem er løst. Kontakt venligst kontakt@kundeservice.example og forklar dem dette problem."
                });
                return false;
            }

            // Passes when any of the user's roles exactly equals one of the listed names; a null
            // role list fails.
            if (currentUser.Roles == null || !currentUser.Roles.Any(new List<string>
            {
                "miljoe_natur_naturdata_sagsbehandler",
                "miljoe_natur_naturdata_sagsbehandler_KS",
                "miljoe_natur_naturdata_QA",
                "miljoe_natur_naturdata_MC",
                "miljoe_natur_naturdata_FDC",
                "miljoe_natur_support_administration"
            }.Contains))
            {
                // Lists each claim type and value; they are appended to the message.
                var additionalInfo = currentUser.Claims.Select(p => "- ClaimType " + p.Type + ": " + p.Value);

                _eventAggregator.GetEvent<ApplicationReadyEvent>().Publish(new ApplicationReadyEventData
                {
                    Ready = false,
                    ErrorMessage = "Du mangler en af følgende nødvendige roller for at kunne bruge NaturAppl:: "
                    + Environment.NewLine + "Hvis du er ansat i staten: miljoe_natur_MC (Miljøstyrelsen) eller miljoe_natur_nst (Naturstyrelsen)"
                    + Environment.NewLine + "Hvis du er konsulent for staten: miljoe_natur_konsulent_MC (Miljøstyrelsen) eller miljoe_natur_konsulent_nst (Naturstyrelsen)"
                    + Environment.NewLine + "Hvis du er ansat i en kommune: miljoe_natur_kom"
                    + Environment.NewLine + "Hvis du er konsulent for en kommune: miljoe_natur_konsulent_kom"
                    + Environment.NewLine + "Hvis du er fra et firma med egen DMP-brugeraftale: miljoe_natur_ekstern" + Environment.NewLine
                    + Environment.NewLine + "Kontakt venligst din lokale brugeradministrator eller IT-afdeling for at få tildelt rollen."
                    + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, additionalInfo)
                });

                return false;
            }

            // CommonName and Mail are trimmed here, so both must be non-null.
            var metadata = new UserMetadata
            {
                CommonName = currentUser.CommonName.Trim(),
                CvrNumber = currentUser.Cvr,
                SamlId = currentUser.SamlId,
                Mail = currentUser.Mail.Trim(),
                MunicipalityID = currentUser.MunicipalityID,
                MunicipalityName = currentUser.MunicipalityName,
                Roles = currentUser.Roles
            };

            // get user metadata from the saved list.
            var savedUser = ApplicationContext.Current.FindUserMetadata(metadata);
            // When no saved entry matches, UniqueKey is converted to a Guid, which names a new
            // user folder and the account key, and the metadata is saved so later lookups find it.
            if (savedUser == null)
            {
                var saveName = TextHelper.ConvertToGuid(currentUser.UniqueKey).ToString();
                metadata.Path = AppConfigManager.Instance.CreateFolderForUser(saveName);
                metadata.UniqueAccountKey = saveName;
                ApplicationContext.Current.SaveUserMetadata(metadata);

                savedUser = metadata;
            }

            //indsæt metadata til den user som er logget ind
            ApplicationContext.Current.LoggedInUser.SetUserMetadata(savedUser);

            // Set only after every check has passed and the metadata is attached.
            App.ApplicationReady = true;

            if (_afterLoginAction != null)
            {
                _afterLoginAction.Invoke();
            }

            return true;
        }
    }
}
