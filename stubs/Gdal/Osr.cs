// Stand-in for GDAL's C# bindings, OSGeo.OSR (osr_csharp): spatial references by EPSG code and transformations between them,
// built with ProjNET's coordinate system factory; own code, only the members the client calls.
using System;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace OSGeo.OSR
{
    public class SpatialReference : IDisposable
    {
        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        public SpatialReference(string wkt)
        {
            if (!string.IsNullOrEmpty(wkt)) CoordinateSystem = Factory.CreateFromWkt(wkt);
        }

        internal CoordinateSystem CoordinateSystem { get; private set; }

        /// <summary>Supports ETRS89/UTM 32N (25832), WGS 84 (4326), WGS 72 (4322), WGS 84/UTM 32N (32632) and Web Mercator (3857).</summary>
        public int ImportFromEPSG(int code)
        {
            switch (code)
            {
                case 4326: CoordinateSystem = GeographicCoordinateSystem.WGS84; break;
                case 3857: CoordinateSystem = ProjectedCoordinateSystem.WebMercator; break;
                case 32632: CoordinateSystem = ProjectedCoordinateSystem.WGS84_UTM(32, true); break;
                case 4322: CoordinateSystem = Factory.CreateFromWkt(Geogcs("WGS 72", "WGS_1972", "WGS 72", 6378135, 298.26, "0,0,4.5,0,0,0.554,0.2263", 4322)); break;
                case 25832:
                    var etrs89 = Geogcs("ETRS89", "European_Terrestrial_Reference_System_1989", "GRS 1980", 6378137, 298.257222101, "0,0,0,0,0,0,0", 4258);
                    CoordinateSystem = Factory.CreateFromWkt(string.Format(CultureInfo.InvariantCulture,
                        "PROJCS[\"ETRS89 / UTM zone 32N\",{0},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",9],"
                        + "PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1],AUTHORITY[\"EPSG\",\"25832\"]]", etrs89));
                    break;
                // GDAL looks up any EPSG code in its database, but here any code other than these
                // five throws.
                default: throw new ApplicationException("Unsupported EPSG code: " + code);
            }
            return 0;
        }

        private static string Geogcs(string name, string datum, string spheroid, double a, double invFlattening, string toWgs84, int code)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "GEOGCS[\"{0}\",DATUM[\"{1}\",SPHEROID[\"{2}\",{3},{4}],TOWGS84[{5}]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433],AUTHORITY[\"EPSG\",\"{6}\"]]",
                name, datum, spheroid, a, invFlattening, toWgs84, code);
        }

        public void Dispose() { }
    }

    public class CoordinateTransformation : IDisposable
    {
        public CoordinateTransformation(SpatialReference src, SpatialReference dst)
        {
            MathTransform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(src.CoordinateSystem, dst.CoordinateSystem).MathTransform;
        }

        internal MathTransform MathTransform { get; private set; }

        public void Dispose() { }
    }
}
