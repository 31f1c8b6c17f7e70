/*
 * Write side of the activity commit history: saves one history entry.
 */
namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IActivityCommitHistoryRepository
    {
        void Save(ActivityCommitHistory history);
    }
}
