/*
 * Visible-by-value rules, read by id, by a list of ids, or as the active list for one regDefId.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IVisibleByValueRepository : IMetadataDbRepository<VisibleByValueStructure>
    {
        VisibleByValueStructure GetBy(int id);
        List<VisibleByValueStructure> GetBy(List<int> ids);
        List<VisibleByValueStructure> GetActiveListByRegDefId(int regDefId);
    }
}
