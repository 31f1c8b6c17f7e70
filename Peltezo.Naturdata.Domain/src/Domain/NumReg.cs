using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class NumReg : RegEntity
    {
        internal NumReg(Guid id, NumRegStructure numRegStructure, SubActivity subActivity, RegDefinitionStructure regDef)
            : base(id, subActivity)
        {
            if (numRegStructure == null) throw new ArgumentNullException("numRegStructure");

            Value = numRegStructure.Value;
            RegDefinitionIdentifier = numRegStructure.RegDefinitionIdentifier;
            RegIdentifier = numRegStructure.RegIdentifier;
        }

        public double? Value { get; private set; }

        /// <summary>
        /// The value checked against the definition's min and max measure; an empty value counts as 0.
        /// </summary>
        public double ValueProposition
        {
            get { return Value ?? 0D; }
        }
    }
}
