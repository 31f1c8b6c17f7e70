/*
 * Four string constants naming location layer choices. None is the empty one.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public static class LocationLayerType
    {
        public const string None = "";
        public const string Orto = "Ortokort";
        public const string Base = "Basiskort";
        public const string Ingen = "Ingen kort";
    }
}
