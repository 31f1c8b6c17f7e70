/*
 * Registration entity for a sub-activity that records a code identifier, copying the code,
 * registration definition and registration identifiers from a CodeRegStructure; a null structure
 * throws.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class CodeReg : RegEntity
    {
        public int CodeIdentifier { get; private set; }

        internal CodeReg(Guid id, CodeRegStructure codeRegStructure, SubActivity subActivity)
            : base(id, subActivity)
        {
            if (codeRegStructure == null)
            {
                throw new ArgumentNullException("codeRegStructure");
            }

            CodeIdentifier = codeRegStructure.CodeIdentifier;
            RegDefinitionIdentifier = codeRegStructure.RegDefinitionIdentifier;
            RegIdentifier = codeRegStructure.RegIdentifier;
        }

        /// <summary>
        /// When the other registration has a nonzero RegIdentifier, equality needs both
        /// CodeIdentifier and RegIdentifier to match. GetHashCode XORs the same two values, so
        /// equal registrations hash alike. With RegIdentifier 0, base entity equality applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as CodeReg;
            if (o != null && o.RegIdentifier != 0)
            {
                return this.CodeIdentifier == o.CodeIdentifier && this.RegIdentifier == o.RegIdentifier;
            }
            return base.Equals(obj);   // use entity equals if regidentifier = 0 (for local only)
        }

        public override int GetHashCode()
        {
            if (this.RegIdentifier != 0)
            {
                return this.CodeIdentifier.GetHashCode() ^ this.RegIdentifier.GetHashCode();
            }
            return base.GetHashCode();   // use entity equals if regidentifier = 0 (for local only)
        }
    }
}
