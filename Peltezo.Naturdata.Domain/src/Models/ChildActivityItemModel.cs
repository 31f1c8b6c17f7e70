/*
 * Carries one child activity's row data as plain settable properties with no logic, keyed to its
 * parent by ParentActivityId and holding program, date, status and local state.
 */
namespace Peltezo.Naturdata.Domain.Models
{
    using System;

    public class ChildActivityItemModel
    {
        public int ParentActivityId { get; set; }
        public int ActivityId { get; set; }
        public string ParentProgramName { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public DateTime StartDate { get; set; }
        public string StatusName { get; set; }
        public string LocationName { get; set; }
        public int StatusId { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// Nullable, unlike LocalActivityId, so it may be unset.
        /// </summary>
        public Guid? LocalChildActivityId { get; set; }

        public Guid LocalActivityId { get; set; }

        public LocalActivityStatus LocalStatus { get; set; }

        public bool LastCommitError { get; set; }
    }
}
