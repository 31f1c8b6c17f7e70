namespace Peltezo.Naturdata.Domain
{
    public static partial class SpecialValues
    {
        // Registration 16 always has the first checked point as 001, the last one always as 016.
        public const int Reg16FirstPointCode = 1;
        public const int Reg16PointMax = 16;
    }
}
