using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.Domain
{
    public static class RequiredParameter
    {
        private static readonly string[] ObjectNames =
        {
            "Programs", "Inventors", "Codes", "NatureTypes", "Species", "Taxonomies", "Authorities", "Statuses",
            "ActivityDefinitions", "VisibleByStatuses", "VisibleByValues", "MainAreas", "Regions", "Purposes", "ActionRoles", "Locations"
        };

        /// <summary>
        /// One entry per metadata object the client keeps locally (the names MetadataTasksBuilder resolves).
        /// </summary>
        public static List<ClientMetadata> GetDefaultMetadataList()
        {
            return ObjectNames.Select(n => new ClientMetadata { ObjectName = n }).ToList();
        }
    }
}
