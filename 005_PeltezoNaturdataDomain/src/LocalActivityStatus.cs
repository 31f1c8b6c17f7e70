namespace Peltezo.Naturdata.Domain
{
    public enum LocalActivityStatus
    {
        Opened,
        Closed,
        Committed,
        CommittedButChangedLocally
    }
}
