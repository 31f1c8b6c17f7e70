/*
 * Exports activity structures to a named file, imports from one, or returns the activities read
 * from a file.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Services
{
    public interface IImportExportActivityService
    {
        void ExportActivities(IEnumerable<ActivityStructure> activityStructures, string filename);
        void ImportActivities(string filename);
        IEnumerable<ActivityStructure> GetImportingActivities(string filename);
    }
}
