/*
 * Documents of one activity, selected by its integer activity id.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ReadModelFacades
{
    public interface IDocumentReadModelFacade
    {
        IEnumerable<DocumentStructure> GetByActivityId(int activityId);
    }
}
