/*
 * Entity for one species registration of a sub activity, copied once from its structure into
 * read-only properties after a null check.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class SpeciesReg : RegEntity
    {
        internal SpeciesReg(Guid id, SpeciesRegStructure speciesRegStructure, SubActivity subActivity)
            : base(id, subActivity)
        {
            if (speciesRegStructure == null) throw new ArgumentNullException("speciesRegStructure");

            SpeciesIdentifier = speciesRegStructure.SpeciesIdentifier;
            // Only the registration type passes through ZeroAsNull: 0 becomes null, while 5 and
            // null stay as they are. The frequency and area fields are copied unchanged, so a 0
            // there stays 0.
            SpeciesRegTypeIdentifier = speciesRegStructure.SpeciesRegTypeIdentifier.ZeroAsNull();
            FrequencyOfMeasure = speciesRegStructure.FrequencyOfMeasure;
            FrequencyCode = speciesRegStructure.FrequencyCode;
            AreaCodeIdentifier = speciesRegStructure.AreaCodeIdentifier;
            TemporaryIncompleted = speciesRegStructure.TemporaryIncompleted;
            RegDefinitionIdentifier = speciesRegStructure.RegDefinitionIdentifier;
            RegIdentifier = speciesRegStructure.RegIdentifier;
        }

        public int SpeciesIdentifier { get; private set; }
        public int? SpeciesRegTypeIdentifier { get; private set; }
        public int? FrequencyOfMeasure { get; private set; }
        public int? FrequencyCode { get; private set; }
        public int? AreaCodeIdentifier { get; private set; }
        public bool TemporaryIncompleted { get; private set; }
    }
}
