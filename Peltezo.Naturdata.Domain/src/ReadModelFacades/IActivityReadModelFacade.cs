/*
 * Read-side activity queries addressed by Guid or by int serverId, with single and batch
 * overloads. Search returns ActivityStructure values while SearchCore returns ActivityItemModel
 * values from the same criterion, and child activities are fetched by parent Guids.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Models;

namespace Peltezo.Naturdata.Domain.ReadModelFacades
{
    public interface IActivityReadModelFacade
    {
        ActivityStructure GetById(Guid id);
        ActivityStructure GetById(int serverId);
        IEnumerable<ActivityStructure> GetByIds(IEnumerable<Guid> ids);
        IEnumerable<ActivityStructure> GetByIds(IEnumerable<int> serverIds);
        IEnumerable<ActivityStructure> Search(SearchActivityOnViewCriterion criterion);
        IEnumerable<ActivityItemModel> SearchCore(SearchActivityOnViewCriterion criterion);
        IEnumerable<ChildActivityItemModel> GetChildActivities(IEnumerable<Guid> parentIds);
        bool Exists(int id);
        /// <summary>
        /// Existence checks take int ids only, with no Guid overloads.
        /// </summary>
        bool Exists(IEnumerable<int> ids);
    }
}
