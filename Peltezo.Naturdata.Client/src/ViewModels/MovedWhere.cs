namespace Peltezo.Naturdata.Client.ViewModels
{
    /// <summary>
    /// Where the species chosen in a species registration are moved to (SpeciesMovedEventData.Where);
    /// the values are the CommandParameter strings of the move buttons in the activity view.
    /// </summary>
    public static class MovedWhere
    {
        public const int MainSelectReg = 0;
        public const int OneSubReg = 1;
        public const int TwoSpeciesRegSetReg = 2;
        public const int SubSelectReg = 3;
        public const int ThreeRegs = 12;
    }
}
