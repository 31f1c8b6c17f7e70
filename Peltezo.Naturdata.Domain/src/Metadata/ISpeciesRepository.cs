/*
 * Species metadata, read singly by id, as a list by ids, or all at once.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface ISpeciesRepository : IMetadataDbRepository<SpeciesStructure>
    {
        SpeciesStructure GetBy(int id);
        List<SpeciesStructure> GetBy(List<int> ids);
        List<SpeciesStructure> GetAll();
    }
}
