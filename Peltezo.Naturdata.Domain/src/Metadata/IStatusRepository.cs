/*
 * Status metadata, read all at once or singly by id.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IStatusRepository : IMetadataDbRepository<StatusStructure>
    {
        List<StatusStructure> GetAll();
        StatusStructure GetBy(int id);
    }
}
