// Stand-in of the remote NaturDb REST server and its companions (metadata file store, message and mail endpoints,
// client update files, map tiles, sign-in service): answers are computed from what the client sends, kept in memory.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using NaturDbServer;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => { o.SerializerOptions.PropertyNamingPolicy = null; o.SerializerOptions.PropertyNameCaseInsensitive = true; });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var seedDir = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "Seed");
var updateDir = builder.Configuration["update"] ?? Path.Combine(seedDir, "Update");
var store = new Store(seedDir);
var identity = new Identity(store);

app.Use(async (ctx, next) =>
{
	if (ctx.Request.Path.StartsWithSegments("/api") && !identity.IsValid(ctx.Request.Headers.Authorization.ToString()))
	{
		ctx.Response.StatusCode = 401;
		await ctx.Response.WriteAsJsonAsync(Env.Fail(1, "Manglende eller ugyldig adgangsnøgle"));
		return;
	}
	await next();
});

app.MapGet("/", () => "NaturDb stand-in");

// sign-in
app.MapGet("/identity/authorize", (HttpRequest r) =>
{
	var redirect = r.Query["redirect_uri"].ToString();
	if (string.IsNullOrEmpty(redirect)) return Results.BadRequest("redirect_uri mangler");
	var sep = redirect.Contains('?') ? "&" : "?";
	return Results.Redirect(redirect + sep + "code=" + Uri.EscapeDataString(identity.NewCode(redirect)) + "&state=" + Uri.EscapeDataString(r.Query["state"].ToString()));
});
app.MapPost("/identity/token", async (HttpRequest r) =>
{
	var f = await r.ReadFormAsync();
	if (f["grant_type"] != "authorization_code") return Results.BadRequest(new JsonObject { ["error"] = "unsupported_grant_type" });
	var token = identity.Exchange(f["code"], f["redirect_uri"]);
	if (token == null) return Results.BadRequest(new JsonObject { ["error"] = "invalid_grant" });
	return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["claims"] = identity.Claims() });
});
app.MapGet("/identity/callback", () => Results.Text("Logget ind"));

// activities
var api = app.MapGroup("/api");
api.MapGet("/users/current", () => Env.Ok(store.User.DeepClone()));
api.MapGet("/activities/{id:int}", (int id) => store.Locked(() => store.Detail(id)));
api.MapPost("/activities", (JsonObject req) => store.Locked(() => store.Upsert(0, req)));
api.MapPut("/activities/{id:int}", (int id, JsonObject req) => store.Locked(() => store.Upsert(id, req)));
api.MapDelete("/activities/{id:int}", (int id) => store.Locked(() => store.Delete(id)));
api.MapPost("/activities/{id:int}/status", (int id, JsonObject req) => store.Locked(() => store.ChangeStatus(id, (int?)req["ActionId"] ?? 0)));
api.MapGet("/activities/{id:int}/revisions", (int id) => store.Locked(() => store.Revisions(id)));
api.MapPost("/activities/search", (JsonObject req) => store.Locked(() => Search.Items(store, req)));
api.MapPost("/activities/tree", (JsonObject req) => store.Locked(() => Search.Tree(store, req)));
api.MapPost("/activities/export", (JsonObject req) => store.Locked(() => Export.Activities(store, req)));
api.MapPost("/activities/export/species", (JsonObject req) => store.Locked(() => Export.Species(store, req)));
api.MapPost("/activities/export/geometry/{format}", (string format, JsonObject req) => store.Locked(() => Export.Geometry(store, req, format)));
api.MapGet("/activities/{id:int}/documents", (int id) => store.Locked(() => store.Documents(id)));
api.MapGet("/activities/{id:int}/documents/{docId:int}/content", (int id, int docId) => store.Locked(() => store.DocumentContent(id, docId)));
api.MapPost("/activities/{id:int}/documents", (int id, JsonObject req) => store.Locked(() => store.UpsertDocument(id, 0, req)));
api.MapPut("/activities/{id:int}/documents/{docId:int}", (int id, int docId, JsonObject req) => store.Locked(() => store.UpsertDocument(id, docId, req)));

// inventors, main areas, places
api.MapGet("/inventors", (bool? includeEnded) => store.Locked(() => store.Inventors(includeEnded ?? false)));
api.MapPost("/inventors", (JsonObject req) => store.Locked(() => store.UpsertInventor(0, req)));
api.MapPut("/inventors/{id:int}", (int id, JsonObject req) => store.Locked(() => store.UpsertInventor(id, req)));
api.MapDelete("/inventors/{id:int}", (int id) => store.Locked(() => store.DeleteInventor(id)));
api.MapGet("/mainareas", (int authorityId, int? page, bool? onlyOwn, bool? includeShape) => store.Locked(() => store.MainAreas(authorityId, page ?? 0, onlyOwn ?? false, includeShape ?? true)));
api.MapPost("/mainareas", (JsonObject req) => store.Locked(() => store.UpsertMainArea(0, req)));
api.MapPut("/mainareas/{id:int}", (int id, JsonObject req) => store.Locked(() => store.UpsertMainArea(id, req)));
api.MapDelete("/mainareas/{id:int}", (int id) => store.Locked(() => store.DeleteMainArea(id)));
api.MapGet("/locations", (int skip, int take, int authorityId, string fromAt, bool? includeTotal) => store.Locked(() => store.Locations(skip, take, authorityId, fromAt, includeTotal ?? true)));

// metadata file store
app.MapGet("/metadata/{name}.json", (string name) =>
{
	var json = store.Locked(() => store.MetadataFile(name));
	return json == null ? Results.NotFound() : Results.Text(json, "application/json", Encoding.UTF8);
});

// messages, bug-report mail
app.MapGet("/messages", () => Results.Text(store.Locked(() => store.Messages.ToJsonString()), "application/json", Encoding.UTF8));
// the server side's own part: publishing a message, reading the mail it received
app.MapPost("/messages", (JsonObject msg) => store.Locked(() => store.AddMessage(msg)));
app.MapPost("/mail", (JsonObject mail) =>
{
	if (string.IsNullOrWhiteSpace((string)mail["Subject"]) || string.IsNullOrWhiteSpace((string)mail["Body"]))
		return Results.BadRequest("Subject og Body skal udfyldes");
	return Results.Json(store.Locked(() => store.AddMail(mail)));
});
app.MapGet("/mail", () => Results.Text(store.Locked(() => store.Mails.ToJsonString()), "application/json", Encoding.UTF8));

// client update
app.MapGet("/update/version.txt", () => Results.Text(Update.Version(updateDir)));
app.MapGet("/update/{file}.zip", (string file) => Results.File(Update.Package(updateDir), "application/zip", file + ".zip"));

// the migration information the client's installer reads (MIGRATION_URL line naming the package)
app.MapGet("/update/migration.txt", (HttpRequest r) => Results.Text("MIGRATION_URL=" + r.Scheme + "://" + r.Host + "/update/Peltezo.Naturdata.Client.zip\n"));

// report page of a committed activity (the client opens NatureReportSiteUrl + id in the browser)
app.MapGet("/report/{id:int}", (int id) => store.Locked(() => Report.Page(store, id)));

// map tiles: every tile is blank
var blankTile = Tiles.Blank(256);
app.MapGet("/tiles/{**path}", () => Results.File(blankTile, "image/png"));

app.Run();
