/*
 * Aggregate holding a reference to an activity's parent: stored and local activity ids, program id
 * and name, and an optional location, all copied from a ParentActivityStructure.
 */
using System;
using Peltezo.Naturdata.Domain.Domain.Location;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class ParentActivity : AggregateRoot
    {
        internal ParentActivity(Guid aggregateRootId, ParentActivityStructure parentActivityStructure) : base(aggregateRootId)
        {
            ActivityId = parentActivityStructure.ActivityId;
            ProgramId = parentActivityStructure.ProgramId;
            ProgramName = parentActivityStructure.ProgramName;
            LocalActivityId = parentActivityStructure.LocalActivityId;
            // The location is built only when the structure has one; otherwise Location stays
            // null.
            Location = parentActivityStructure.Location == null ? null : new Location.Location(parentActivityStructure.Location.ID.ThisOrNew(), parentActivityStructure.Location);
        }

        public int? ActivityId { get; set; }
        public int? ProgramId { get; set; }
        public string ProgramName { get; set; }
        public Guid LocalActivityId { get; set; }
        public Location.Location Location { get; set; }
    }
}
