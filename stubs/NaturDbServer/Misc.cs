// Stand-in of the remote server's geometry handling (WKT envelopes, GML), client update files and blank map tiles.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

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

	public static bool Intersects(string a, string b)
	{
		var (x, y) = (Envelope(a), Envelope(b));
		return x != null && y != null && x[0] <= y[2] && y[0] <= x[2] && x[1] <= y[3] && y[1] <= x[3];
	}

	public static string ToGml(string wkt) =>
		"<gml:MultiPoint><gml:coordinates>" + string.Join(" ", Points(wkt).Select(p => p[0].ToString(CultureInfo.InvariantCulture) + "," + p[1].ToString(CultureInfo.InvariantCulture))) + "</gml:coordinates></gml:MultiPoint>";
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
