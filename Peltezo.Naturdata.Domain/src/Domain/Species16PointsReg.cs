/*
 * Registration entity for one species on a sub-activity. It holds the structure's point list, the
 * species identifier, an optional registration type, a sort order and a temporary-incomplete flag,
 * and a null structure throws.
 */
using System;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Species16PointsReg : RegEntity
    {
        public List<RegPoint> Points { get; private set; }
        public int SpeciesIdentifier { get; private set; }
        public bool TemporaryIncompleted { get; private set; }
        public int? SpeciesRegTypeIdentifier { get; private set; }
        public int? SortOrder { get; private set; }

        internal Species16PointsReg(Guid id, Species16PointsRegStructure speciesRegStructure, SubActivity subActivity) : base(id, subActivity)
        {
            if (speciesRegStructure == null)
            {
                throw new ArgumentNullException("speciesRegStructure");
            }

            // The list returned by AllPoints is stored as is, without copying here.
            Points = speciesRegStructure.AllPoints;
            SpeciesIdentifier = speciesRegStructure.SpeciesIdentifier;
            SpeciesRegTypeIdentifier = speciesRegStructure.SpeciesRegTypeIdentifier.ZeroAsNull();
            RegDefinitionIdentifier = speciesRegStructure.RegDefinitionIdentifier;
            RegIdentifier = speciesRegStructure.RegIdentifier;
            TemporaryIncompleted = speciesRegStructure.TemporaryIncompleted;
            SortOrder = speciesRegStructure.SortOrder;
        }

        /// <summary>
        /// When the other registration has a nonzero RegIdentifier, equality needs both
        /// SpeciesIdentifier and RegIdentifier to match. GetHashCode XORs the same two values, so
        /// equal objects hash alike. With RegIdentifier 0, base entity equality applies, so two
        /// local registrations of one species are distinct.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as Species16PointsReg;
            if (o != null && o.RegIdentifier != 0)
            {
                return this.SpeciesIdentifier == o.SpeciesIdentifier && this.RegIdentifier == o.RegIdentifier;
            }
            return base.Equals(obj);   // use entity equals if regidentifier = 0 (for local only)
        }

        public override int GetHashCode()
        {
            if (this.RegIdentifier != 0)
            {
                return this.SpeciesIdentifier.GetHashCode() ^ this.RegIdentifier.GetHashCode();
            }
            return base.GetHashCode();   // use entity equals if regidentifier = 0 (for local only)
        }
    }
}
