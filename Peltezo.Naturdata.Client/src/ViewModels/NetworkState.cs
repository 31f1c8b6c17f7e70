/*
 * Five string constants naming map display states, kept as strings rather than an enum. None is
 * the empty one.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    public static class NetworkState
    {
        public const string None = "";
        public const string Local = "Låst kort";
        public const string DAI = "Online beskyttede naturtyper";
        public const string Online = "Online kortvisning";
        public const string Offline = "Offline kortvisning";
    }
}
