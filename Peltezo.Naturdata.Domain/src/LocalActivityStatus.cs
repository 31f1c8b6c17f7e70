/*
 * Local status codes numbered from zero, so Opened is 0 here while ActivityState.Opened is 1.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum LocalActivityStatus
    {
        Opened,
        Closed,
        Committed,
        CommittedButChangedLocally,
        ReadyForVeryFirstRemoteSave,
        /// <summary>
        /// Changed is an alias of CommittedButChangedLocally, value 3.
        /// </summary>
        Changed = CommittedButChangedLocally
    }
}
