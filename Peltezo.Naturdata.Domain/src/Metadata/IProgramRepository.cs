/*
 * Programs, read all at once or by id, plus the active children of a parent and a boolean check
 * for whether any active child exists.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Metadata
{
    public interface IProgramRepository : IMetadataDbRepository<ProgramStructure>
    {
        List<ProgramStructure> GetAll();
        ProgramStructure GetBy(int id);
        List<ProgramStructure> GetActiveChildren(int parentId);
        bool DoesActiveChildExist(int parentId);
    }
}
