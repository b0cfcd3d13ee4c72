// Stand-in for the game's server: plain HTTP on 127.0.0.1 answering from the JSON files in data/.
// Args: --port N (default 5080), --data DIR, --update (every answer says 'update available'),
// --redirect (requests for the live address are redirected). data/flags.json can set both too.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed class ServerStandIn : IDisposable
{
    private readonly HttpListener m_listener = new HttpListener();
    private readonly string m_dir = Path.Combine(AppContext.BaseDirectory, "data");
    private readonly bool m_update, m_redirect;

    public string Url { get; }

    public ServerStandIn(string[] args)
    {
        int port = 5080;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--data") m_dir = args[i + 1];
        }
        JsonNode flags = Load("flags");
        m_update = args.Contains("--update") || (bool)flags["update"];
        m_redirect = args.Contains("--redirect") || (bool)flags["redirect"];
        Url = "http://127.0.0.1:" + port + "/";
        m_listener.Prefixes.Add(Url);
        m_listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        using var server = new ServerStandIn(args);
        Console.WriteLine("Server stand-in at " + server.Url + (server.m_update ? " (update)" : "") + (server.m_redirect ? " (redirect)" : ""));
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose()
    {
        m_listener.Close();
    }

    private JsonNode Load(string name)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(m_dir, name + ".json")));
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = m_listener.GetContext(); }
            catch { return; }
            try { Answer(c); }
            catch (Exception e) { Console.WriteLine("Server stand-in: " + e.Message); }
        }
    }

    private void Answer(HttpListenerContext c)
    {
        HttpListenerRequest req = c.Request;
        string path = req.Url.AbsolutePath.TrimEnd('/');
        var res = new JsonObject { ["status"] = "ok" };
        if (m_redirect && (req.Headers["X-Kanga-Base"] ?? "").Contains("live")) res["status"] = "redirect";
        else if (m_update) res["status"] = "update_available";
        else if (path == "/toast/levels")
        {
            // Levels go out in level order (the data file keeps another order).
            JsonNode order = Load("level_order");
            var ids = order["ordered_level_ids"].AsArray().Select(n => (string)n).ToList();
            var levels = Load("levels").AsArray().OrderBy(l => ids.IndexOf((string)l["id"])).Select(l => l.DeepClone());
            res["documents"] = new JsonArray(levels.Append(order).ToArray());
        }
        else if (path == "/game") res["documents"] = new JsonArray(Load("game"));
        else if (path == "/inventory") res["documents"] = Load("inventory");
        else if (path == "/player")
        {
            JsonNode player = Load("player");
            string id = req.Headers["X-Kanga-Player"];
            bool isNew = string.IsNullOrEmpty(id);
            player["id"] = isNew ? "player_" + req.Headers["X-Kanga-Install"] : id;
            res["new_player"] = isNew;
            res["documents"] = new JsonArray(player);
        }
        else
        {
            res["status"] = "not_found";
            c.Response.StatusCode = 404;
        }
        byte[] body = Encoding.UTF8.GetBytes(res.ToJsonString());
        c.Response.ContentType = "application/json";
        c.Response.OutputStream.Write(body);
        c.Response.Close();
    }
}
