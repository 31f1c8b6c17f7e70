// Stand-in for SharpMap.Converters.WellKnownText (SharpMap 1.x); WKT is read by NetTopologySuite. Own code, only the members the client calls.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

namespace SharpMap.Converters.WellKnownText
{
    public static class GeometryFromWKT
    {
        public static Geometry Parse(string wellKnownText)
        {
            return new WKTReader().Read(wellKnownText);
        }
    }

    public static class SpatialReference
    {
        /// <summary>The (SRID, WKT) pairs of SpatialRefSys.xml beside the assembly; none when the file is absent.</summary>
        public static IEnumerable<KeyValuePair<int, string>> GetAllReferenceSystems()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(SpatialReference).Assembly.Location), "SpatialRefSys.xml");
            if (!File.Exists(file)) yield break;
            foreach (var rs in XDocument.Load(file).Root.Elements("ReferenceSystem"))
                yield return new KeyValuePair<int, string>((int)rs.Element("SRID"), (string)rs.Element("WKT"));
        }
    }
}
