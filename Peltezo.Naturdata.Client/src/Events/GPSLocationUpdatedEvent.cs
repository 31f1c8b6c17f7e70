/*
 * Prism event publishing a GeoAPI Coordinate, with a static Current property holding one shared
 * coordinate.
 */
using NetTopologySuite.Geometries;
using Microsoft.Practices.Prism.Events;

namespace Peltezo.Naturdata.Client.Events
{
    public class GPSLocationUpdatedEvent : CompositePresentationEvent<Coordinate>
    {

        public static Coordinate Current { get; set; }
    }
}
