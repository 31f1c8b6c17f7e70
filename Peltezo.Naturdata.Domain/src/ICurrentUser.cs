/*
 * Supplies metadata about the current user through a single call.
 */
namespace Peltezo.Naturdata.Domain
{
    public interface ICurrentUser
    {
        UserMetadata GetMetadata();
    }
}
