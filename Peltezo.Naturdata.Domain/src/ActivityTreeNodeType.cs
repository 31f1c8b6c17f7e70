/*
 * Kinds of activity tree node, numbered from zero in declaration order.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum ActivityTreeNodeType
    {
        Program,
        ActivityType,
        Authority,
        Year,
        Root
    }
}
