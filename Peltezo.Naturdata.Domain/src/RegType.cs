/*
 * Special code and code-list id constants, and the registration type enum, whose alias names share
 * values with the base members.
 */
namespace Peltezo.Naturdata.Domain
{
    public static partial class SpecialValues
    {
        public const int Reg16PointsAreaCodeListId = 173;

        /// <summary>
        /// True and false each have two distinct code values, so a single comparison against one
        /// constant matches only half of them.
        /// </summary>
        public const int TrueCode1 = 1001;
        public const int TrueCode2 = 4078001;

        public const int FalseCode1 = 1002;
        public const int FalseCode2 = 4078002;

        public const int YesNoCodeList1 = 101;
        public const int YesNoCodeList2 = 40780;
    }

    /// <summary>
    /// Numbered from zero with Group as 7; the aliases compare equal to their base members, so
    /// RegType.Num == RegType.NumReg.
    /// </summary>
    public enum RegType
    {
        Label = 0,
        NumReg = 1,
        KodeReg = 2,
        TxtReg = 3,
        ArtReg = 4,
        NatTypReg = 5,
        StedReg = 6,
        Group = 7,
        Num = NumReg,
        CodeList = KodeReg,
        Txt = TxtReg,
        Species = ArtReg,
        Naturtype = NatTypReg
    }
}
