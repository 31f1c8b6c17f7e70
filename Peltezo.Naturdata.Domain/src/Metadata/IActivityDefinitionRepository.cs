/*
 * Metadata repository for activity definitions. GetBy is overloaded to take a single id, a list of
 * ids or a list of names.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IActivityDefinitionRepository : IMetadataDbRepository<ActivityDefinitionStructure>
    {
        ActivityDefinitionStructure GetBy(int id);
        List<ActivityDefinitionStructure> GetBy(List<int> ids);
        List<ActivityDefinitionStructure> GetBy(List<string> names);
    }
}
