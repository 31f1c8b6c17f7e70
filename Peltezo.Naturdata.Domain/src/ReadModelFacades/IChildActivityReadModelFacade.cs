/*
 * Child activity lookups by Guid or int id, singly or as lists; the list overloads take and return
 * IList rather than IEnumerable.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ReadModelFacades
{
    public interface IChildActivityReadModelFacade
    {
        ChildActivityStructure GetById(Guid id);
        ChildActivityStructure GetById(int childActivityId);
        IList<ChildActivityStructure> GetByIds(IList<Guid> ids);
        IList<ChildActivityStructure> GetByIds(IList<int> childActivities);
    }
}
