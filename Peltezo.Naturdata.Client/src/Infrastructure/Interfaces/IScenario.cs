/*
 * A titled scenario runs its registered tasks against a wait dialog model and reports a
 * ProcessStatus.
 */
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Infrastructure.Interfaces
{
    public interface IScenario
    {
        /// <summary>
        /// Title
        /// </summary>
        string Title { get; }

        ProcessStatus ExecuteRegisteredTasks(WaitDialogModel waitDialogModel);
    }
}
