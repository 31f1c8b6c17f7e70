namespace Peltezo.Naturdata.Domain
{
    public enum LocalActivityStatus
    {
        Opened,
        Closed,
        Committed,
        CommittedButChangedLocally,
        New,
        Deleted,
        ReadyForVeryFirstRemoteSave,
        Changed = CommittedButChangedLocally
    }
}
