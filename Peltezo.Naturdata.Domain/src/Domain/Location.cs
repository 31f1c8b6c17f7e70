/*
 * Location aggregate built from a LocationStructure: it copies the identifier, the geometry fields
 * and the main areas. Later, callers can replace the geometry through ChangeLocationInformation or
 * the whole main-area list through UpdateMainAreas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peltezo.Naturdata.Domain.Domain.Location
{
    public class Location : AggregateRoot
    {
        private readonly List<LocationMainArea> _mainAreas = new List<LocationMainArea>();

        public Location(Guid id, LocationStructure locationStructure) : base(id)
        {
            if (locationStructure == null) throw new ArgumentNullException("locationStructure");

            Identifier = locationStructure.Identifier;
            ChangeLocationInformation(locationStructure.ObjectId, locationStructure.Name, locationStructure.ShapeWkt, locationStructure.SRId, locationStructure.GeomType);
            // This call must come after Identifier is set, because each LocationMainArea copies
            // LocationId from Identifier.
            UpdateMainAreas(locationStructure.MainAreas);
        }

        public int Identifier { get; private set; }
        public Guid ObjectId { get; private set; }
        public string Name { get; private set; }
        public string ShapeWkt { get; private set; }
        public int SRId { get; private set; }
        public int GeomType { get; private set; }
        public IEnumerable<LocationMainArea> MainAreas { get { return _mainAreas; } }

        public void ChangeLocationInformation(Guid objectId, string name, string shapeWkt, int srid, int geomType)
        {
            ObjectId = objectId;
            Name = name;
            ShapeWkt = shapeWkt;
            SRId = srid;
            GeomType = geomType;
        }

        public void UpdateMainAreas(List<LocationMainAreaStructure> mainAreas)
        {
            // The list is replaced, not merged. A null argument leaves the location with no main
            // areas at all.
            _mainAreas.Clear();
            if (mainAreas == null)
                return;
            _mainAreas.AddRange(mainAreas.Select(m => new LocationMainArea { LocationId = Identifier, MainAreaId = m.MainAreaId, Name = m.Name, UsageType = m.UsageType }));
        }
    }
}
