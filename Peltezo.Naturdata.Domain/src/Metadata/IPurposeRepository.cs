/*
 * Purpose metadata with a single call that returns all entries.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IPurposeRepository : IMetadataDbRepository<PurposeStructure>
    {
        List<PurposeStructure> GetAll();
    }
}
