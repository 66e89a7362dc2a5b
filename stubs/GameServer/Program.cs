// Local stand-in for the game's web server (game-backend.example), which can't be had here.
//
// Answers the form posts of src/Database.cs under the game's folder (/{folder}/*.php) with plain text.
// The game posts to https://game-backend.example/ and its HttpClient follows http_proxy, so each
// connection opens with "CONNECT game-backend.example:443"; this server is that proxy too: it answers
// 200, then serves TLS with the certificate that stubs/certificate.sh makes and trusts.
// Start:    bash stubs/certificate.sh game-backend.example game-backend-stand-in && dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080
// Settings: --urls (default http://127.0.0.1:5080; the port for the proxy's CONNECT),
//           GAMESERVER_DATA = JSON data file (default ./gameserver-data.json).
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Connections;

var builder = WebApplication.CreateBuilder(args);
var urls = builder.Configuration["urls"];
if (string.IsNullOrWhiteSpace(urls)) urls = "http://127.0.0.1:5080";
builder.WebHost.UseUrls(urls);
var certificate = X509Certificate2.CreateFromPemFile(
    "/usr/local/share/ca-certificates/game-backend-stand-in/game-backend.example.crt",
    "/etc/ssl/private/game-backend-stand-in/game-backend.example.key");
builder.WebHost.ConfigureKestrel(o => o.ConfigureEndpointDefaults(listen =>
{
    listen.Use(next => async connection =>
    {
        if (await AcceptConnect(connection)) await next(connection);
    });
    listen.UseHttps(certificate);
}));

var dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAMESERVER_DATA") is { Length: > 0 } p ? p : "gameserver-data.json");
var store = new Store(dataPath);

var app = builder.Build();
app.Logger.LogInformation("GameServer data file: {Path}", dataPath);

app.MapPost("/{folder}/{page}.php", async (string page, HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    string F(string key) => form[key].ToString();
    string? answer = page switch
    {
        "store" => store.StoreSave(F("identifier"), F("name"), F("email"), F("save"), F("darkmatter"), F("doubleantimatter"), F("version"), F("score")),
        "load" => store.Read(F("email"), pl => pl.Save),
        "restore" => store.Read(F("email"), pl => pl.DoubleAntimatter),
        "leaderboard" => store.Leaderboard(F("identifier"), F("email"), F("score")),
        "highscoreNeighbourhood" => store.Neighbourhood(F("identifier"), F("score")),
        "topTen" => store.TopTen(),
        "createGuild" => store.CreateGuild(F("identifier"), F("name"), F("email"), F("guildname")),
        "loadGuilds" => store.LoadGuilds(),
        _ => null,
    };
    return answer is null ? Results.NotFound() : Results.Text(answer, "text/plain; charset=utf-8");
});
app.MapFallback(() => Results.NotFound());

app.Run();
return 0;

// Reads the request head that opens a connection: a CONNECT is answered 200 and the TLS follows; anything else, 400.
static async Task<bool> AcceptConnect(ConnectionContext connection)
{
    var input = connection.Transport.Input;
    while (true)
    {
        var result = await input.ReadAsync();
        var buffer = result.Buffer;
        var head = Encoding.Latin1.GetString(buffer);
        var end = head.IndexOf("\r\n\r\n", StringComparison.Ordinal);
        if (end >= 0)
        {
            input.AdvanceTo(buffer.GetPosition(end + 4));
            var connect = head.StartsWith("CONNECT ", StringComparison.Ordinal);
            await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes(connect
                ? "HTTP/1.1 200 Connection established\r\n\r\n"
                : "HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            return connect;
        }
        input.AdvanceTo(buffer.Start, buffer.End);
        if (result.IsCompleted || buffer.Length > 8192) return false;   // closed (a port check) or no head
    }
}

class PlayerData
{
    public string Name { get; set; } = "";
    public string Save { get; set; } = "";
    public string Score { get; set; } = "";
    public string DarkMatter { get; set; } = "";
    public string DoubleAntimatter { get; set; } = "";
    public string Version { get; set; } = "";
}

class IdentifierData
{
    public string Name { get; set; } = "";
    public string Email { get; set; } = "";
    public long? Score { get; set; }   // null until the identifier posts a leaderboard score
}

class Guild
{
    public string Name { get; set; } = "";
    public int Level { get; set; } = 1;
    public List<string> Members { get; set; } = new();   // identifiers
}

class Data
{
    public Dictionary<string, PlayerData> Players { get; set; } = new();       // by e-mail
    public Dictionary<string, IdentifierData> Identifiers { get; set; } = new(); // by device identifier
    public List<Guild> Guilds { get; set; } = new();
}

class Store
{
    static readonly JsonSerializerOptions Json = new() { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly string path;
    readonly object gate = new();
    readonly Data data;

    public Store(string path)
    {
        this.path = path;
        data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path), Json) ?? new() : new();
    }

    void Save()
    {
        var dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        var tmp = path + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(data, Json));
        File.Move(tmp, path, overwrite: true);
    }

    // Names go into "name;score" lines, so ';' and line breaks must not reach the game.
    static string Clean(string s) => s.Replace(';', ',').Replace('\r', ' ').Replace('\n', ' ');
    static long ParseScore(string s) => long.TryParse(s.Trim(), out var v) ? v : 0;

    IdentifierData Id(string identifier) =>
        data.Identifiers.TryGetValue(identifier, out var d) ? d : data.Identifiers[identifier] = new();

    // Ranked identifiers, best first; ties broken by identifier so the order is stable.
    List<(string Id, string Name, long Score)> Ranking() => data.Identifiers
        .Where(kv => kv.Value.Score.HasValue)
        .Select(kv => (kv.Key, Name: Clean(kv.Value.Name.Length > 0 ? kv.Value.Name : kv.Key), kv.Value.Score!.Value))
        .OrderByDescending(e => e.Item3).ThenBy(e => e.Key, StringComparer.Ordinal)
        .ToList();

    public string StoreSave(string identifier, string name, string email, string save, string darkmatter,
                            string doubleAntimatter, string version, string score)
    {
        lock (gate)
        {
            if (!data.Players.TryGetValue(email, out var pl)) data.Players[email] = pl = new();
            (pl.Name, pl.Save, pl.Score, pl.DarkMatter, pl.DoubleAntimatter, pl.Version) =
                (name, save, score, darkmatter, doubleAntimatter, version);
            if (identifier.Length > 0)
            {
                var id = Id(identifier);
                id.Name = name;
                id.Email = email;
            }
            Save();
            return "ok";
        }
    }

    public string Read(string email, Func<PlayerData, string> field)
    {
        lock (gate)
            return data.Players.TryGetValue(email, out var pl) ? field(pl) : "resultMismatch";
    }

    public string Leaderboard(string identifier, string email, string score)
    {
        lock (gate)
        {
            var value = ParseScore(score);
            var id = Id(identifier);
            id.Score = value;
            if (email.Length > 0)
            {
                id.Email = email;
                if (data.Players.TryGetValue(email, out var pl)) pl.Score = value.ToString();
            }
            Save();
            return (1 + data.Identifiers.Count(kv => kv.Value.Score > value)).ToString();
        }
    }

    public string Neighbourhood(string identifier, string score)
    {
        lock (gate)
        {
            Id(identifier).Score = ParseScore(score);
            Save();
            var ranking = Ranking();
            var me = ranking.FindIndex(e => e.Id == identifier);
            var start = Math.Max(0, Math.Min(me - 5, ranking.Count - 10));
            var lines = new List<string> { (start + 1).ToString() };  // the game shows rank+i for row i
            for (var i = start; i < start + 10; i++)
                lines.Add(i < ranking.Count ? $"{ranking[i].Name};{ranking[i].Score}" : "-;0");
            return string.Join('\n', lines);
        }
    }

    public string TopTen()
    {
        lock (gate)
            return string.Join('\n', Ranking().Take(10).Select(e => $"{e.Name};{e.Score}"));
    }

    public string CreateGuild(string identifier, string name, string email, string guildName)
    {
        lock (gate)
        {
            guildName = Clean(guildName.Trim());
            if (guildName.Length == 0 || data.Guilds.Any(g => string.Equals(g.Name, guildName, StringComparison.OrdinalIgnoreCase)))
                return "nameTaken";
            data.Guilds.Add(new Guild { Name = guildName, Members = { identifier } });
            var id = Id(identifier);
            if (name.Length > 0) id.Name = name;
            if (email.Length > 0) id.Email = email;
            Save();
            return "nameFree";
        }
    }

    public string LoadGuilds()
    {
        lock (gate)
            return string.Join('\n', data.Guilds.Select(g => $"{g.Name};{g.Level};{g.Members.Count}"));
    }
}
