/*
 * Combines the metadata and general task contracts, adding one string property.
 */
namespace Peltezo.Naturdata.Domain.Tasks
{
    public interface IProxyTask<T, TK> : IMetatadataTask, ITask
    {
        string AppliedForRequiredParameter { get; }
    }
}
