/*
 * Plain entity for one BSACS calculation on an activity: a Guid entity id, an Identifier, the
 * calculation time, three nullable indices and nullable species counts, all publicly settable.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class ActivityBSACS : Entity<Guid>
    {
        public ActivityBSACS(Guid id) : base(id)
        {
        }

        public int Identifier { get; set; }
        public DateTime CalculatedAt { get; set; }
        public double? BiologicalStatusIndex { get; set; }
        public double? StructuralIndex { get; set; }
        public double? SpeciesIndex { get; set; }
        public int? TotalSpecies { get; set; }
        public int? ProblemSpecies { get; set; }
        public int? SensitiveSpecies { get; set; }
        public int? HighlySensitiveSpecies { get; set; }
        public int? TotalIndicatorSpecies { get; set; }
    }
}
