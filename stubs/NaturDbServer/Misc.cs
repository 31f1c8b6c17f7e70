// Stand-in of the remote server's geometry handling (WKT envelopes, WKT read with NetTopologySuite, SRIDs transformed with ProjNET), client
// update files and blank map tiles.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace NaturDbServer;

public static class Wkt
{
	static List<double[]> Points(string wkt) => string.IsNullOrWhiteSpace(wkt) ? new()
		: Regex.Matches(wkt, @"(-?[\d.]+(?:[eE][-+]?\d+)?)\s+(-?[\d.]+(?:[eE][-+]?\d+)?)")
			.Select(m => new[] { double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) }).ToList();

	public static double[] Envelope(string wkt)
	{
		var p = Points(wkt);
		return p.Count == 0 ? null : new[] { p.Min(x => x[0]), p.Min(x => x[1]), p.Max(x => x[0]), p.Max(x => x[1]) };
	}

	// EPSG 25832 (ETRS89 / UTM zone 32N), the SRID of the activities' shapes, as a shapefile's .prj names it
	public const string Prj = "PROJCS[\"ETRS_1989_UTM_Zone_32N\",GEOGCS[\"GCS_ETRS_1989\",DATUM[\"D_ETRS_1989\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],"
		+ "PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],"
		+ "PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",9.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";

	static readonly Dictionary<int, CoordinateSystem> Systems = new() { [4326] = GeographicCoordinateSystem.WGS84, [25832] = new CoordinateSystemFactory().CreateFromWkt(Prj) };

	// the shape given in srid (0: the activities' SRID), in EPSG 25832
	public static Geometry Read(string wkt, int srid = 0)
	{
		var g = string.IsNullOrWhiteSpace(wkt) ? null : new WKTReader().Read(wkt);
		if (g == null || srid is 0 or 25832) return g;
		var t = new CoordinateTransformationFactory().CreateFromCoordinateSystems(Systems[srid], Systems[25832]).MathTransform;
		return new GeometryEditor().Edit(g, new GeometryEditor.CoordinateSequenceOperation((seq, _) =>
		{
			for (var i = 0; i < seq.Count; i++)
			{
				double x = seq.GetX(i), y = seq.GetY(i);
				t.Transform(ref x, ref y);
				seq.SetX(i, x);
				seq.SetY(i, y);
			}
			return seq;
		}));
	}

	public static bool Intersects(string a, string b) => Read(a) is { } x && Read(b) is { } y && x.Intersects(y);
}

public static class Update
{
	// <dir>/version.txt and the files of <dir>/Client, zipped on request (dir: --update or Seed/Update)
	public static string Version(string dir) => File.ReadAllText(Path.Combine(dir, "version.txt")).Trim();

	public static byte[] Package(string updateDir)
	{
		var dir = Path.Combine(updateDir, "Client");
		using var ms = new MemoryStream();
		using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				zip.CreateEntryFromFile(f, Path.GetRelativePath(dir, f).Replace('\\', '/'));
		return ms.ToArray();
	}
}

public static class Tiles
{
	public static byte[] Blank(int size)
	{
		var raw = new byte[size * (size * 4 + 1)];
		using var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		var header = new byte[13];
		BigEndian(header, 0, size);
		BigEndian(header, 4, size);
		header[8] = 8;
		header[9] = 6;
		Chunk(png, "IHDR", header);
		using (var z = new MemoryStream())
		{
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
			Chunk(png, "IDAT", z.ToArray());
		}
		Chunk(png, "IEND", Array.Empty<byte>());
		return png.ToArray();
	}

	static void BigEndian(byte[] b, int at, int v)
	{
		b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		var buf = new byte[data.Length + 12];
		BigEndian(buf, 0, data.Length);
		Encoding.ASCII.GetBytes(type).CopyTo(buf, 4);
		data.CopyTo(buf, 8);
		uint crc = 0xFFFFFFFF;
		for (var i = 4; i < data.Length + 8; i++)
		{
			crc ^= buf[i];
			for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
		}
		BigEndian(buf, data.Length + 8, (int)~crc);
		s.Write(buf);
	}
}
