/*
 * Adds two program id constants to the shared partial SpecialValues class.
 */
namespace Peltezo.Naturdata.Domain
{
    public static partial class SpecialValues
    {
        public const int BesigtigelserProgramId = 510;
        public const int BesigtigelserParentProgramId = 3;
    }
}
