/*
 * Mutable data holder linking a location id to a main area, with a name, type, optional usage type
 * and percentage overlap.
 */
namespace Peltezo.Naturdata.Domain.Domain
{
    public class LocationMainArea
    {
        public int LocationId { get; set; }
        public int MainAreaId { get; set; }
        public string Name { get; set; }
        public double PercentageOverlap { get; set; }
        public int Type { get; set; }
        public int? UsageType { get; set; }
    }
}
