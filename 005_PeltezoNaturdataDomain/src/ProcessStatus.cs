namespace Peltezo.Naturdata.Domain
{
    public enum ProcessStatus
    {
        None,
        Running,
        Succeeded,
        Failed,
        Stopped
    }
}
