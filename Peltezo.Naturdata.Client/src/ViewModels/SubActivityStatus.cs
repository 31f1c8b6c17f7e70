/*
 * Two states for a sub-activity. Complete is zero, the default value.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public enum SubActivityStatus
    {
        Complete = 0,
        Incomplete,
    }
}
