/*
 * Runs a two-step inventor creation: it first shows a pre-create view model and, when that step
 * calls back with the chosen names and ids, replaces ContentView with an input view model. The
 * replacement raises a change notification so a bound view can swap its content. The OnSaved
 * action is handed on to the input view model at the moment of the swap.
 */
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.Metadata;
using log4net;
using Microsoft.Practices.Prism.ViewModel;
using System;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class AdminInventorCreateViewModel : NotificationObject
    {
        #region Properties

        public AdminInventorCreateViewModel(ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int authorityId)
        {
            if (inventorRepository == null)
                throw new ArgumentNullException("inventorRepository");
            if (authorityRepository == null)
                throw new ArgumentNullException("authorityRepository");

            // The callback receives the typed first and last name plus the authority, inventor and
            // person ids of an existing record, if one was picked.
            ContentView = new AdminInventorPreCreateViewModel(log, requestSecurityToken, inventorRepository, authorityRepository, authorityId, (firstName, lastName, otherAuthorityId, otherInventorId, otherPersonId) =>
            {
                // A person id of 0 means no existing person was picked, so the form starts from
                // the typed names; otherwise it copies from the other authority's inventor record.
                if (otherPersonId == 0)
                {
                    log.Info("Create new inventor completely");
                    ContentView = new AdminInventorInputViewModel(log, requestSecurityToken, inventorRepository, authorityRepository, authorityId, firstName, lastName);
                }
                else
                {
                    log.Info("Create new inventor from other person");
                    ContentView = new AdminInventorInputViewModel(log, requestSecurityToken, inventorRepository, authorityRepository, authorityId, otherAuthorityId, otherInventorId, otherPersonId);
                }

                // The delegate is copied at swap time, so assigning this class's OnSaved after the
                // swap does not reach the input view model.
                ContentView.OnSaved = OnSaved;
                RaisePropertyChanged(() => ContentView);
            });
        }

        public AdminInventorEditableViewModel ContentView { get; private set; }

        public Action OnSaved { get; set; }

        #endregion
    }
}
