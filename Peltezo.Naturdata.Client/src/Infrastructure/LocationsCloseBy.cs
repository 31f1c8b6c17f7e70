/*
 * Plain data holder for a nearby location: its category, its name, and a distance with its unit,
 * all kept as strings.
 */
namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class LocationsCloseBy
    {
        public string Category { get; set; }
        public string DistanceUnit { get; set; }
        public string Distance { get; set; }
        public string LocationName { get; set; }
    }
}
