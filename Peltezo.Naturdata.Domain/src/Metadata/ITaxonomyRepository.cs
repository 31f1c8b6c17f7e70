/*
 * Marker repository contract for taxonomy metadata records, adding no members.
 */
namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface ITaxonomyRepository : IMetadataDbRepository<TaxonomyStructure>
    {
    }
}
