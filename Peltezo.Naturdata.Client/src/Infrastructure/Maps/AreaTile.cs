/*
 * Links an area, by AreaId, to one tile, by TileId.
 */
namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public class AreaTile
    {
        public int AreaId { get; set; }

        public string TileId { get; set; }
    }
}
