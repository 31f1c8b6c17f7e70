/*
 * Metadata repository for authorities: all of them, by id or ids, the writable access list, and
 * id-text pairs for main area borders.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IAuthorityRepository : IMetadataDbRepository<AuthorityStructure>
    {
        List<AuthorityStructure> GetAll();
        AuthorityStructure GetBy(int id);
        List<AuthorityStructure> GetBy(List<int> ids);
        List<AuthorityStructure> GetWritableAccessList();
        List<IdText> GetMainAreaBorderAuthorityIdTexts();
    }
}
