/*
 * Main area uses; Delomrade aliases Grouping (1), and zero has no name.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum MainAreaUsageType
    {
        Grouping = 1,
        Template = 2,
        Delomrade = Grouping
    }
}
