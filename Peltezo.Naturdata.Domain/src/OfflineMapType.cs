/*
 * Offline map kinds numbered from one, so zero has no name.
 */
namespace Peltezo.Naturdata.Domain
{
    public enum OfflineMapType
    {
        Base = 1,
        Orto = 2,
        Tile1km = 3,
        Tile250m = 4,
        OrderOfGreatCrested = 5
    }
}
