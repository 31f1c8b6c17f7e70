/*
 * Export text for one activity type. Each section pairs a column list with rows, where each row is
 * a list of strings, and there are sections for activities, documents, species and change logs.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.ApiContracts.Exports
{
    public class ActivityTextData
    {
        public int ActivityTypeId { get; set; }
        public string ActivityTypeName { get; set; }
        public List<ExportColumn> ActivityColumns { get; set; }
        public List<List<string>> Activities { get; set; }
        public List<ExportColumn> DocumentColumns { get; set; }
        public List<List<string>> Documents { get; set; }
        public List<ExportColumn> SpeciesColumns { get; set; }
        public List<List<string>> Species { get; set; }
        public List<ExportColumn> ChangeLogColumns { get; set; }
        public List<List<string>> ChangeLogs { get; set; }
    }
}
