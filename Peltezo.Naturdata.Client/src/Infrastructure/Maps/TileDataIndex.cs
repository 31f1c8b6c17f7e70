/*
 * One tile row: position, image bytes and string id. CreateId builds the id as level-column-row,
 * so 5, 10, 3 gives "5-10-3".
 */
namespace Peltezo.Naturdata.Client.Infrastructure.Maps
{
    public class TileDataIndex 
    {
        public string Id { get; set; }

        public int Level { get; set; }

        public int Column { get; set; }

        public int Row { get; set; }

        public byte[] Data { get; set; }

        public string CreateId()
        {
            return $"{Level}-{Column}-{Row}";
        }
    }
}
