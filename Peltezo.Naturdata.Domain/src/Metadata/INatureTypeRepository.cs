/*
 * Nature types, read all at once, by a list of ids, or by code list id.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface INatureTypeRepository : IMetadataDbRepository<NatureTypeStructure>
    {
        List<NatureTypeStructure> GetAll();
        List<NatureTypeStructure> GetBy(List<int> ids);
        List<NatureTypeStructure> GetByCodeListId(int codeListId);
    }
}
