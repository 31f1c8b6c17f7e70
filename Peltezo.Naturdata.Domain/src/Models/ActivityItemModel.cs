/*
 * Carries one activity's row data for display as plain settable properties with no logic: ids,
 * program, authority, start date, location, inventors, status, document count, species and nature
 * type names, and local state.
 */
namespace Peltezo.Naturdata.Domain.Models
{
    using System;
    using System.Collections.Generic;

    public class ActivityItemModel
    {
        public Guid Id { get; set; }
        public int ActivityId { get; set; }
        public string ParentProgramName { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public int AuthorityId { get; set; }

        /// <summary>
        /// Both list properties start null because nothing here creates them, so callers must set
        /// them before use.
        /// </summary>
        public List<int> MainAreaIds { get; set; }
        public string AuthorityName { get; set; }
        public DateTime StartDate { get; set; }
        public string LocationName { get; set; }
        public List<int> InventorIds { get; set; }
        public string InventorNames { get; set; }
        public int StatusId { get; set; }
        public string StatusName { get; set; }
        public bool? IsAlternative { get; set; }

        public bool IsCompleted { get; set; }
        public int NumberOfDocuments { get; set; }

        public string SpeciesNames { get; set; }
        public string NatureTypeNames { get; set; }
        
        public bool LastCommitError { get; set; }

        public LocalActivityStatus LocalStatus { get; set; }
    }
}
