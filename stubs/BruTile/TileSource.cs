// Stand-in for BruTile's tile source interfaces (BruTile 1.x/2.x); own code, the members a tile layer needs.
namespace BruTile
{
    public interface ITileSource
    {
        ITileSchema Schema { get; }

        /// <summary>The encoded image of the tile, or null when there is none.</summary>
        byte[] GetTile(TileInfo tileInfo);
    }
}
