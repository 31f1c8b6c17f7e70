/*
 * Builds the service paths as plain strings, with query values added by concatenation. Paths nest,
 * so the document paths reuse GetDocuments and the paged main area path reuses the shorter one.
 * Booleans are lowered to "true" or "false", and only the free-text fromAt value is escaped,
 * because the other values are numbers or lowered booleans.
 */
using Peltezo.Naturdata.Domain.ApiContracts.Exports;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Paths of the REST service, relative to the api:baseUrl setting (WSTaskBase resolves them).
    /// </summary>
    public static class ApiUrls
    {
        public static string GetCurrentUser() { return "users/current"; }

        public static string GetActivityById(int id) { return "activities/" + id; }

        public static string CreateActivity() { return "activities"; }

        public static string UpdateActivity(int id) { return "activities/" + id; }

        public static string DeleteActivity(int id) { return "activities/" + id; }

        public static string UpdateActivityStatus(int id) { return "activities/" + id + "/status"; }

        public static string SearchActivities() { return "activities/search"; }

        public static string SearchActivityTreeNodes() { return "activities/tree"; }

        public static string ExportActivityTables() { return "activities/export"; }

        public static string ExportSpeciesTables() { return "activities/export/species"; }

        /// <summary>
        /// Concatenating the enum appends its member name, not its number.
        /// </summary>
        public static string ExportGeometry(ExportGeomFormat format) { return "activities/export/geometry/" + format; }

        public static string GetDocuments(int activityId) { return "activities/" + activityId + "/documents"; }

        /// <summary>
        /// Builds on GetDocuments, so activity 7 and document 3 give
        /// "activities/7/documents/3/content".
        /// </summary>
        public static string GetDocumentContent(int activityId, int documentId) { return GetDocuments(activityId) + "/" + documentId + "/content"; }

        public static string CreateDocument(int activityId) { return GetDocuments(activityId); }

        public static string UpdateDocument(int activityId, int documentId) { return GetDocuments(activityId) + "/" + documentId; }

        /// <summary>
        /// bool.ToString gives "True" or "False", lowered here, so false gives
        /// "inventors?includeEnded=false".
        /// </summary>
        public static string GetInventors(bool includeEnded) { return "inventors?includeEnded=" + includeEnded.ToString().ToLowerInvariant(); }

        public static string CreateInventor() { return "inventors"; }

        public static string UpdateInventor(int id) { return "inventors/" + id; }

        public static string DeleteInventor(int id) { return "inventors/" + id; }

        public static string GetMainAreas(int authorityId, bool includeShape)
        {
            return "mainareas?authorityId=" + authorityId + "&includeShape=" + includeShape.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Adds paging to the base path, so (12, 2, true, false) gives
        /// "mainareas?authorityId=12&amp;includeShape=false&amp;page=2&amp;onlyOwn=true".
        /// </summary>
        public static string GetMainAreas(int authorityId, int page, bool isOnlyOwn, bool includeShape)
        {
            return GetMainAreas(authorityId, includeShape) + "&page=" + page + "&onlyOwn=" + isOnlyOwn.ToString().ToLowerInvariant();
        }

        public static string CreateMainArea() { return "mainareas"; }

        public static string UpdateMainArea(int id) { return "mainareas/" + id; }

        public static string DeleteMainArea(int id) { return "mainareas/" + id; }

        public static string SearchLocations(int skip, int take, int authorityId, string fromAt, bool includeTotal)
        {
            // fromAt is escaped because it is free text, and a null value becomes an empty string,
            // giving "&fromAt=&includeTotal=...".
            return "locations?skip=" + skip + "&take=" + take + "&authorityId=" + authorityId + "&fromAt=" + System.Uri.EscapeDataString(fromAt ?? "") + "&includeTotal=" + includeTotal.ToString().ToLowerInvariant();
        }
    }
}
