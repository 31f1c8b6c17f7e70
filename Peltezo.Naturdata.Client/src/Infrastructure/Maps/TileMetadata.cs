/*
 * One name/value pair, shaped like a row of the metadata table in the tile file.
 */
namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public class TileMetadata
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
