/*
 * Commits activity structures using a dispatcher. The outcome reaches callbackAfterCommitted as a
 * bool, and the close-button callback is optional.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Tasks
{
    public interface IActivityCommitmentService
    {
        void Commit(IEnumerable<ActivityStructure> activityStructures, Dispatcher dispatcher, bool turnOnAdditionAction, Action<bool> callbackAfterCommitted, Action callbackAfterCloseButtonClicked = null);
    }
}
