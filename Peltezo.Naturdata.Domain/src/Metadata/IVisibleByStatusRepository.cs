/*
 * Marker repository contract for visible-by-status metadata records, adding no members.
 */
namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IVisibleByStatusRepository : IMetadataDbRepository<VisibleByStatusStructure>
    {
    }
}
