// Stand-in of the remote NaturDb server's data: activities, documents, inventors, main areas, places and the metadata
// lists, held in memory (metadata lists seeded from Seed/Metadata/*.json).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NaturDbServer;

public static class Env
{
	public static IResult Ok(JsonNode data, int code = 0, string message = "OK") =>
		Results.Json(new JsonObject { ["Success"] = true, ["Data"] = data, ["ReasonCode"] = code, ["ReasonMessage"] = message });

	public static JsonObject Fail(int code, string message) =>
		new() { ["Success"] = false, ["ReasonCode"] = code, ["ReasonMessage"] = message, ["ErrorMessage"] = message };

	public static IResult Failed(int code, string message) => Results.Json(Fail(code, message));

	public static int Int(JsonNode n) => n is JsonValue v && (v.TryGetValue(out int i) || int.TryParse(v.ToString(), out i)) ? i : 0;

	public static string Str(JsonNode n) => n is JsonValue ? n.ToString() : null;

	public static IEnumerable<JsonObject> Objs(JsonNode n) => n is JsonArray a ? a.OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

	public static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.ToArray());

	public static JsonObject Page(IEnumerable<JsonNode> items, long? total) => new() { ["Items"] = Arr(items), ["Total"] = total };
}

public class Store
{
	public readonly JsonObject User;
	public readonly Dictionary<string, JsonArray> Meta = new();
	public readonly Dictionary<int, JsonObject> Activities = new();
	public readonly Dictionary<int, (int ActivityId, JsonObject Meta, byte[] Content)> Docs = new();
	public readonly Dictionary<int, List<JsonObject>> RevisionLog = new();
	public readonly JsonArray Messages, Mails = new();
	readonly Dictionary<string, (int Version, DateTime Changed)> _versions = new();
	readonly DateTime _built = DateTime.UtcNow;
	int _nextId = 1000;

	public Store(string seedDir)
	{
		User = (JsonObject)Read(Path.Combine(seedDir, "User.json"));
		Messages = (JsonArray)Read(Path.Combine(seedDir, "Messages.json"));
		foreach (var f in Directory.GetFiles(Path.Combine(seedDir, "Metadata"), "*.json"))
			Meta[Path.GetFileNameWithoutExtension(f)] = (JsonArray)Read(f);
		foreach (var name in Meta.Keys) _versions[name] = (1, _built);
		_nextId = Meta.Values.SelectMany(Env.Objs).Select(o => Env.Int(o["Id"])).DefaultIfEmpty(0).Max() + 1000;
	}

	static JsonNode Read(string path) => JsonNode.Parse(File.ReadAllText(path), new JsonNodeOptions { PropertyNameCaseInsensitive = true });

	public T Locked<T>(Func<T> f) { lock (this) return f(); }

	public int NextId() => _nextId++;

	public JsonArray List(string name) => Meta.TryGetValue(name, out var a) ? a : Meta[name] = new JsonArray();

	public JsonObject Find(string name, int id) => Env.Objs(List(name)).FirstOrDefault(o => Env.Int(o["Id"]) == id);

	public string NameOf(string list, int id) => Find(list, id) is { } o ? Env.Str(o["Name"]) ?? Env.Str(o["DanishName"]) ?? Env.Str(o["DisplayName"]) : null;

	void Touch(string name) => _versions[name] = (_versions.TryGetValue(name, out var v) ? v.Version + 1 : 1, DateTime.UtcNow);

	int AuthorityId => Env.Int(User["AuthorityId"]);

	// ---- metadata file store
	public string MetadataFile(string name)
	{
		if (name == "MetadataIndex")
		{
			var index = _versions.Select(kv => (JsonNode)new JsonObject
			{
				["ObjectName"] = kv.Key, ["BuiltVersion"] = kv.Value.Version,
				["ChangedDateTime"] = kv.Value.Changed, ["LastBuiltDateTime"] = _built
			}).Append(new JsonObject
			{
				["ObjectName"] = "MetadataIndex", ["BuiltVersion"] = _versions.Values.Sum(v => v.Version),
				["ChangedDateTime"] = _versions.Values.Max(v => v.Changed), ["LastBuiltDateTime"] = _built
			});
			return Env.Arr(index).ToJsonString();
		}
		return Meta.TryGetValue(name, out var list) ? list.ToJsonString() : null;
	}

	// ---- activities
	public IResult Detail(int id)
	{
		if (!Activities.TryGetValue(id, out var a)) return Env.Failed(503, "Aktivitet " + id + " findes ikke");
		var d = (JsonObject)a.DeepClone();
		d.Remove("InventorIds");
		d.Remove("DocumentIds");
		d["Inventors"] = Env.Arr(InventorIdsOf(a).Select(i => Find("Inventors", i)).Where(i => i != null).Select(i => (JsonNode)new JsonObject
		{
			["Id"] = i["Id"]?.DeepClone(), ["FirstName"] = i["FirstName"]?.DeepClone(), ["LastName"] = i["LastName"]?.DeepClone(),
			["DisplayName"] = (Env.Str(i["FirstName"]) + " " + Env.Str(i["LastName"])).Trim(),
			["Email"] = i["Email"]?.DeepClone(), ["Telephone"] = i["Telephone"]?.DeepClone()
		}));
		d["Documents"] = Env.Arr(Docs.Where(x => x.Value.ActivityId == id).Select(x => x.Value.Meta.DeepClone()));
		d["Children"] = Env.Arr(Activities.Values.Where(c => Env.Int(c["ParentId"]) == id).Select(Hierarchy));
		d["Parent"] = Activities.TryGetValue(Env.Int(a["ParentId"]), out var p) ? Hierarchy(p) : null;
		return Env.Ok(d);
	}

	JsonNode Hierarchy(JsonObject a) => new JsonObject
	{
		["Id"] = a["Id"]?.DeepClone(), ["ProgramId"] = a["ProgramId"]?.DeepClone(), ["ProgramName"] = a["ProgramName"]?.DeepClone(),
		["StatusId"] = a["StatusId"]?.DeepClone(), ["StartDateTime"] = a["StartDateTime"]?.DeepClone(), ["Location"] = a["Location"]?.DeepClone()
	};

	public static IEnumerable<int> InventorIdsOf(JsonObject a) => (a["InventorIds"] as JsonArray ?? new JsonArray()).Select(Env.Int);

	public IResult Upsert(int id, JsonObject req)
	{
		// an update of an activity the server no longer has stores it anew (the client resets its server ids first)
		Activities.TryGetValue(id, out var old);
		var program = Find("Programs", Env.Int(req["ProgramId"]));
		if (program == null) return Env.Failed(5, "Ukendt program " + Env.Int(req["ProgramId"]));
		var a = (JsonObject)req.DeepClone();
		var now = DateTime.Now.ToString("o");
		if (old == null)
		{
			id = NextId();
			a["CreatedAt"] = now;
			a["CreatedBy"] = User["Name"]?.DeepClone();
			a["StatusId"] = Env.Int(List("ActionRoles").OfType<JsonObject>().FirstOrDefault()?["FromStatusId"]);
		}
		else
			foreach (var k in new[] { "CreatedAt", "CreatedBy", "StatusId", "IsAlternative" }) a[k] = old[k]?.DeepClone();
		a["Id"] = id;
		a["ProgramName"] = program["Name"]?.DeepClone();
		a["UpdatedAt"] = now;
		a["UpdatedBy"] = User["Name"]?.DeepClone();
		if (!Guid.TryParse(Env.Str(a["LocalGuid"]), out var g) || g == Guid.Empty) a["LocalGuid"] = (old?["LocalGuid"] ?? Guid.NewGuid().ToString()).DeepClone();
		if (a["AuthorityId"] == null || Env.Int(a["AuthorityId"]) == 0) a["AuthorityId"] = AuthorityId;
		GiveIds(a["Location"] as JsonObject);
		foreach (var s in Env.Objs(a["SubActivities"]))
		{
			GiveIds(s);
			GiveIds(s["Location"] as JsonObject);
			foreach (var list in RegLists)
				foreach (var r in Env.Objs(s[list])) GiveIds(r);
		}
		var speciesIds = Env.Objs(a["SubActivities"]).SelectMany(s => Env.Objs(s["SpeciesRegs"])).Select(r => Env.Int(r["SpeciesId"])).Distinct().ToList();
		var unknown = speciesIds.Where(s => Find("Species", s) == null).ToList();
		a["BSACSs"] = unknown.Count > 0 || speciesIds.Count == 0 ? new JsonArray() : new JsonArray(new JsonObject
		{
			["Id"] = NextId(), ["CalculatedAt"] = now, ["TotalSpecies"] = speciesIds.Count,
			["TotalIndicatorSpecies"] = speciesIds.Count(s => Env.Int(Find("Species", s)["IndicatorValue"]) > 0)
		});
		if (old != null) Revise(id, old, a, now);
		Activities[id] = a;
		return unknown.Count > 0
			? Env.Ok(id, 300, "BSACS kunne ikke beregnes: ukendte arter " + string.Join(", ", unknown))
			: Env.Ok(id);
	}

	void GiveIds(JsonObject o)
	{
		if (o != null && Env.Int(o["Id"]) == 0) o["Id"] = NextId();
	}

	static readonly string[] RegLists = { "CodeRegs", "NatureTypeRegs", "NumberRegs", "SpeciesRegs", "TextRegs" };

	// a registration's value: its fields but the ids, a single one as it is
	static JsonNode RegValue(JsonObject r)
	{
		var v = r?.Where(p => p.Key is not ("Id" or "RegDefinitionId") && p.Value != null).ToList();
		return v == null ? null : v.Count == 1 ? v[0].Value.DeepClone() : new JsonObject(v.Select(p => KeyValuePair.Create(p.Key, p.Value.DeepClone())));
	}

	void Revise(int id, JsonObject old, JsonObject now, string at)
	{
		var log = RevisionLog.TryGetValue(id, out var l) ? l : RevisionLog[id] = new List<JsonObject>();
		void Add(string sub, string field, JsonNode o, JsonNode n)
		{
			if (o?.ToJsonString() != n?.ToJsonString()) log.Add(new JsonObject { ["ChangedAt"] = at, ["ChangedBy"] = User["Name"]?.DeepClone(), ["SubActivityName"] = sub, ["Field"] = field, ["OldValue"] = o?.DeepClone(), ["NewValue"] = n?.DeepClone() });
		}
		void Diff(JsonObject o, JsonObject n, string sub)
		{
			foreach (var k in o.Select(p => p.Key).Union(n.Select(p => p.Key)).Where(k => k is not ("UpdatedAt" or "Id" or "LocalGuid")))
			{
				if (o[k] is JsonObject or JsonArray || n[k] is JsonObject or JsonArray) continue;
				Add(sub, k, o[k], n[k]);
			}
		}
		Diff(old, now, null);
		var (os, ns) = (Env.Objs(old["SubActivities"]).ToList(), Env.Objs(now["SubActivities"]).ToList());
		var regDefs = Env.Objs(List("ActivityDefinitions")).SelectMany(p => Env.Objs(p["SubActivityDefinitions"])).SelectMany(d => Env.Objs(d["RegDefinitions"])).ToList();
		for (var i = 0; i < Math.Min(os.Count, ns.Count); i++)
		{
			var sub = Env.Str(ns[i]["Name"]) ?? NameOf("ActivityDefinitions", Env.Int(ns[i]["SubActivityDefinitionId"])) ?? "Delaktivitet " + (i + 1);
			Diff(os[i], ns[i], sub);
			// each registration by its id: changed, added (a new id) or removed, under its registration name
			foreach (var list in RegLists)
			{
				var (or, nr) = (Env.Objs(os[i][list]).ToList(), Env.Objs(ns[i][list]).ToList());
				foreach (var r in or.Concat(nr).GroupBy(r => Env.Int(r["Id"])).Select(g => g.First()))
				{
					var def = Env.Int(r["RegDefinitionId"]);
					JsonObject Of(List<JsonObject> regs) => regs.FirstOrDefault(x => Env.Int(x["Id"]) == Env.Int(r["Id"]));
					Add(sub, Env.Str(regDefs.FirstOrDefault(d => Env.Int(d["Id"]) == def)?["Name"]) ?? "Registrering " + def, RegValue(Of(or)), RegValue(Of(nr)));
				}
			}
		}
	}

	public IResult Revisions(int id) =>
		Activities.ContainsKey(id) ? Env.Ok(Env.Arr(RevisionLog.GetValueOrDefault(id, new()).Select(r => r.DeepClone()))) : Env.Failed(503, "Aktivitet " + id + " findes ikke");

	public IResult Delete(int id)
	{
		if (!Activities.Remove(id)) return Env.Failed(4, "Aktivitet " + id + " findes ikke");
		foreach (var d in Docs.Where(d => d.Value.ActivityId == id).ToList()) Docs.Remove(d.Key);
		RevisionLog.Remove(id);
		return Env.Ok(id);
	}

	public IResult ChangeStatus(int id, int actionId)
	{
		if (!Activities.TryGetValue(id, out var a)) return Env.Failed(503, "Aktivitet " + id + " findes ikke");
		var roles = Env.Objs(List("ActionRoles")).Where(r => Env.Int(r["ActionId"]) == actionId).ToList();
		if (roles.Count == 0) return Env.Failed(505, "Handling " + actionId + " findes ikke");
		var role = roles.FirstOrDefault(r => Env.Int(r["FromStatusId"]) == Env.Int(a["StatusId"]));
		if (role == null) return Env.Failed(504, "Handling " + actionId + " kan ikke bruges på status " + Env.Int(a["StatusId"]));
		var status = Find("Statuses", Env.Int(role["ToStatusId"]));
		a["StatusId"] = Env.Int(role["ToStatusId"]);
		// a status with an AlternativeRule (a field of the activity) shows its AlternativeName when that field is filled
		a["IsAlternative"] = Env.Str(status?["AlternativeRule"]) is { Length: > 0 } field && !string.IsNullOrEmpty(Env.Str(a[field]));
		return Env.Ok(id);
	}

	// ---- documents
	public IResult Documents(int id) => Activities.ContainsKey(id)
		? Env.Ok(Env.Page(Docs.Where(d => d.Value.ActivityId == id).Select(d => (JsonNode)new JsonObject
		{
			["Id"] = d.Key, ["FileName"] = d.Value.Meta["FileName"]?.DeepClone(), ["Title"] = d.Value.Meta["Title"]?.DeepClone(),
			["Location"] = d.Value.Meta["Location"]?.DeepClone()
		}), Docs.Count(d => d.Value.ActivityId == id)))
		: Env.Failed(503, "Aktivitet " + id + " findes ikke");

	public IResult DocumentContent(int id, int docId) =>
		Docs.TryGetValue(docId, out var d) && d.ActivityId == id ? Env.Ok(Convert.ToBase64String(d.Content)) : Env.Failed(403, "Dokument " + docId + " findes ikke");

	public IResult UpsertDocument(int id, int docId, JsonObject req)
	{
		if (!Activities.ContainsKey(id)) return Env.Failed(503, "Aktivitet " + id + " findes ikke");
		if (docId > 0 && !(Docs.TryGetValue(docId, out var old) && old.ActivityId == id)) return Env.Failed(403, "Dokument " + docId + " findes ikke");
		var content = Env.Str(req["Content"]) is { } b64 ? Convert.FromBase64String(b64) : docId > 0 ? Docs[docId].Content : Array.Empty<byte>();
		if (docId == 0) docId = NextId();
		var meta = new JsonObject
		{
			["Id"] = docId, ["Description"] = req["Description"]?.DeepClone(), ["FileName"] = req["FileName"]?.DeepClone(),
			["Title"] = req["Title"]?.DeepClone(), ["Extension"] = req["Extension"]?.DeepClone(), ["UploadedAt"] = DateTime.Now.ToString("o"),
			["Size"] = content.Length, ["Location"] = req["Location"]?.DeepClone()
		};
		GiveIds(meta["Location"] as JsonObject);
		Docs[docId] = (id, meta, content);
		return Env.Ok(docId);
	}

	// ---- inventors
	public IResult Inventors(bool includeEnded) => Env.Ok(Env.Page(Env.Objs(List("Inventors"))
		.Where(i => includeEnded || !(DateTime.TryParse(Env.Str(i["EndDate"]), out var end) && end < DateTime.Today))
		.Select(i => i.DeepClone()), null));

	public IResult UpsertInventor(int id, JsonObject req)
	{
		if (string.IsNullOrWhiteSpace(Env.Str(req["FirstName"])) && string.IsNullOrWhiteSpace(Env.Str(req["LastName"])))
			return Env.Failed(800, "Inventør skal have et navn");
		var old = id > 0 ? Find("Inventors", id) : null;
		if (id > 0 && old == null) return Env.Failed(4, "Inventør " + id + " findes ikke");
		var i = (JsonObject)req.DeepClone();
		i["Id"] = id > 0 ? id : NextId();
		if (Env.Int(i["PersonId"]) == 0) i["PersonId"] = Env.Int(old?["PersonId"]) is > 0 and var person ? person : NextId();
		i["AuthorityId"] = AuthorityId;
		if (old != null) List("Inventors").Remove(old);
		List("Inventors").Add(i);
		Touch("Inventors");
		return Env.Ok(Env.Int(i["Id"]));
	}

	public IResult DeleteInventor(int id)
	{
		var old = Find("Inventors", id);
		if (old == null) return Env.Failed(4, "Inventør " + id + " findes ikke");
		if (Activities.Values.Any(a => InventorIdsOf(a).Contains(id))) return Env.Failed(800, "Inventøren er brugt på en aktivitet");
		List("Inventors").Remove(old);
		Touch("Inventors");
		return Env.Ok(id);
	}

	// ---- main areas
	public IResult MainAreas(int authorityId, int page, bool onlyOwn, bool includeShape)
	{
		var all = Env.Objs(List("MainAreas")).Where(m => Env.Int(m["AuthorityId"]) == authorityId && (!onlyOwn || Env.Str(m["CreatedByUsername"]) == Env.Str(User["Email"]))).ToList();
		var items = page > 0 ? all.Skip((page - 1) * 100).Take(100) : all;
		return Env.Ok(Env.Page(items.Select(m =>
		{
			var c = (JsonObject)m.DeepClone();
			c["InUse"] = Activities.Values.Any(a => new[] { a["Location"] }.Concat(Env.Objs(a["SubActivities"]).Select(x => x["Location"]))
				.Any(l => Env.Int(l?["GroupingMainArea"]?["MainAreaId"]) == Env.Int(m["Id"]) || Env.Int(l?["TemplateMainArea"]?["MainAreaId"]) == Env.Int(m["Id"])));
			if (!includeShape) c.Remove("ShapeWkt");
			return (JsonNode)c;
		}), all.Count));
	}

	public IResult UpsertMainArea(int id, JsonObject req)
	{
		if (string.IsNullOrWhiteSpace(Env.Str(req["Name"])) || Wkt.Envelope(Env.Str(req["ShapeWkt"])) == null) return Env.Failed(702, "Område skal have navn og geometri");
		var old = id > 0 ? Find("MainAreas", id) : null;
		if (id > 0 && old == null) return Env.Failed(701, "Område " + id + " findes ikke");
		var m = (JsonObject)req.DeepClone();
		m["Id"] = id > 0 ? id : NextId();
		m["AuthorityId"] = AuthorityId;
		m["CreatedByUsername"] = (old?["CreatedByUsername"] ?? User["Email"])?.DeepClone();
		m["CreatedAt"] = (old?["CreatedAt"] ?? DateTime.Now.ToString("o")).DeepClone();
		if (old != null) List("MainAreas").Remove(old);
		List("MainAreas").Add(m);
		Touch("MainAreas");
		return Env.Ok(Env.Int(m["Id"]));
	}

	public IResult DeleteMainArea(int id)
	{
		var old = Find("MainAreas", id);
		if (old == null) return Env.Failed(701, "Område " + id + " findes ikke");
		List("MainAreas").Remove(old);
		Touch("MainAreas");
		return Env.Ok(id);
	}

	// ---- places
	public IResult Locations(int skip, int take, int authorityId, string fromAt, bool includeTotal)
	{
		DateTime.TryParse(fromAt, out var from);
		var all = Env.Objs(List("Locations"))
			.Where(l => Env.Int(l["AuthorityId"]) == authorityId && (string.IsNullOrEmpty(fromAt) || (DateTime.TryParse(Env.Str(l["UpdatedAt"]), out var u) && u > from)))
			.OrderBy(l => Env.Int(l["Id"])).ToList();
		return Env.Ok(Env.Page(all.Skip(skip).Take(take).Select(l => l.DeepClone()), includeTotal ? all.Count : null));
	}

	// ---- messages and mail
	public IResult AddMessage(JsonObject msg)
	{
		msg["Id"] = Env.Objs(Messages).Select(m => Env.Int(m["Id"])).DefaultIfEmpty(0).Max() + 1;
		msg["ModifiedAt"] = DateTime.Now.ToString("o");
		Messages.Add(msg);
		return Results.Json(msg);
	}

	public JsonObject AddMail(JsonObject mail)
	{
		mail["Id"] = Mails.Count + 1;
		mail["ReceivedAt"] = DateTime.Now.ToString("o");
		Mails.Add(mail);
		return new JsonObject { ["Id"] = Mails.Count };
	}
}

public class Identity(Store store)
{
	readonly Dictionary<string, string> _codes = new();
	readonly Dictionary<string, DateTime> _tokens = new();

	public string NewCode(string redirect)
	{
		lock (this) { var c = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)); _codes[c] = redirect; return c; }
	}

	public string Exchange(string code, string redirect)
	{
		lock (this)
		{
			if (code == null || !_codes.Remove(code, out var r) || r != redirect) return null;
			var t = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
			_tokens[t] = DateTime.UtcNow.AddSeconds(3600);
			return t;
		}
	}

	public bool IsValid(string header)
	{
		if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
		lock (this) return _tokens.TryGetValue(header.Substring(7).Trim(), out var exp) && exp > DateTime.UtcNow;
	}

	public JsonArray Claims()
	{
		var u = store.User;
		var claims = new List<(string, string)> { ("sub", Env.Str(u["UniqueKey"])), ("name", Env.Str(u["Name"])), ("email", Env.Str(u["Email"])),
			("cvr", Env.Str(u["Cvr"])), ("authority_id", Env.Str(u["AuthorityId"])), ("authority_name", Env.Str(u["AuthorityName"])) };
		claims.AddRange((u["Roles"] as JsonArray ?? new JsonArray()).Select(r => ("role", Env.Str(r))));
		return Env.Arr(claims.Select(c => (JsonNode)new JsonObject { ["type"] = c.Item1, ["value"] = c.Item2 }));
	}
}
