// STAND-IN: a small local replacement for the service's server, written from the client's code
// (RaldaVel's ServiceBase, CourseService, UserService, FileService), not the real server. It listens on
// 127.0.0.1 only: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
// State is kept in memory; the catalogue comes from seed.json. With --TestEndpoints true it also
// serves /test/..., the calls that only tests make (marking an order paid, expiring a token, answering
// the next call with a network gateway's HTML page).
using ApiServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
if (urls.Split(';').Any(u => new Uri(u).Host != "127.0.0.1"))
    throw new ArgumentException($"The stand-in server listens on 127.0.0.1 only, not on {urls}");
builder.WebHost.UseUrls(urls);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"),
    TimeSpan.FromMinutes(builder.Configuration.GetValue("TokenLifetimeMinutes", 7 * 24 * 60)), app.Logger);
var api = new Api(store, app.Logger);
string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
IResult Json(JObject o) => Results.Content(o.ToString(Formatting.None), "application/json");
var gatewayPage = false;

app.MapPost("/app/mobile/index.php", async (HttpContext c) =>
{
    var body = await new StreamReader(c.Request.Body).ReadToEndAsync();
    lock (store)
        if (gatewayPage)
        {
            gatewayPage = false;
            return Results.Content("<html><style>body { margin: 0 }</style><body>Please sign in to the network</body></html>", "text/html");
        }
    JObject req;
    try { req = JObject.Parse(body); } catch (JsonException) { return Results.BadRequest(); }
    lock (store) return Json(api.Handle(req, Base(c)));
});
app.MapPost("/app/mobile/upload.php", async (HttpContext c) =>
{
    var form = await c.Request.ReadFormAsync();
    var files = new List<(string, byte[])>();
    foreach (var f in form.Files)
    {
        using var bytes = new MemoryStream();
        await f.CopyToAsync(bytes);
        files.Add((f.FileName, bytes.ToArray()));
    }
    lock (store) return Json(api.Upload(form["UID"], form["Token"], files, Base(c)));
});
app.MapGet("/files/{**path}", (string path) =>
{
    lock (store)
        return store.Files.TryGetValue(path, out var bytes)
            ? Results.Bytes(bytes, Path.GetExtension(path) switch { ".jpg" => "image/jpeg", ".png" => "image/png", ".mp3" => "audio/mpeg", _ => "application/octet-stream" })
            : Results.NotFound();
});
// Range requests are served, so that a paused download continues where it stopped. The player asks
// for lesson audio by .mp3 (it swaps other extensions for .mp3); the bytes are a WAV, which players sniff.
app.MapGet("/media/chapter/{id:int}.mp3", (int id) => store.ChapterAudio.TryGetValue(id, out var wav) ? Results.Bytes(wav, "audio/wav", enableRangeProcessing: true) : Results.NotFound());
app.MapGet("/media/cover/{id:int}.bmp", (int id) => store.Books.ContainsKey(id) ? Results.Bytes(Media.Cover(id), "image/bmp") : Results.NotFound());
// The word pronunciation, as ServiceReqInfo's ENPronunciationUrl / USPronunciationUrl ask for it (type 2: US).
app.MapGet("/dictvoice", (int type, string audio) => string.IsNullOrWhiteSpace(audio) ? Results.NotFound() : Results.Bytes(Media.WordWav(audio, type == 2), "audio/wav"));
app.MapGet("/pay/qrcode/{id}.bmp", (string id, HttpContext c) =>
{
    lock (store)
        return store.Orders.TryGetValue(id, out var order) ? Results.Bytes(Media.Qr(Api.PayText(Base(c), order, "weixin")), "image/bmp") : Results.NotFound();
});
if (builder.Configuration.GetValue<bool>("TestEndpoints"))
{
    app.MapPost("/test/orders/{id}/paid", (string id) => { lock (store) return store.MarkPaid(id) ? Results.Ok() : Results.NotFound(); });
    app.MapPost("/test/gateway-page", () => { lock (store) gatewayPage = true; return Results.Ok(); });
    app.MapPost("/test/users/{uid:int}/expire-token", (int uid) =>
    {
        lock (store)
        {
            if (!store.Users.TryGetValue(uid, out var user)) return Results.NotFound();
            user.TokenTime = DateTime.MinValue;
            return Results.Ok();
        }
    });
}
app.Run();
