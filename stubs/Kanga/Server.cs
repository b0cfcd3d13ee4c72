// Stand-in for the maker's backend SDK: the server client (HTTP request queue, disk cache, auth).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using Core.Utils;
using KangaObjects;
using UnityEngine;

namespace Kanga;

public class AuthDetails
{
    public string authPlayerId;
    public int authInstallId;
    public string authGameId;
    public string authGameEditionId;

    public void initAuthInstallId(int installId) => authInstallId = installId;
}

public class RequestData
{
    public Dictionary<string, object> args = new Dictionary<string, object>();
}

public class Request
{
    public string method = "GET";
    public string endpoint;
    public CacheSearchCriteria hitCacheSearch;
    public CacheSearchCriteria[] helperCacheSearch;
    public bool cacheToDisk;
    public RequestData requestData = new RequestData();
    internal string id, group, key, query, sentTo;
    internal Action<Hashtable> onError;
    internal Action<ResponseObjectHandler> onSuccess, onCache;
    internal int cacheTimeOut, redirects;
    internal bool cacheChecked, cancelled;
}

public static class KangaRequests
{
    public class BaseOptions
    {
        public string requestGroupId;
        public int cacheTimeOut; // seconds a cached answer stands for the network; 0: always ask
        public Dictionary<string, object> args = new Dictionary<string, object>();

        public virtual void UpdateArgs(Dictionary<string, object> requestArgs)
        {
            foreach (var a in args) requestArgs[a.Key] = a.Value;
        }
    }
}

public class CacheSearchCriteria
{
    public Type type;
    public bool includeInServerResponse = true;
}

public class ResponseObjectHandler
{
    internal readonly List<ServerObjectDocument> m_hits = new(), m_helpers = new(), m_all = new();
    internal JsonElement m_root;

    public int GetNumHits() => m_hits.Count;
    public T GetHit<T>(string id) where T : ServerObjectDocument => m_hits.Find(h => h is T && h.objectID == id) as T;
    public T GetHelperObject<T>() where T : ServerObjectDocument => m_helpers.Find(h => h is T) as T;
    internal T Find<T>() where T : ServerObjectDocument => m_all.Find(h => h is T) as T;
}

public class Player : ServerObjectDocument
{
}

public static class KangaEvents
{
    public static event Action<Player> NewPlayer;

    public static void SendNewPlayerEvent(Player player) => NewPlayer?.Invoke(player);
}

public class RequestBaseBehaviour : BaseBehaviour
{
    private readonly List<BaseServer> m_servers = new List<BaseServer>();

    public void RegisterServer(BaseServer server) => m_servers.Add(server);

    protected override void OnDestroy()
    {
        base.OnDestroy();
        foreach (BaseServer s in m_servers) s.CancelRequests();
    }
}

// Requests go to SKIDZ_SERVER_URL if set, else m_baseURI; answers are delivered in Update; a
// cached answer goes to onCache before the request is sent.
public abstract class Server : MonoSingleton<Server>
{
    public class CacheEntry { public long time { get; set; } public string body { get; set; } }

    private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    protected string m_baseURI;
    public AuthDetails AuthDetails = new AuthDetails();
    internal JsonElement? m_gameSettingsJson;

    private readonly List<Request> m_queue = new List<Request>();
    private readonly ConcurrentQueue<Action> m_answers = new ConcurrentQueue<Action>();
    private Dictionary<string, CacheEntry> m_cache;
    private readonly List<Request> m_inFlight = new List<Request>();
    private bool m_started, m_paused, m_pumping, m_updateShown;
    private bool? m_newVersion;
    private int m_nextId;

    public bool IsNewVersion
    {
        get
        {
            if (m_newVersion == null)
            {
                m_newVersion = PlayerPrefs.GetString("kanga_app_version") != Application.version;
                PlayerPrefs.SetString("kanga_app_version", Application.version);
                PlayerPrefs.Save();
            }
            return m_newVersion.Value;
        }
    }

    public virtual void RegisterServerObjects()
    {
        ServerObjectFactory.RegisterType<Player>("player");
        ServerObjectFactory.RegisterType<GameSettings>("game");
        ServerObjectFactory.RegisterType<InventoryItem>("inventory_item");
    }

    public bool LoadFromPlayerPreferences()
    {
        if (!PlayerPrefs.HasKey("kanga_install_id")) return false;
        AuthDetails.initAuthInstallId(PlayerPrefs.GetInt("kanga_install_id"));
        AuthDetails.authPlayerId = PlayerPrefs.GetString("kanga_player_id");
        AuthDetails.authGameId = PlayerPrefs.GetString("kanga_game_id");
        AuthDetails.authGameEditionId = PlayerPrefs.GetString("kanga_edition_id");
        return true;
    }

    private void SaveAuth()
    {
        PlayerPrefs.SetInt("kanga_install_id", AuthDetails.authInstallId);
        PlayerPrefs.SetString("kanga_player_id", AuthDetails.authPlayerId ?? "");
        PlayerPrefs.SetString("kanga_game_id", AuthDetails.authGameId ?? "");
        PlayerPrefs.SetString("kanga_edition_id", AuthDetails.authGameEditionId ?? "");
        PlayerPrefs.Save();
    }

    public void OnApplicationLoad()
    {
        SaveAuth();
        QueueRequest(new Request { endpoint = "/player" }, null, null, HandlePlayer, null, 0);
        Request game = new Request { endpoint = "/game", cacheToDisk = true, hitCacheSearch = new CacheSearchCriteria { type = typeof(GameSettings) } };
        QueueRequest(game, null, null, h => { HandleGameSettings(h); WriteOutCache(); }, HandleGameSettings, 0);
    }

    private void HandlePlayer(ResponseObjectHandler h)
    {
        Player player = h.Find<Player>();
        if (player == null) return;
        AuthDetails.authPlayerId = player.objectID;
        SaveAuth();
        if (h.m_root.TryGetProperty("new_player", out JsonElement n) && n.ValueKind == JsonValueKind.True)
        {
            Debug.Log("[Kanga] new player " + player.objectID);
            KangaEvents.SendNewPlayerEvent(player);
        }
    }

    private void HandleGameSettings(ResponseObjectHandler h)
    {
        GameSettings s = h.Find<GameSettings>();
        if (s == null) return;
        m_gameSettingsJson = s.m_json;
        GameSettingsManager manager = FindObjectOfType<GameSettingsManager>();
        if (manager != null) manager.Apply(s.m_json);
    }

    public string QueueRequest(Request request, string groupId, Action<Hashtable> onError,
        Action<ResponseObjectHandler> onSuccess, Action<ResponseObjectHandler> onCache, int cacheTimeOut)
    {
        request.id = "req" + (++m_nextId);
        request.group = groupId;
        request.onError = onError;
        request.onSuccess = onSuccess;
        request.onCache = onCache;
        request.cacheTimeOut = cacheTimeOut;
        var args = request.requestData.args.OrderBy(a => a.Key)
            .Select(a => Uri.EscapeDataString(a.Key) + "=" + Uri.EscapeDataString(Convert.ToString(a.Value, CultureInfo.InvariantCulture)));
        request.query = args.Any() ? "?" + string.Join("&", args) : "";
        request.key = request.method + " " + request.endpoint + request.query;
        m_queue.Add(request);
        Pump();
        return request.id;
    }

    public void UnqueueRequest(string id) => Cancel(r => r.id == id);

    public void CancelGroupRequest(string group) => Cancel(r => group != null && r.group == group);

    private void Cancel(Predicate<Request> match)
    {
        m_queue.RemoveAll(match);
        m_inFlight.FindAll(match).ForEach(r => r.cancelled = true);
    }

    public void StartQueue()
    {
        m_started = true;
        _ = IsNewVersion;
        Pump();
    }

    public void PauseQueue() => m_paused = true;

    public void UnPauseQueue()
    {
        m_paused = false;
        Pump();
    }

    // Sends what is queued now (for up to 2 s) and writes the cache.
    public void FlushQueue()
    {
        DateTime end = DateTime.UtcNow.AddSeconds(2);
        while (m_started && (m_inFlight.Count > 0 || (!m_paused && m_queue.Count > 0)) && DateTime.UtcNow < end)
        {
            Thread.Sleep(5);
            Deliver();
            Pump();
        }
        WriteOutCache();
    }

    public void WriteOutCache()
    {
        if (m_cache == null) return;
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(CachePath(), JsonSerializer.Serialize(m_cache));
        }
        catch (Exception e)
        {
            Debug.LogWarning("[Kanga] cache not written: " + e.Message);
        }
    }

    protected virtual void ProcessLiveRedirect() { }

    protected virtual void ProcessUpdateAvailable() => Debug.Log("[Kanga] update available");

    protected override void Update() => Deliver();

    private void Deliver() { while (m_answers.TryDequeue(out Action a)) a(); }

    private static string CachePath() => Path.Combine(Application.persistentDataPath, "kanga_cache.json");

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    private static void Call(Action a)
    {
        try { a(); } catch (Exception e) { Debug.LogError("[Kanga] " + e); }
    }

    private void Pump()
    {
        if (!m_started || m_pumping) return;
        m_pumping = true;
        try
        {
            if (m_cache == null)
            {
                m_cache = new Dictionary<string, CacheEntry>();
                try
                {
                    if (File.Exists(CachePath())) m_cache = JsonSerializer.Deserialize<Dictionary<string, CacheEntry>>(File.ReadAllText(CachePath()));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[Kanga] cache not read: " + e.Message);
                }
            }
            Request r;
            while ((r = m_queue.Find(q => !q.cacheChecked)) != null)
            {
                r.cacheChecked = true;
                if (r.onCache == null || !m_cache.TryGetValue(r.key, out CacheEntry c)) continue;
                Call(() =>
                {
                    ResponseObjectHandler h = Parse(r, c.body);
                    Debug.Log("[Kanga] cache " + r.key + Describe(h));
                    r.onCache(h);
                });
                if (r.cacheTimeOut > 0 && Now() - c.time < r.cacheTimeOut) m_queue.Remove(r);
            }
            while (!m_paused && m_queue.Count > 0)
            {
                Request send = m_queue[0];
                m_queue.RemoveAt(0);
                m_inFlight.Add(send);
                send.sentTo = m_baseURI;
                string env = Environment.GetEnvironmentVariable("SKIDZ_SERVER_URL");
                string url = (string.IsNullOrEmpty(env) ? m_baseURI : env)?.TrimEnd('/') + send.endpoint + (send.method == "GET" ? send.query : "");
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    m_answers.Enqueue(() => Finish(send, null, "no connection"));
                else
                    Send(send, url);
            }
        }
        finally
        {
            m_pumping = false;
        }
    }

    private async void Send(Request r, string url)
    {
        string body = null, error = null;
        try
        {
            var msg = new HttpRequestMessage(new HttpMethod(r.method), url);
            msg.Headers.Add("X-Kanga-Base", r.sentTo ?? "");
            msg.Headers.Add("X-Kanga-Install", AuthDetails.authInstallId.ToString());
            msg.Headers.Add("X-Kanga-Player", AuthDetails.authPlayerId ?? "");
            if (r.method != "GET")
                msg.Content = new StringContent(JsonSerializer.Serialize(r.requestData.args), Encoding.UTF8, "application/json");
            HttpResponseMessage res = await s_http.SendAsync(msg).ConfigureAwait(false);
            body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!res.IsSuccessStatusCode) error = "HTTP " + (int)res.StatusCode;
        }
        catch (Exception e)
        {
            error = e.GetBaseException().Message;
        }
        m_answers.Enqueue(() => Finish(r, body, error));
    }

    private void Finish(Request r, string body, string error)
    {
        m_inFlight.Remove(r);
        ResponseObjectHandler h = null;
        if (error == null)
        {
            try { h = Parse(r, body); }
            catch (Exception e) { error = "bad answer: " + e.Message; }
        }
        string status = h != null && h.m_root.TryGetProperty("status", out JsonElement s) ? s.GetString() : "ok";
        if (status == "redirect" && !r.cancelled && r.redirects++ < 3)
        {
            string from = r.sentTo;
            m_queue.Insert(0, r);
            if (from == m_baseURI)
            {
                // The first redirect for this address: the queue waits for the game to move.
                PauseQueue();
                ProcessLiveRedirect();
                Debug.Log("[Kanga] " + r.key + " redirected: " + from + " -> " + m_baseURI);
            }
            Pump();
            return;
        }
        if (status == "update_available" && !m_updateShown)
        {
            m_updateShown = true;
            ProcessUpdateAvailable();
        }
        if (error == null && status != "ok") error = status;
        if (!r.cancelled && error != null)
        {
            Debug.Log("[Kanga] " + r.key + " failed: " + error);
            Call(() => r.onError?.Invoke(new Hashtable { { "error", error } }));
        }
        else if (!r.cancelled)
        {
            if (r.cacheToDisk) m_cache[r.key] = new CacheEntry { time = Now(), body = body };
            Debug.Log("[Kanga] " + r.key + Describe(h));
            Call(() => r.onSuccess?.Invoke(h));
        }
        Pump();
    }

    private static string Describe(ResponseObjectHandler h) => ": " + h.GetNumHits() + " hits " + string.Join(",", h.m_hits.Select(x => x.objectID));

    private static ResponseObjectHandler Parse(Request r, string body)
    {
        var h = new ResponseObjectHandler();
        h.m_root = JsonDocument.Parse(body).RootElement;
        if (!h.m_root.TryGetProperty("documents", out JsonElement docs)) return h;
        foreach (JsonElement d in docs.EnumerateArray())
        {
            ServerObjectDocument o = ServerObjectFactory.Create(d.TryGetProperty("type", out JsonElement t) ? t.GetString() : null);
            if (o == null) continue;
            o.Map(d);
            h.m_all.Add(o);
            if (r.hitCacheSearch?.type == null || r.hitCacheSearch.type.IsInstanceOfType(o)) h.m_hits.Add(o);
            else if (r.helperCacheSearch != null && Array.Exists(r.helperCacheSearch, c => c.type != null && c.type.IsInstanceOfType(o))) h.m_helpers.Add(o);
        }
        return h;
    }
}
