// Stand-in for the MarkerDatabase cloud server, which is not part of the project and cannot be had.
// It answers the calls the program makes at App.server + "/api/..." (shared contract E1 to E11):
// Basic sign-in against users.json beside it, lines, projects, markers and files kept in memory,
// ids assigned here, each user seeing only the lines that name his e-mail.
// Start: dotnet run --project stubs/CloudServer -- --urls http://localhost:5080
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

// Serves a JSON API under /api over in-memory projects, lines, markers and files, which start
// empty at each run and get their ids from counters. Every /api request first passes a filter that
// decodes a Basic Authorization header, finds the account from users.json whose user name or
// e-mail matches case-insensitively and whose password matches exactly, and answers 401 otherwise;
// the filter stores that account in HttpContext.Items for the handlers. A line is visible to an
// account whose e-mail is its admin e-mail or local owner, or appears in its readers or editors
// text, and markers and files are visible through their line. Handlers that read or change the
// lists do so under a lock on one shared object. JSON keeps the models' property names, and a date
// read with an offset is converted to UTC.
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Services.ConfigureHttpJsonOptions(o =>
{
    // Property names exactly as in the program's models; what the program sends beyond them is
    // ignored.
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.MaxDepth = 256;
    o.SerializerOptions.Converters.Add(new UtcDateTimeConverter());
});
var app = builder.Build();

List<Account> accounts = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")));
object gate = new object();
List<Project> projects = new List<Project>();
List<Line> lines = new List<Line>();
List<Marker> markers = new List<Marker>();
List<StoredFile> files = new List<StoredFile>();
int lastProjectId = 0, lastLineId = 0, lastMarkerId = 0, lastFileId = 0;

static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
static bool Names(string text, string email) => text != null && text.Contains(email, StringComparison.OrdinalIgnoreCase);
static IResult Fail(int status, string message) => Results.Json(new { message }, statusCode: status);
static Account Signed(HttpContext http) => (Account)http.Items["account"];

bool Sees(Line l, Account a) => Eq(l.adminemail, a.email) || Eq(l.localowner, a.email) || Names(l.readers, a.email) || Names(l.editors, a.email);
bool Edits(Line l, Account a) => Eq(l.adminemail, a.email) || Names(l.editors, a.email);
bool SeesLine(Guid tuid, Account a) => lines.Any(l => l.tuid == tuid && Sees(l, a));
// A file hangs on a line (LINE, its tuid) or on a marker (MARKER, its muid) and is seen with it.
bool SeesFile(StoredFile f, Account a) => Eq(f.prepoj, "LINE") ? SeesLine(f.prepojid, a)
    : Eq(f.prepoj, "MARKER") && markers.Any(m => m.muid == f.prepojid && SeesLine(m.tuid, a));
object Info(StoredFile f) => new { f.id, f.prepoj, f.prepojid, f.popis, f.fileName, f.zmena };

RouteGroupBuilder api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
{
    // Basic name:password; the name is the user name or the e-mail.
    string header = context.HttpContext.Request.Headers.Authorization.ToString();
    Account account = null;
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        string pair;
        try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
        catch (FormatException) { pair = ""; }
        int colon = pair.IndexOf(':');
        if (colon > 0)
        {
            string name = pair.Substring(0, colon), password = pair.Substring(colon + 1);
            account = accounts.FirstOrDefault(u => (Eq(u.username, name) || Eq(u.email, name)) && u.password == password);
        }
    }
    if (account == null)
        return Fail(401, "Bad user name or password.");
    context.HttpContext.Items["account"] = account;
    return await next(context);
});

// E1
api.MapGet("/users/{user}", (HttpContext http, string user) =>
{
    Account a = Signed(http);
    if (!Eq(a.username, user) && !Eq(a.email, user))
        return Fail(403, "Only the signed-in account can be read.");
    return Results.Json(new { a.UserId, a.username, a.email, a.FullName, a.RoleName, a.isDisabled, a.isApproved });
});

// E2
api.MapGet("/lines", (HttpContext http) =>
{
    Account a = Signed(http);
    lock (gate)
    {
        return Results.Json(lines.Where(l => Sees(l, a)).Select(l =>
        {
            Project p = projects.FirstOrDefault(x => x.puid == l.puid);
            return l with { pid = p?.id ?? 0, pname = p?.name ?? "", pdesc = p?.desc ?? "", padmin = p?.admin ?? "" };
        }).ToList());
    }
});

// E3
api.MapGet("/projects", (HttpContext http) =>
{
    Account a = Signed(http);
    lock (gate)
    {
        return Results.Json(projects.Where(p => Eq(p.admin, a.email) || lines.Any(l => l.puid == p.puid && Sees(l, a))).ToList());
    }
});

// E4
api.MapGet("/markers/{tuid}", (HttpContext http, Guid tuid) =>
{
    lock (gate)
    {
        List<Marker> list = SeesLine(tuid, Signed(http)) ? markers.Where(m => m.tuid == tuid).OrderBy(m => m.rownumber).ToList() : new List<Marker>();
        return Results.Json(list);
    }
});

// E5
api.MapPost("/projects", (HttpContext http, Project p) =>
{
    lock (gate)
    {
        Project old = projects.FirstOrDefault(x => x.puid == p.puid);
        if (old == null)
        {
            p.id = ++lastProjectId;
            projects.Add(p);
            return Results.Json(p, statusCode: 201);
        }
        if (!Eq(old.admin, Signed(http).email))
            return Fail(403, "Only the project's admin may change it.");
        p.id = old.id;
        projects[projects.IndexOf(old)] = p;
        return Results.Json(p);
    }
});

// E6
api.MapPost("/lines", (Line l) =>
{
    lock (gate)
    {
        if (lines.Any(x => x.tuid == l.tuid))
            return Fail(409, "Line already exists.");
        l.id = ++lastLineId;
        lines.Add(l);
        return Results.Json(l, statusCode: 201);
    }
});

// E7
api.MapPut("/lines/{tuid}", (HttpContext http, Guid tuid, Line l) =>
{
    lock (gate)
    {
        Line old = lines.FirstOrDefault(x => x.tuid == tuid);
        if (old == null)
            return Fail(404, "Line not found.");
        if (!Edits(old, Signed(http)))
            return Fail(403, "Only the line's admin or editors may change it.");
        l.id = old.id;
        l.tuid = tuid;
        lines[lines.IndexOf(old)] = l;
        return Results.Json(l);
    }
});

// E8: the full marker set of each line in the body replaces the one stored.
api.MapPost("/markers", (List<Marker> list) =>
{
    lock (gate)
    {
        foreach (Guid tuid in list.Select(m => m.tuid).Distinct())
        {
            markers.RemoveAll(m => m.tuid == tuid);
            int lineId = lines.FirstOrDefault(l => l.tuid == tuid)?.id ?? 0;
            foreach (Marker m in list.Where(m => m.tuid == tuid))
            {
                m.id = ++lastMarkerId;
                m.trasaid = lineId;
                markers.Add(m);
            }
        }
        return Results.Json(list);
    }
});

// E9
api.MapGet("/files/getFiles", (HttpContext http, string prep, Guid pid) =>
{
    lock (gate)
    {
        return Results.Json(files.Where(f => Eq(f.prepoj, prep) && f.prepojid == pid && SeesFile(f, Signed(http))).Select(Info).ToList());
    }
});

// E10
api.MapGet("/files/GetFileById2/{id}", (HttpContext http, int id) =>
{
    lock (gate)
    {
        StoredFile f = files.FirstOrDefault(x => x.id == id);
        if (f == null || !SeesFile(f, Signed(http)))
            return Fail(404, "File not found.");
        return Results.Json(f.fileContent ?? "");
    }
});

// E11: by id when it is stored, else by link and name; a missing content keeps the stored one.
api.MapPost("/files", (StoredFile f) =>
{
    lock (gate)
    {
        f.prepoj ??= "";
        f.popis ??= "";
        f.fileName = Path.GetFileName(f.fileName ?? "");
        StoredFile old = files.FirstOrDefault(x => x.id == f.id)
            ?? files.FirstOrDefault(x => Eq(x.prepoj, f.prepoj) && x.prepojid == f.prepojid && Eq(x.fileName, f.fileName));
        if (old == null)
        {
            f.id = ++lastFileId;
            files.Add(f);
            return Results.Json(Info(f), statusCode: 201);
        }
        f.id = old.id;
        f.fileContent ??= old.fileContent;
        files[files.IndexOf(old)] = f;
        return Results.Json(Info(f));
    }
});

app.Run();

record Account
{
    public int UserId { get; set; }
    public string username { get; set; }
    public string email { get; set; }
    public string password { get; set; }
    public string FullName { get; set; }
    public string RoleName { get; set; }
    public string isDisabled { get; set; }
    public string isApproved { get; set; }
}

record Project
{
    public int id { get; set; }
    public Guid puid { get; set; }
    public string name { get; set; }
    public string desc { get; set; }
    public string admin { get; set; }
    public Guid? papuid { get; set; }
    public DateTime? lastmodify { get; set; }
}

record Line
{
    public int id { get; set; }
    public Guid tuid { get; set; }
    public Guid puid { get; set; }
    public string localowner { get; set; }
    public string tracename { get; set; }
    public string description { get; set; }
    public string readers { get; set; }
    public string editors { get; set; }
    public string linetype { get; set; }
    public string modifiedby { get; set; }
    public DateTime? lastmodify { get; set; }
    public string lineadmin { get; set; }
    public string adminemail { get; set; }
    public string depth { get; set; }
    public string material { get; set; }
    public string diameter { get; set; }
    public string pressure { get; set; }
    public string cabletype { get; set; }
    public string cablescount { get; set; }
    // The line's project, joined in when lines are listed.
    public int pid { get; set; }
    public string pname { get; set; }
    public string pdesc { get; set; }
    public string padmin { get; set; }
}

record Marker
{
    public int id { get; set; }
    public Guid muid { get; set; }
    public Guid tuid { get; set; }
    public int trasaid { get; set; }
    public string trasa { get; set; }
    public string rownumber { get; set; }
    public string markerid { get; set; }
    public string markerdesc { get; set; }
    public string gpsdlzka { get; set; }
    public string gpssirka { get; set; }
    public string advancedtext { get; set; }
    public DateTime? lastmodify { get; set; }
    public decimal? depth { get; set; }
    public string depth2 { get; set; }
    public decimal? gpslat { get; set; }
    public decimal? gpslong { get; set; }
    public DateTime? picturelastdel { get; set; }
}

record StoredFile
{
    public int id { get; set; }
    public string prepoj { get; set; }
    public Guid prepojid { get; set; }
    public string popis { get; set; }
    public string fileName { get; set; }
    public DateTime? zmena { get; set; }
    // Base64 of the file.
    public string fileContent { get; set; }
}

/// <summary>
/// A date sent with an offset is kept in UTC, so every answer carries Z or no offset.
/// </summary>
class UtcDateTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        DateTime d = reader.GetDateTime();
        return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d;
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value);
    }
}
