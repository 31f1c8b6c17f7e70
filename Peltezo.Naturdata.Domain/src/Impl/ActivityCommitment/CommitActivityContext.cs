/*
 * Holds a cancellation flag and an activity id for committing an activity.
 */
namespace Peltezo.Naturdata.Domain.Impl.ActivityCommitment
{
    public class CommitActivityContext
    {
        public bool Cancelled { get; set; }
        public int ActivityId { get; set; }
    }
}
