// Stand-in of the remote NaturDb server's activity search, facet tree and exports, computed from the stored activities.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.GML2;

namespace NaturDbServer;

public static class Search
{
	static List<int> Ints(JsonObject q, string k) => (q[k] as JsonArray ?? new JsonArray()).Where(n => n != null).Select(Env.Int).ToList();

	static bool Has(JsonNode n, string text) => !string.IsNullOrEmpty(text) && (Env.Str(n) ?? "").Contains(text, StringComparison.OrdinalIgnoreCase);

	public static DateTime? Date(JsonNode n) => DateTime.TryParse(Env.Str(n), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : null;

	public static IEnumerable<JsonObject> Subs(JsonObject a, string regs) => Env.Objs(a["SubActivities"]).SelectMany(s => Env.Objs(s[regs]));

	public static List<JsonObject> Filter(Store s, JsonObject q)
	{
		IEnumerable<JsonObject> r = s.Activities.Values;
		void In(string key, Func<JsonObject, IEnumerable<int>> values)
		{
			var wanted = Ints(q, key);
			if (wanted.Count > 0) r = r.Where(a => values(a).Any(wanted.Contains)).ToList();
		}
		In("Ids", a => new[] { Env.Int(a["Id"]) });
		In("ProgramIds", a => new[] { Env.Int(a["ProgramId"]) });
		In("AuthorityIds", a => new[] { Env.Int(a["AuthorityId"]) });
		In("StatusIds", a => new[] { Env.Int(a["StatusId"]) });
		In("PurposeIds", a => new[] { Env.Int(a["PurposeId"]) });
		In("InventorIds", Store.InventorIdsOf);
		In("SpeciesIds", a => Subs(a, "SpeciesRegs").Select(x => Env.Int(x["SpeciesId"])));
		In("NatureTypeIds", a => Subs(a, "NatureTypeRegs").Select(x => Env.Int(x["NatureTypeId"])));
		In("MainAreaIds", a => Ints(q, "MainAreaIds").Where(m => Wkt.Intersects(Env.Str(s.Find("MainAreas", m)?["ShapeWkt"]), Env.Str(a["Location"]?["ShapeWkt"]))));
		var shapes = (q["ShapeWkts"] as JsonArray ?? new JsonArray()).Select(Env.Str).Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => Wkt.Read(w, Env.Int(q["ShapeSRId"]))).ToList();
		if (shapes.Count > 0) r = r.Where(a => Wkt.Read(Env.Str(a["Location"]?["ShapeWkt"])) is { } g && shapes.Any(g.Intersects)).ToList();
		var text = Env.Str(q["SearchText"]);
		if (!string.IsNullOrWhiteSpace(text))
			r = r.Where(a => Env.Str(a["Id"]) == text.Trim() || Has(a["NoteText"], text) || Has(a["JournalNumber"], text) || Has(a["ProgramName"], text) || Has(a["Location"]?["Name"], text)).ToList();
		if (!string.IsNullOrWhiteSpace(Env.Str(q["JournalNumber"]))) r = r.Where(a => Has(a["JournalNumber"], Env.Str(q["JournalNumber"]))).ToList();
		if (!string.IsNullOrWhiteSpace(Env.Str(q["LocationName"]))) r = r.Where(a => Has(a["Location"]?["Name"], Env.Str(q["LocationName"]))).ToList();
		if ((bool?)q["HasDocuments"] == true) r = r.Where(a => s.Docs.Values.Any(d => d.ActivityId == Env.Int(a["Id"]))).ToList();
		if (Date(q["DateFrom"]) is { } from) r = r.Where(a => Date(a["StartDateTime"]) >= from).ToList();
		if (Date(q["DateTo"]) is { } to) r = r.Where(a => Date(a["StartDateTime"]) <= to).ToList();
		if (Env.Int(q["StartYear"]) is > 0 and var year) r = r.Where(a => Date(a["StartDateTime"])?.Year == year).ToList();
		return r.OrderBy(a => Env.Int(a["Id"])).ToList();
	}

	public static List<JsonObject> Page(List<JsonObject> all, JsonObject q)
	{
		var take = Env.Int(q["Take"]);
		return all.Skip(Env.Int(q["Skip"])).Take(take > 0 ? take : int.MaxValue).ToList();
	}

	public static IResult Items(Store s, JsonObject q)
	{
		var all = Filter(s, q);
		return Env.Ok(Env.Page(Page(all, q).Select(a => (JsonNode)new JsonObject
		{
			["Id"] = Env.Int(a["Id"]), ["ProgramId"] = Env.Int(a["ProgramId"]), ["ProgramName"] = a["ProgramName"]?.DeepClone(),
			["ParentProgramName"] = s.Activities.TryGetValue(Env.Int(a["ParentId"]), out var p) ? p["ProgramName"]?.DeepClone() : null,
			["AuthorityId"] = Env.Int(a["AuthorityId"]), ["AuthorityName"] = s.NameOf("Authorities", Env.Int(a["AuthorityId"])),
			["StartDateTime"] = a["StartDateTime"]?.DeepClone(), ["JournalNumber"] = a["JournalNumber"]?.DeepClone(),
			["StatusId"] = Env.Int(a["StatusId"]), ["StatusName"] = s.NameOf("Statuses", Env.Int(a["StatusId"])),
			["Location"] = new JsonObject { ["Id"] = a["Location"]?["Id"]?.DeepClone(), ["Name"] = a["Location"]?["Name"]?.DeepClone() },
			["Inventors"] = Env.Arr(Store.InventorIdsOf(a).Select(i => s.Find("Inventors", i)).Where(i => i != null)
				.Select(i => (JsonNode)(Env.Str(i["FirstName"]) + " " + Env.Str(i["LastName"])).Trim())),
			["NoOfDocuments"] = s.Docs.Values.Count(d => d.ActivityId == Env.Int(a["Id"])),
			["SpeciesItems"] = Env.Arr(Subs(a, "SpeciesRegs").Select(x => Env.Int(x["SpeciesId"])).Distinct()
				.Select(id => (JsonNode)new JsonObject { ["Id"] = id, ["Name"] = s.NameOf("Species", id) }))
		}), all.Count));
	}

	// ActivityTreeNodeType values of the client: Program, ActivityType, Authority, Year
	const int ProgramNode = 0, AuthorityNode = 2, YearNode = 3;

	public static IResult Tree(Store s, JsonObject q)
	{
		var all = Filter(s, q);
		var facet = Env.Int(q["FacetType"]);
		IEnumerable<IGrouping<int, JsonObject>> groups = facet switch
		{
			2 => all.GroupBy(a => Env.Int(a["AuthorityId"])),
			3 => all.GroupBy(a => Date(a["StartDateTime"])?.Year ?? 0),
			_ => all.GroupBy(a => Env.Int(a["ProgramId"]))
		};
		return Env.Ok(Env.Page(groups.OrderBy(g => g.Key).Select(g => (JsonNode)new JsonObject
		{
			["Id"] = g.Key, ["Count"] = g.Count(), ["ChildNodes"] = null,
			["FacetType"] = facet switch { 2 => AuthorityNode, 3 => YearNode, _ => ProgramNode },
			["Name"] = facet switch { 2 => s.NameOf("Authorities", g.Key), 3 => g.Key.ToString(), _ => s.NameOf("Programs", g.Key) }
		}), null));
	}
}

public static class Export
{
	const string DateFormat = "yyyy-MM-dd";

	class Table
	{
		public readonly JsonObject Json;
		readonly List<string> _types = new();

		public Table(int id, string name, string group, params (string Header, string Type)[] columns)
		{
			Json = new JsonObject { ["Id"] = id, ["Name"] = name, ["GroupName"] = group, ["Columns"] = new JsonObject(), ["Rows"] = new JsonObject() };
			foreach (var (h, t) in columns)
			{
				var i = _types.Count;
				_types.Add(t);
				Json["Columns"]![i.ToString()] = new JsonObject { ["Index"] = i, ["Header"] = h, ["DataType"] = t, ["Format"] = t is "Date" or "DateTime" ? DateFormat : null };
			}
		}

		public void Add(params object[] values)
		{
			var rows = (JsonObject)Json["Rows"]!;
			var i = rows.Count;
			rows[i.ToString()] = new JsonObject
			{
				["Index"] = i,
				["Cells"] = Env.Arr(values.Select((v, c) => (JsonNode)new JsonObject
				{
					["Value"] = _types[c] is "Date" or "DateTime" && Search.Date(v as JsonNode) is { } d ? d.ToString(DateFormat, CultureInfo.InvariantCulture) : v?.ToString() ?? ""
				}))
			};
		}
	}

	// the activity type is the program the activity is registered under (its form definition is the program's)
	static (int Id, string Name) TypeOf(JsonObject a) => (Env.Int(a["ProgramId"]), Env.Str(a["ProgramName"]));

	public static IResult Activities(Store s, JsonObject q)
	{
		var all = Search.Filter(s, q);
		var tables = new JsonArray();
		foreach (var g in Search.Page(all, q).GroupBy(TypeOf))
		{
			var (id, name) = g.Key;
			var act = new Table(id, "Aktiviteter", name, ("AktivitetsID", "Number"), ("Program", "Text"), ("Myndighed", "Text"), ("Startdato", "Date"),
				("Slutdato", "Date"), ("Journalnummer", "Text"), ("Status", "Text"), ("Sted", "Text"), ("Inventører", "Text"), ("Bemærkning", "Text"));
			var docs = new Table(id, "Dokumenter", name, ("AktivitetsID", "Number"), ("DokumentID", "Number"), ("Titel", "Text"), ("Filnavn", "Text"), ("Beskrivelse", "Text"), ("Uploadet", "Date"));
			var species = new Table(id, "ArtReg", name, ("AktivitetsID", "Number"), ("DelaktivitetID", "Number"), ("ArtID", "Number"), ("Art", "Text"));
			var log = new Table(id, "Ændringshistorik", name, ("AktivitetsID", "Number"), ("Ændret", "Date"), ("Ændret af", "Text"), ("Delaktivitet", "Text"), ("Felt", "Text"), ("Gammel værdi", "Text"), ("Ny værdi", "Text"));
			foreach (var a in g)
			{
				var aid = Env.Int(a["Id"]);
				act.Add(aid, a["ProgramName"], s.NameOf("Authorities", Env.Int(a["AuthorityId"])), a["StartDateTime"], a["EndDateTime"], a["JournalNumber"],
					s.NameOf("Statuses", Env.Int(a["StatusId"])), a["Location"]?["Name"],
					string.Join(", ", Store.InventorIdsOf(a).Select(i => s.Find("Inventors", i)).Where(i => i != null).Select(i => Env.Str(i["FirstName"]) + " " + Env.Str(i["LastName"]))), a["NoteText"]);
				foreach (var d in s.Docs.Where(d => d.Value.ActivityId == aid))
					docs.Add(aid, d.Key, d.Value.Meta["Title"], d.Value.Meta["FileName"], d.Value.Meta["Description"], d.Value.Meta["UploadedAt"]);
				foreach (var sub in Env.Objs(a["SubActivities"]))
					foreach (var r in Env.Objs(sub["SpeciesRegs"]))
						species.Add(aid, Env.Int(sub["Id"]), Env.Int(r["SpeciesId"]), s.NameOf("Species", Env.Int(r["SpeciesId"])));
				foreach (var r in s.RevisionLog.GetValueOrDefault(aid, new()))
					log.Add(aid, r["ChangedAt"], r["ChangedBy"], r["SubActivityName"], r["Field"], r["OldValue"]?.ToJsonString(), r["NewValue"]?.ToJsonString());
			}
			foreach (var t in new[] { act, docs, species, log }) tables.Add(t.Json);
		}
		return Env.Ok(new JsonObject { ["Total"] = all.Count, ["Tables"] = tables });
	}

	public static IResult Species(Store s, JsonObject q)
	{
		var all = Search.Filter(s, q);
		var t = new Table(0, "Arter", "Arter", ("AktivitetsID", "Number"), ("Program", "Text"), ("Startdato", "DateTime"), ("Sted", "Text"), ("ArtID", "Decimal"), ("Art", "Text"));
		foreach (var a in Search.Page(all, q))
			foreach (var r in Search.Subs(a, "SpeciesRegs"))
				t.Add(Env.Int(a["Id"]), a["ProgramName"], a["StartDateTime"], a["Location"]?["Name"], Env.Int(r["SpeciesId"]), s.NameOf("Species", Env.Int(r["SpeciesId"])));
		return Env.Ok(new JsonObject { ["Total"] = all.Count, ["Tables"] = new JsonArray(t.Json) });
	}

	// a zip of GML (NetTopologySuite's GML writer), of an ESRI shapefile set per kind of geometry (NetTopologySuite.IO.Esri.Shapefile)
	// or of MapInfo's interchange pair .mif/.mid: one feature per activity with its id and program, in EPSG 25832
	public static IResult Geometry(Store s, JsonObject q, string format)
	{
		var items = Search.Filter(s, q).Where(a => !string.IsNullOrEmpty(Env.Str(a["Location"]?["ShapeWkt"])))
			.Select(a => (Id: Env.Int(a["Id"]), Program: Env.Str(a["ProgramName"]), Shape: Wkt.Read(Env.Str(a["Location"]["ShapeWkt"])))).ToList();
		var dir = Directory.CreateTempSubdirectory("export").FullName;
		try
		{
			if (format.Equals("GML", StringComparison.OrdinalIgnoreCase))
				using (var w = XmlWriter.Create(Path.Combine(dir, "Aktiviteter.gml"), new XmlWriterSettings { Indent = true }))
				{
					w.WriteStartElement("wfs", "FeatureCollection", "http://www.opengis.net/wfs");
					w.WriteAttributeString("xmlns", "gml", null, "http://www.opengis.net/gml");
					foreach (var (id, program, shape) in items)
					{
						w.WriteStartElement("featureMember", "http://www.opengis.net/gml");
						w.WriteStartElement("Aktivitet");
						w.WriteAttributeString("id", id.ToString());
						w.WriteElementString("Program", program);
						w.WriteStartElement("Geometri");
						w.WriteAttributeString("srsName", "EPSG:25832");
						w.WriteNode(new GMLWriter().Write(shape), false);
						w.WriteEndElement();
						w.WriteEndElement();
						w.WriteEndElement();
					}
				}
			else if (format.Equals("MapInfo", StringComparison.OrdinalIgnoreCase))
			{
				string Xy(Coordinate c) => c.X.ToString(CultureInfo.InvariantCulture) + " " + c.Y.ToString(CultureInfo.InvariantCulture) + "\n";
				string Part(Geometry g) => g.NumPoints + "\n" + string.Concat(g.Coordinates.Select(Xy));
				string Region(List<LineString> rings) => "Region " + rings.Count + "\n" + string.Concat(rings.Select(Part));
				File.WriteAllText(Path.Combine(dir, "Aktiviteter.mif"), "Version 300\nCharset \"WindowsLatin1\"\nDelimiter \",\"\n"
					+ "CoordSys Earth Projection 8, 115, \"m\", 9, 0, 0.9996, 500000, 0\nColumns 2\n  Id Integer\n  Program Char(254)\nData\n"
					+ string.Concat(items.Select(i => i.Shape switch
					{
						Point p => "Point " + Xy(p.Coordinate),
						MultiPoint m => "Multipoint " + Part(m),
						LineString l => "Pline " + Part(l),
						MultiLineString m => "Pline Multiple " + m.NumGeometries + "\n" + string.Concat(m.Geometries.Select(Part)),
						var g => Region(PolygonExtracter.GetPolygons(g).Cast<Polygon>().SelectMany(p => p.InteriorRings.Prepend(p.ExteriorRing)).ToList())
					})), Encoding.Latin1);
				File.WriteAllText(Path.Combine(dir, "Aktiviteter.mid"), string.Concat(items.Select(i => i.Id + ",\"" + i.Program?.Replace("\"", "\"\"") + "\"\n")), Encoding.Latin1);
			}
			else
				foreach (var g in items.GroupBy(i => i.Shape.Dimension))
					Shapefile.WriteAllFeatures(g.Select(i => (IFeature)new Feature(i.Shape, new AttributesTable { { "Id", i.Id }, { "Program", i.Program } })),
						Path.Combine(dir, g.Key switch { Dimension.Point => "Punkter", Dimension.Curve => "Linjer", _ => "Flader" }), Wkt.Prj);
			using var ms = new MemoryStream();
			ZipFile.CreateFromDirectory(dir, ms);
			return Env.Ok(Convert.ToBase64String(ms.ToArray()));
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}
}

public static class Report
{
	public static IResult Page(Store s, int id)
	{
		if (!s.Activities.TryGetValue(id, out var a)) return Results.NotFound("Aktivitet " + id + " findes ikke");
		string E(object v) => System.Net.WebUtility.HtmlEncode(v?.ToString() ?? "");
		var rows = new (string, object)[]
		{
			("Aktivitet", id), ("Program", a["ProgramName"]), ("Myndighed", s.NameOf("Authorities", Env.Int(a["AuthorityId"]))),
			("Start", a["StartDateTime"]), ("Slut", a["EndDateTime"]), ("Status", s.NameOf("Statuses", Env.Int(a["StatusId"]))),
			("Journalnummer", a["JournalNumber"]), ("Sted", a["Location"]?["Name"]), ("Bemærkning", a["NoteText"]),
			("Arter", string.Join(", ", Search.Subs(a, "SpeciesRegs").Select(r => s.NameOf("Species", Env.Int(r["SpeciesId"]))).Distinct()))
		};
		var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Aktivitet " + id + "</title></head><body><h1>Aktivitet " + id + "</h1><table>"
			+ string.Concat(rows.Select(r => "<tr><th>" + E(r.Item1) + "</th><td>" + E(r.Item2) + "</td></tr>")) + "</table></body></html>";
		return Results.Content(html, "text/html; charset=utf-8");
	}
}
