/*
 * Metadata repository for action roles, looked up by a single id or by a list of role names.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IActionRoleRepository : IMetadataDbRepository<ActionRoleStructure>
    {
        ActionRoleStructure GetBy(int id);
        List<ActionRoleStructure> GetByRoleNames(List<string> rolesNames);
    }
}
