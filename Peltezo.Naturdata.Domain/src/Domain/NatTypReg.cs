/*
 * Entity for one NatTypRegStructure of a sub activity, copied once into read-only properties. The
 * base constructor checks the sub activity before this one checks the structure.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class NatTypReg : RegEntity
    {
        internal NatTypReg(Guid id, NatTypRegStructure natTypRegStructure, SubActivity subActivity)
            : base(id, subActivity)
        {
            if (natTypRegStructure == null) throw new ArgumentNullException("natTypRegStructure");

            NaturTypeIdentifier = natTypRegStructure.NaturTypeIdentifier;
            HabitatsPercentageOfCover = natTypRegStructure.HabitatsPercentageOfCover;
            RegDefinitionIdentifier = natTypRegStructure.RegDefinitionIdentifier;
            RegIdentifier = natTypRegStructure.RegIdentifier;
        }

        public int NaturTypeIdentifier { get; private set; }

        public int HabitatsPercentageOfCover { get; private set; }
    }
}
