// Stand-in for the maker's backend SDK: the server client (HTTP request queue, disk cache, auth).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using Core.Utils;
using KangaObjects;
using UnityEngine;

namespace Kanga;

public class AuthDetails
{
    public string authPlayerId, authGameId, authGameEditionId;
    public int authInstallId;

    public void initAuthInstallId(int installId) => authInstallId = installId;
}

public class RequestData { public Dictionary<string, object> args = new(); }

public class Request
{
    public string method = "GET", endpoint;
    public CacheSearchCriteria hitCacheSearch;
    public CacheSearchCriteria[] helperCacheSearch;
    public bool cacheToDisk;
    public RequestData requestData = new();
    internal string id, group, path, key, sentTo;
    internal Action<Hashtable> onError;
    internal Action<ResponseObjectHandler> onSuccess, onCache;
    internal int cacheTimeOut, redirects;
    internal bool sent, cancelled;
}

public static class KangaRequests
{
    public class BaseOptions
    {
        public string requestGroupId;
        public int cacheTimeOut; // seconds a cached answer stands for the network; 0: always ask
        public Dictionary<string, object> args = new();

        public virtual void UpdateArgs(Dictionary<string, object> requestArgs) { foreach (var a in args) requestArgs[a.Key] = a.Value; }
    }
}

public class CacheSearchCriteria
{
    public Type type;
    public bool includeInServerResponse = true;
}

public class ResponseObjectHandler
{
    internal readonly List<ServerObjectDocument> m_hits = new(), m_helpers = new();
    internal JsonElement m_root;

    public int GetNumHits() => m_hits.Count;
    public T GetHit<T>(string id) where T : ServerObjectDocument => m_hits.Find(h => h is T && h.objectID == id) as T;
    public T GetHelperObject<T>() where T : ServerObjectDocument => m_helpers.Find(h => h is T) as T;
    internal T Find<T>() where T : ServerObjectDocument => m_hits.Find(h => h is T) as T;
}

public class Player : ServerObjectDocument { }

public static class KangaEvents
{
    public static event Action<Player> NewPlayer;

    public static void SendNewPlayerEvent(Player player) => NewPlayer?.Invoke(player);
}

public class RequestBaseBehaviour : BaseBehaviour
{
    private readonly List<BaseServer> m_servers = new();

    public void RegisterServer(BaseServer server) => m_servers.Add(server);

    protected override void OnDestroy() { base.OnDestroy(); m_servers.ForEach(s => s.CancelRequests()); }
}

// Requests go to SKIDZ_SERVER_URL if set, else m_baseURI; answers come in Update.
public abstract class Server : MonoSingleton<Server>
{
    public record CacheEntry(long time, string body);

    private static readonly HttpClient s_http = new() { Timeout = TimeSpan.FromSeconds(10) };
    private static readonly JsonSerializerOptions s_fields = new() { IncludeFields = true };

    protected string m_baseURI;
    public AuthDetails AuthDetails = new();
    internal JsonElement? m_gameSettingsJson;

    private readonly List<Request> m_queue = new(); // waiting and in flight
    private readonly ConcurrentQueue<Action> m_answers = new();
    private Dictionary<string, CacheEntry> m_cache;
    private bool m_started, m_paused, m_updateShown;
    private bool? m_newVersion;
    private int m_nextId;

    public bool IsNewVersion => m_newVersion ??= PlayerPrefs.GetString("kanga_app_version") != Application.version;

    public virtual void RegisterServerObjects()
    {
        ServerObjectFactory.RegisterType<Player>("player");
        ServerObjectFactory.RegisterType<GameSettings>("game");
        ServerObjectFactory.RegisterType<InventoryItem>("inventory_item");
    }

    public bool LoadFromPlayerPreferences()
    {
        if (!PlayerPrefs.HasKey("kanga_auth")) return false;
        AuthDetails = JsonSerializer.Deserialize<AuthDetails>(PlayerPrefs.GetString("kanga_auth"), s_fields);
        return true;
    }

    private void SaveAuth() => PlayerPrefs.SetString("kanga_auth", JsonSerializer.Serialize(AuthDetails, s_fields));

    public void OnApplicationLoad()
    {
        SaveAuth();
        QueueRequest(new Request { endpoint = "/player" }, null, null, HandlePlayer, null, 0);
        Request game = new Request { endpoint = "/game", cacheToDisk = true, hitCacheSearch = new CacheSearchCriteria { type = typeof(GameSettings) } };
        QueueRequest(game, null, null, h => { HandleGameSettings(h); WriteOutCache(); }, HandleGameSettings, 0);
    }

    private void HandlePlayer(ResponseObjectHandler h)
    {
        if (h.Find<Player>() is not Player player) return;
        AuthDetails.authPlayerId = player.objectID;
        SaveAuth();
        if (!h.m_root.TryGetProperty("new_player", out JsonElement n) || !n.GetBoolean()) return;
        Debug.Log("[Kanga] new player " + player.objectID);
        KangaEvents.SendNewPlayerEvent(player);
    }

    private void HandleGameSettings(ResponseObjectHandler h)
    {
        if (h.Find<GameSettings>() is not GameSettings s) return;
        m_gameSettingsJson = s.m_json;
        FindObjectOfType<GameSettingsManager>()?.Apply(s.m_json);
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
        var args = request.requestData.args.Select(a => a.Key + "=" + Uri.EscapeDataString(FormattableString.Invariant($"{a.Value}")));
        request.path = request.endpoint + (args.Any() ? "?" + string.Join("&", args) : "");
        request.key = request.method + " " + request.path;
        if (!m_started || !CheckCache(request)) m_queue.Add(request);
        Pump();
        return request.id;
    }

    public void UnqueueRequest(string id) => Cancel(r => r.id == id);

    public void CancelGroupRequest(string group) => Cancel(r => group != null && r.group == group);

    private void Cancel(Predicate<Request> match)
    {
        m_queue.FindAll(match).ForEach(r => r.cancelled = true);
        m_queue.RemoveAll(r => r.cancelled && !r.sent);
    }

    public void StartQueue()
    {
        m_started = true;
        if (IsNewVersion) PlayerPrefs.SetString("kanga_app_version", Application.version);
        m_cache = new();
        if (File.Exists(CachePath())) Try("cache not read", () => m_cache = JsonSerializer.Deserialize<Dictionary<string, CacheEntry>>(File.ReadAllText(CachePath())));
        m_queue.ToList().ForEach(r => { if (CheckCache(r)) m_queue.Remove(r); });
        Pump();
    }

    public void PauseQueue() => m_paused = true;

    public void UnPauseQueue() { m_paused = false; Pump(); }

    // Sends what is queued now (for up to 2 s) and writes the cache.
    public void FlushQueue()
    {
        DateTime end = DateTime.UtcNow.AddSeconds(2);
        while (m_started && m_queue.Exists(r => r.sent || !m_paused) && DateTime.UtcNow < end)
        {
            Thread.Sleep(5);
            Update();
        }
        WriteOutCache();
    }

    public void WriteOutCache()
    {
        if (m_cache == null) return;
        Try("cache not written", () =>
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(CachePath(), JsonSerializer.Serialize(m_cache));
        });
    }

    protected virtual void ProcessLiveRedirect() { }

    protected virtual void ProcessUpdateAvailable() => Debug.Log("[Kanga] update available");

    protected override void Update() { while (m_answers.TryDequeue(out Action a)) a(); }

    private static string CachePath() => Path.Combine(Application.persistentDataPath, "kanga_cache.json");

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    private static void Try(string what, Action a) { try { a(); } catch (Exception e) { Debug.LogWarning("[Kanga] " + what + ": " + e.Message); } }

    // Gives a cached answer to onCache; true when it is younger than cacheTimeOut and stands for the network.
    private bool CheckCache(Request r)
    {
        if (r.onCache == null || !m_cache.TryGetValue(r.key, out CacheEntry c)) return false;
        ResponseObjectHandler h = Parse(r, c.body);
        Debug.Log("[Kanga] cache " + r.key + Describe(h));
        r.onCache(h);
        return r.cacheTimeOut > 0 && Now() - c.time < r.cacheTimeOut;
    }

    private void Pump()
    {
        if (!m_started || m_paused) return;
        foreach (Request r in m_queue.Where(r => !r.sent))
        {
            r.sent = true;
            r.sentTo = m_baseURI;
            if (Application.internetReachability != NetworkReachability.NotReachable) Send(r);
            else m_answers.Enqueue(() => Finish(r, null, "no connection"));
        }
    }

    private async void Send(Request r)
    {
        string body = null, error = null;
        try
        {
            string url = Environment.GetEnvironmentVariable("SKIDZ_SERVER_URL") is { Length: > 0 } env ? env : m_baseURI;
            var msg = new HttpRequestMessage(new HttpMethod(r.method), url?.TrimEnd('/') + r.path);
            msg.Headers.Add("X-Kanga-Base", r.sentTo ?? "");
            msg.Headers.Add("X-Kanga-Install", AuthDetails.authInstallId.ToString());
            msg.Headers.Add("X-Kanga-Player", AuthDetails.authPlayerId ?? "");
            HttpResponseMessage res = await s_http.SendAsync(msg);
            body = await res.Content.ReadAsStringAsync();
            if (!res.IsSuccessStatusCode) error = "HTTP " + (int)res.StatusCode;
        }
        catch (Exception e) { error = e.GetBaseException().Message; }
        m_answers.Enqueue(() => Finish(r, body, error));
    }

    private void Finish(Request r, string body, string error)
    {
        ResponseObjectHandler h = null;
        try { if (error == null) h = Parse(r, body); }
        catch (Exception e) { error = "bad answer: " + e.Message; }
        string status = h != null && h.m_root.TryGetProperty("status", out JsonElement s) ? s.GetString() : "ok";
        string from = r.sentTo;
        if (status == "redirect" && !r.cancelled && r.redirects++ < 3)
        {
            r.sent = false;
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
        m_queue.Remove(r);
        if (status == "update_available" && !m_updateShown) { m_updateShown = true; ProcessUpdateAvailable(); }
        if (r.cancelled) return;
        if (error == null && status != "ok") error = status;
        if (error == null && r.cacheToDisk) m_cache[r.key] = new CacheEntry(Now(), body);
        Debug.Log("[Kanga] " + r.key + (error == null ? Describe(h) : " failed: " + error));
        if (error == null) r.onSuccess?.Invoke(h);
        else r.onError?.Invoke(new Hashtable { { "error", error } });
    }

    private static string Describe(ResponseObjectHandler h) => ": " + h.GetNumHits() + " hits " + string.Join(",", h.m_hits.Select(x => x.objectID));

    private static ResponseObjectHandler Parse(Request r, string body)
    {
        var h = new ResponseObjectHandler { m_root = JsonDocument.Parse(body).RootElement };
        if (!h.m_root.TryGetProperty("documents", out JsonElement docs)) return h;
        foreach (JsonElement d in docs.EnumerateArray())
        {
            ServerObjectDocument o = ServerObjectFactory.Create(d.TryGetProperty("type", out JsonElement t) ? t.GetString() : null);
            if (o == null) continue;
            o.Map(d);
            if (r.hitCacheSearch?.type == null || r.hitCacheSearch.type.IsInstanceOfType(o)) h.m_hits.Add(o);
            else if (r.helperCacheSearch != null && Array.Exists(r.helperCacheSearch, c => c.type?.IsInstanceOfType(o) == true)) h.m_helpers.Add(o);
        }
        return h;
    }
}
