/*
 * Location lookups by Guid or int serverId, singly or in batches, plus a name search capped at
 * maxItemCount that returns StedStructure, not LocationStructure.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ReadModelFacades
{
    public interface ILocationReadModelFacade
    {
        LocationStructure GetById(Guid id);
        LocationStructure GetById(int serverId);
        IEnumerable<LocationStructure> GetByIds(IEnumerable<int> ids);
        IEnumerable<LocationStructure> GetByIds(IEnumerable<Guid> ids);
        IEnumerable<StedStructure> SearchByName(string name, int maxItemCount);
    }
}
