/*
 * Defines a text registration owned by a SubActivity. It copies the text, definition identifier
 * and reg identifier from a TextRegStructure, storing null or empty text as string.Empty. Equality
 * and hashing use RegIdentifier when it is non-zero and otherwise fall back to the base class.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class TextReg : RegEntity
    {
        /// <summary>
        /// No length limit is applied here; SubActivity.AddTextReg enforces the 2000-character cap
        /// when the reg is added.
        /// </summary>
        internal TextReg(Guid id, TextRegStructure textRegStructure, SubActivity subActivity, RegDefinitionStructure regDef)
            : base(id, subActivity)
        {
            if (textRegStructure == null) throw new ArgumentNullException("textRegStructure");

            ValueText = String.IsNullOrEmpty(textRegStructure.ValueText) ? string.Empty : textRegStructure.ValueText;
            RegDefinitionIdentifier = textRegStructure.RegDefinitionIdentifier;
            RegIdentifier = textRegStructure.RegIdentifier;
        }

        #region Domain Properties

        public string ValueText { get; private set; }

        #endregion

        #region Equals / GetHashCode

        public override bool Equals(object obj)
        {
            // Only other's RegIdentifier is tested for 0, so two regs with RegIdentifier 12 are
            // equal even as different objects. GetHashCode follows the same rule.
            var other = obj as TextReg;

            // If possible, equality is decided by Id comparison
            if (other != null && other.RegIdentifier != 0)
                return RegIdentifier == other.RegIdentifier;

            // Otherwise fallback to reference comparison
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // If possible, Id is used as the hashcode
            if (RegIdentifier != 0)
                return RegIdentifier.GetHashCode();

            // Otherwise fallback to reference based hashcode
            return base.GetHashCode();
        }

        #endregion
    }
}
