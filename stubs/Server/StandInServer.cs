// Stand-in for the outside servers the game talks to (none of them rebuilt): one small HTTP server on
// 127.0.0.1, all state in memory, plain rules read from the client's protocol.
// - POST /              the game server's methods: one session per player (a new sign-in replaces it; a
//                       session the server does not know answers error_id 2), progress merged (counts keep
//                       their maximum, flags once set stay set), requests for lives and keys between
//                       players and the gifts that answer them, friends' best scores, the level set and
//                       its hash.
// - GET /graph/...      the Graph calls FacebookMobileAdapter makes: /me, /me/friends (the other users who
//                       use the app), /me/invitable_friends (the others), each with the fields asked for;
//                       pictures under /pictures/.
// - GET /crosspromo/v1  the cross-promo feed, keeping the banners of the accepted formats; images under /cdn/.
// Graph knows a fixed few users; the Facebook SDK stand-in signs one of them in, with the token TokenOf(id).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using JObject = System.Text.Json.Nodes.JsonObject;
using UnityEngine;

public class StandInServer : IDisposable
{
    /// <summary>The users Graph knows: id, first name, last name, gender, birthday, location.</summary>
    public static readonly string[][] Users =
    {
        new[] { "100001", "Anna", "Berg", "female", "03/14/1990", "Oslo, Norway" },
        new[] { "100002", "Boris", "Kern", "male", "11/02/1985", "Riga, Latvia" },
        new[] { "100003", "Clara", "Moss", "female", "07/21/1998", "Lyon, France" },
        new[] { "100004", "David", "Stone", "male", "01/30/1979", "Leeds, United Kingdom" },
    };

    class Player
    {
        public long Session;
        public List<string> Friends = new List<string>();
        public JObject Levels = new JObject();
        public JObject Bags = new JObject();
        /// <summary>By category (get_life, get_keys, ...): the friends asking this player, and the friends who sent gifts.</summary>
        public Dictionary<string, List<string>> Requests = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> Gifts = new Dictionary<string, List<string>>();
    }

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly HashSet<string> usingApp = new HashSet<string>();
    long lastSession;

    /// <summary>The level set, as the whole text of a data/seasons reply; at first the bundled one.</summary>
    public string Levels;

    /// <summary>The cross-promo banners, in the feed's shape.</summary>
    public JsonArray Banners = JsonNode.Parse(
        "[{\"ID\":1,\"Weight\":2,\"Url\":\"https://play.example/sea-puzzle\",\"ProjectSlug\":\"sea-puzzle\",\"ProjectId\":\"201\"," +
        "\"ApplicationPlatform\":\"android\",\"StatsSendShow\":true,\"Format\":{\"Code\":\"mobile-popup-portrait-960\",\"Width\":640,\"Height\":960}," +
        "\"DisplayInfo\":{\"path\":\"/banners/sea-puzzle.png\"}}," +
        "{\"ID\":2,\"Weight\":1,\"Url\":\"https://play.example/farm-story\",\"ProjectSlug\":\"farm-story\",\"ProjectId\":\"202\"," +
        "\"ApplicationPlatform\":\"android\",\"StatsSendShow\":true,\"Format\":{\"Code\":\"mobile-popup-portrait-960\",\"Width\":640,\"Height\":960}," +
        "\"DisplayInfo\":{\"path\":\"/banners/farm-story.png\"}}]").AsArray();

    /// <summary>"http://127.0.0.1:port/".</summary>
    public string Url { get; private set; }

    public static string TokenOf(string userId) { return "standin-token-" + userId; }

    /// <summary>Listens on 127.0.0.1 at port (0: any free port).</summary>
    public StandInServer(int port = 0)
    {
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port + "/";
        Levels = File.ReadAllText(Path.Combine(StandIn.ResourcesPath, "levels.json"));
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose() { listener.Close(); }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            int status = 200;
            byte[] body;
            try
            {
                if (request.HttpMethod == "POST" && path == "/")
                    body = Encoding.UTF8.GetBytes(GameServer(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()));
                else if (path.StartsWith("/graph/"))
                    body = Encoding.UTF8.GetBytes(Graph(path.Substring(6), request.QueryString, ref status).ToJsonString());
                else if (path == "/crosspromo/v1")
                    body = Encoding.UTF8.GetBytes(Feed(request.QueryString, request.Url.Authority).ToJsonString());
                else if (IsPicture(path))
                    body = new Texture2D(2, 2, TextureFormat.RGBA32, false).EncodeToPNG();
                else
                {
                    status = 404;
                    body = new byte[0];
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }
    }

    // ---- the game server ----

    string GameServer(string text)
    {
        JObject message = JsonNode.Parse(text).AsObject();
        string method = (string)message["method"];
        JObject p = message["params"] as JObject;
        if (method == "data/seasons_hash")
            return Reply(new JObject { ["hash"] = Hash(Levels) });
        if (method == "data/seasons")
            return Levels;

        string ppid = (string)message["ppid"];
        Player me = PlayerOf(ppid);
        if (method == "authentication/start")
        {
            me.Session = ++lastSession;
            me.Friends = Strings(p["friends"]);
            return Reply(Session(me.Session));
        }
        JsonNode session = message["session"];
        if (me.Session == 0 || session == null || session.GetValue<long>() != me.Session)
            return new JObject { ["success"] = false, ["error"] = new JObject { ["message"] = "unknown session", ["error_id"] = 2 } }.ToJsonString();

        switch (method)
        {
            case "player/sync":
                Merge(me.Levels, p["levels_complete"] as JObject);
                Merge(me.Bags, p["opened_bags"] as JObject);
                JObject reply = JsonNode.Parse(Reply(Session(0))).AsObject();
                reply["sync"] = Sync(ppid, me);
                return reply.ToJsonString();
            case "user_events/post":
                foreach (string friend in Strings(p["params"]))
                {
                    List<string> asking = Mail(PlayerOf(friend).Requests, (string)p["name"]);
                    if (!asking.Contains(ppid)) asking.Add(ppid);
                }
                return Reply(Session(0));
            case "user_events/request_accept":
                foreach (string friend in Strings(p["friends"]))
                {
                    if (Mail(me.Requests, (string)p["category"]).Remove(friend))
                        Mail(PlayerOf(friend).Gifts, (string)p["category"]).Add(ppid);
                }
                return Reply(Session(0));
            case "user_events/response_accept":
                foreach (string friend in Strings(p["friends"]))
                    Mail(me.Gifts, (string)p["category"]).Remove(friend);
                return Reply(Session(0));
            case "friends/get_best_friends":
                JsonArray scores = new JsonArray();
                foreach (string friend in me.Friends)
                {
                    JsonNode level = PlayerOf(friend).Levels[p["season"].ToJsonString()]?["levels"]?[p["level"].ToJsonString()];
                    if (level != null) scores.Add(new JObject { ["ppid"] = friend, ["data"] = level.DeepClone() });
                }
                return new JObject { ["success"] = true, ["data"] = scores }.ToJsonString();
        }
        return new JObject { ["success"] = false, ["error"] = new JObject { ["message"] = "unknown method", ["error_id"] = 1 } }.ToJsonString();
    }

    JObject Sync(string ppid, Player me)
    {
        JsonArray keysAsked = new JsonArray();
        JObject livesAsked = new JObject();
        foreach (KeyValuePair<string, Player> other in players)
        {
            if (Mail(other.Value.Requests, "get_keys").Contains(ppid)) keysAsked.Add(other.Key);
            if (Mail(other.Value.Requests, "get_life").Contains(ppid)) livesAsked[other.Key] = 0;
        }
        JObject requests = new JObject();
        JObject gifts = new JObject();
        foreach (string category in new[] { "get_keys", "get_life" })
            requests[category] = new JsonArray(Mail(me.Requests, category).Select(f => (JsonNode)f).ToArray());
        foreach (string category in new[] { "get_keys", "get_life", "invited_friends", "get_boosters" })
            gifts[category] = new JsonArray(Mail(me.Gifts, category).Select(f => (JsonNode)new JObject { ["ppid"] = f, ["accepted"] = false }).ToArray());
        return new JObject
        {
            ["levels_complete"] = me.Levels.DeepClone(),
            ["opened_bags"] = me.Bags.DeepClone(),
            ["requests"] = requests,
            ["responses"] = gifts,
            ["already_sent_keys"] = keysAsked,
            ["countdown_sent_lives"] = livesAsked,
            ["posts"] = new JObject { ["get_life"] = livesAsked.Count },
        };
    }

    /// <summary>Numbers keep the larger value, true stays true, objects merge key by key.</summary>
    static void Merge(JObject into, JObject from)
    {
        if (from == null) return;
        foreach (KeyValuePair<string, JsonNode> pair in from.ToList())
        {
            JsonNode mine = into[pair.Key];
            JsonNode theirs = pair.Value;
            if (mine is JObject && theirs is JObject)
                Merge((JObject)mine, (JObject)theirs);
            else if (mine != null && theirs != null && mine.GetValueKind() == JsonValueKind.Number && theirs.GetValueKind() == JsonValueKind.Number)
                into[pair.Key] = Math.Max(mine.GetValue<long>(), theirs.GetValue<long>());
            else if (mine == null || mine.GetValueKind() != JsonValueKind.True)
                into[pair.Key] = theirs == null ? null : theirs.DeepClone();
        }
    }

    Player PlayerOf(string ppid)
    {
        Player player;
        if (!players.TryGetValue(ppid, out player)) players[ppid] = player = new Player();
        return player;
    }

    static List<string> Mail(Dictionary<string, List<string>> box, string category)
    {
        List<string> list;
        if (!box.TryGetValue(category, out list)) box[category] = list = new List<string>();
        return list;
    }

    static List<string> Strings(JsonNode array)
    {
        return array == null ? new List<string>() : array.AsArray().Select(n => (string)n).ToList();
    }

    static JObject Session(long session)
    {
        return new JObject { ["player"] = new JObject { ["session"] = session } };
    }

    static string Reply(JObject data)
    {
        return new JObject { ["success"] = true, ["data"] = data }.ToJsonString();
    }

    /// <summary>MD5 of the text in lower-case hex, as the game hashes its bundled set.</summary>
    static string Hash(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    // ---- Graph ----

    JsonNode Graph(string path, NameValueCollection query, ref int status)
    {
        // Unlike the Graph API, which also accepts the token in an Authorization bearer header,
        // only the access_token query parameter is read here. A token sent any other way gets the
        // 400 OAuthException reply.
        string[] me = Users.FirstOrDefault(u => TokenOf(u[0]) == query["access_token"]);
        if (me == null)
        {
            status = 400;
            return new JObject { ["error"] = new JObject { ["message"] = "Invalid OAuth access token.", ["type"] = "OAuthException", ["code"] = 190 } };
        }
        usingApp.Add(me[0]);
        if (path == "/me")
            return Profile(me, query["fields"]);
        if (path != "/me/friends" && path != "/me/invitable_friends")
        {
            status = 404;
            return new JObject { ["error"] = new JObject { ["message"] = "Unknown path.", ["code"] = 2500 } };
        }
        bool installed = path == "/me/friends";
        JsonArray data = new JsonArray();
        foreach (string[] user in Users)
            if (user != me && usingApp.Contains(user[0]) == installed) data.Add(Profile(user, query["fields"]));
        return new JObject { ["data"] = data };
    }

    /// <summary>The user with only the fields asked for ("picture.width(100)" asks for picture), and the id.</summary>
    JObject Profile(string[] user, string fields)
    {
        JObject all = new JObject
        {
            ["name"] = user[1] + " " + user[2],
            ["first_name"] = user[1],
            ["last_name"] = user[2],
            ["gender"] = user[3],
            ["birthday"] = user[4],
            ["location"] = new JObject { ["name"] = user[5] },
            ["picture"] = new JObject { ["data"] = new JObject { ["url"] = Url + "pictures/" + user[0] + ".png", ["is_silhouette"] = false } },
            ["installed"] = usingApp.Contains(user[0]),
        };
        JObject result = new JObject { ["id"] = user[0] };
        // Unlike the Graph API, which answers an error when a requested field does not exist on
        // the user, an unknown field is silently dropped here. Modifiers such as .width(100) are
        // cut off and ignored, so the picture URL is the same whatever size is asked for.
        foreach (string field in (fields ?? "").Split(','))
        {
            string name = field.Split('.', '(')[0];
            if (all.ContainsKey(name) && !result.ContainsKey(name)) result[name] = all[name].DeepClone();
        }
        return result;
    }

    bool IsPicture(string path)
    {
        return Users.Any(u => path == "/pictures/" + u[0] + ".png")
            || Banners.Any(b => path == "/cdn" + (string)b["DisplayInfo"]["path"]);
    }

    // ---- cross-promo ----

    JObject Feed(NameValueCollection query, string authority)
    {
        string[] formats = (query["acceptedFormats"] ?? "").Split(',');
        JsonArray banners = new JsonArray();
        foreach (JsonNode banner in Banners)
            if (formats.Contains((string)banner["Format"]["Code"])) banners.Add(banner.DeepClone());
        return new JObject
        {
            ["Banners"] = banners,
            ["ClientInfo"] = new JObject
            {
                ["CDNBaseUrl"] = "//" + authority + "/cdn",
                ["Id"] = query["clientId"],
                ["ProjectSlug"] = "match3",
                ["ProjectId"] = query["clientId"],
                ["PlatformCode"] = "android",
                ["SpaceTypeCode"] = "popup",
                ["CampaignId"] = "1",
                ["CampaignSlug"] = "standin",
            },
        };
    }
}
