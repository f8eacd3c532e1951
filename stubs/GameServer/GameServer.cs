// Stand-in for the game's web server (the maker's back end): one small HTTP server on 127.0.0.1
// answering the four services the client code calls, in the formats and with the signatures the
// clients check:
//   GET  /common/ntp/v02.php?pid=<id>&sign=<nonce>   server time (ServerTime.CallServer)
//   POST /common/promo/v01.php?<nonce>               promo code, signed form (PromoCodesScript.CallServer)
//   GET  /common/privacy/privacy.txt                 privacy version text (LockPrivacy)
//   POST /common/purchase/android/v01.php            purchase check (CurrencyShopHandler.SendOnServer)
//   POST /api/chiap.php                              purchase check (ShopHandler.SendOnServer)
// It knows the same placeholder salts and ids as the client code's configuration constants and
// reads nothing from outside. WWW sends every http(s) request to Engine.ServerAddress with the URL's
// path and query and a Host header of the original host, so the server dispatches on the path.
// (A raw TcpListener, not HttpListener: HttpListener on this platform rejects requests whose Host
// header names another host unless it listens on every interface.)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public static partial class GameServer
{
    // Settings: the same values as the client code's constants.
    public static string TimeProjectId = "YOUR_TIME_PROJECT_ID";   // ServerTime.urlTimeServer
    public static string TimeSalt = "YOUR_TIME_SALT";              // ServerTime.saltTimeServer
    public static string PromoProjectId = "YOUR_PROJECT_ID";       // PromoCodesScript.ProjectName
    public static string PromoSalt = "YOUR_PROMO_SALT";            // PromoCodesScript.SaltPromoServer
    public static string CoinsPurchaseSalt = "YOUR_SALT_HERE";     // CurrencyShopHandler.Salt
    public static string BonesPurchaseSalt = "<SALT>";             // ShopHandler.Salt

    /// <summary>Known promo codes (matched ignoring case) and the text each grants; it is sent base64-encoded and signed.</summary>
    public static readonly Dictionary<string, string> PromoCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["SPACE100"] = "{\"bones\":100}",
        ["SPACECOINS"] = "{\"coins\":50}",
    };

    /// <summary>The privacy text's version that /common/privacy/privacy.txt answers.</summary>
    public static int PrivacyVersion = 1;

    /// <summary>The server's clock in Unix seconds (a test may replace it).</summary>
    public static Func<int> UnixTime = () => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    /// <summary>Recorder: one entry per request, "METHOD host/path?query", oldest first.</summary>
    public static readonly List<string> Requests = new List<string>();

    static readonly object gate = new object();
    static readonly HashSet<string> seenReceipts = new HashSet<string>();
    static TcpListener listener;
    static string address, previousAddress;
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Starts the server once; returns its base address and points UnityEngine.Engine.ServerAddress at it.</summary>
    public static string Start()
    {
        lock (gate)
        {
            if (listener == null)
            {
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
                previousAddress = UnityEngine.Engine.ServerAddress;
                var l = listener;
                new Thread(() => Accept(l)) { IsBackground = true, Name = "GameServer" }.Start();
            }
            UnityEngine.Engine.ServerAddress = address;
            return address;
        }
    }

    public static void Stop()
    {
        lock (gate)
        {
            if (listener == null) return;
            listener.Stop();
            listener = null;
            if (UnityEngine.Engine.ServerAddress == address) UnityEngine.Engine.ServerAddress = previousAddress;
            address = null;
        }
    }

    static void Accept(TcpListener l)
    {
        while (true)
        {
            TcpClient c;
            try { c = l.AcceptTcpClient(); }
            catch (Exception) { return; }
            // A thread of its own: Serve blocks on reads, and on the thread pool it would starve the
            // client's HttpClient, whose sending runs there, so the request would never come.
            new Thread(() => Serve(c)) { IsBackground = true }.Start();
        }
    }

    // ---- HTTP/1.1, one request per connection ----

    static void Serve(TcpClient c)
    {
        try
        {
            using (c)
            using (var s = c.GetStream())
            {
                s.ReadTimeout = 10000;
                var head = ReadHead(s);
                if (head == null) return;
                var lines = head.Split("\r\n");
                var first = lines[0].Split(' ');
                if (first.Length < 2) return;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var line in lines.Skip(1))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                byte[] body = new byte[0];
                if (headers.TryGetValue("Content-Length", out var len) && int.TryParse(len, out int n) && n > 0)
                {
                    body = new byte[n];
                    for (int read = 0; read < n;)
                    {
                        int r = s.Read(body, read, n - read);
                        if (r <= 0) return;
                        read += r;
                    }
                }
                string method = first[0], target = first[1];
                int q = target.IndexOf('?');
                string path = q < 0 ? target : target.Substring(0, q);
                string query = q < 0 ? "" : target.Substring(q + 1);
                headers.TryGetValue("Host", out var host);
                lock (Requests) Requests.Add(method + " " + host + target);

                var (status, type, content) = Handle(method, path, query, body);
                var reason = status == 200 ? "OK" : status == 404 ? "Not Found" : status == 403 ? "Forbidden" : "Bad Request";
                var h = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {reason}\r\nContent-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
                s.Write(h, 0, h.Length);
                s.Write(content, 0, content.Length);
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
    }

    static string ReadHead(Stream s)
    {
        var b = new List<byte>();
        while (b.Count < 65536)
        {
            int x = s.ReadByte();
            if (x < 0) return null;
            b.Add((byte)x);
            int k = b.Count;
            if (k >= 4 && b[k - 4] == '\r' && b[k - 3] == '\n' && b[k - 2] == '\r' && b[k - 1] == '\n')
                return Encoding.ASCII.GetString(b.ToArray(), 0, k - 4);
        }
        return null;
    }

    static (int, string, byte[]) Handle(string method, string path, string query, byte[] body)
    {
        switch (path)
        {
            case "/common/ntp/v02.php": return Time(query);
            case "/common/promo/v01.php": return Promo(query, body);
            case "/common/privacy/privacy.txt": return (200, "text/plain", Encoding.UTF8.GetBytes(PrivacyVersion.ToString()));
            case "/common/purchase/android/v01.php": return Purchase(body, CoinsPurchaseSalt, true);
            case "/api/chiap.php": return Purchase(body, BonesPurchaseSalt, false);
            default: return (404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }
    }

    // ---- the services ----

    /// <summary>4 bytes of Unix time (big-endian), then the 16 bytes of MD5(salt + time + query).</summary>
    static (int, string, byte[]) Time(string query)
    {
        var p = ParsePairs(query);
        if (!p.TryGetValue("pid", out var pid) || pid != TimeProjectId)
            return (403, "text/plain", Encoding.UTF8.GetBytes("unknown project"));
        int t = UnixTime();
        var r = new byte[20];
        r[0] = (byte)(t >> 24); r[1] = (byte)(t >> 16); r[2] = (byte)(t >> 8); r[3] = (byte)t;
        MD5.HashData(Encoding.UTF8.GetBytes(TimeSalt + t + query)).CopyTo(r, 4);
        return (200, "application/octet-stream", r);
    }

    /// <summary>
    /// The form (udid, code, pid, sign) is signed with MD5hex(salt + sorted "key=value" pairs + nonce),
    /// the nonce being the query. A known code answers {"value": base64 text, "sign": MD5hex(salt +
    /// "value=" + value + nonce)}; anything else answers {"error": …} without value and sign.
    /// </summary>
    static (int, string, byte[]) Promo(string nonce, byte[] body)
    {
        var form = ParsePairs(Encoding.UTF8.GetString(body));
        form.TryGetValue("sign", out var sign);
        form.Remove("sign");
        string error = null, value = null;
        if (nonce == "" || !form.ContainsKey("udid") || !form.ContainsKey("code") || !form.ContainsKey("pid")) error = "bad request";
        else if (form["pid"] != PromoProjectId) error = "unknown project";
        else if (sign != PromoSign(form, nonce)) error = "bad sign";
        else if (!PromoCodes.TryGetValue(form["code"].Trim(), out var grant)) error = "unknown code";
        else value = Convert.ToBase64String(Encoding.UTF8.GetBytes(grant));
        var answer = error != null
            ? new Dictionary<string, string> { ["error"] = error }
            : new Dictionary<string, string> { ["value"] = value, ["sign"] = PromoSign(new Dictionary<string, string> { ["value"] = value }, nonce) };
        return (200, "application/json", JsonSerializer.SerializeToUtf8Bytes(answer, json));
    }

    static string PromoSign(Dictionary<string, string> par, string nonce)
    {
        var sb = new StringBuilder(PromoSalt);
        foreach (var k in par.Keys.OrderBy(k => k, StringComparer.Ordinal)) sb.Append(k).Append('=').Append(par[k]);
        sb.Append(nonce);
        return Md5Hex(sb.ToString());
    }

    /// <summary>
    /// Body {"data": base64 receipt, "platform", "hash": MD5hex(data + salt)}; answer {"state", "first",
    /// "code", "hash"} with hash MD5hex(state + first + code + salt) for the coins shop and
    /// MD5hex(state + code + salt) for the bones shop. state "0" accepts (first "1" the first time a
    /// receipt is seen, else "0"); "1" bad hash; "2" bad request; "3" bad receipt.
    /// </summary>
    static (int, string, byte[]) Purchase(byte[] body, string salt, bool hashWithFirst)
    {
        string state, code, first = "0";
        Dictionary<string, string> req = null;
        try { req = JsonSerializer.Deserialize<Dictionary<string, string>>(body); }
        catch (JsonException) { }
        if (req == null || !req.TryGetValue("data", out var data) || !req.TryGetValue("hash", out var hash) || data == null)
        { state = "2"; code = "bad request"; }
        else if (hash != Md5Hex(data + salt)) { state = "1"; code = "bad hash"; }
        else if (Receipt(data) is not string receipt || receipt.Length == 0) { state = "3"; code = "bad receipt"; }
        else
        {
            state = "0"; code = "ok";
            lock (gate) first = seenReceipts.Add(receipt) ? "1" : "0";
        }
        var answer = new Dictionary<string, string>
        {
            ["state"] = state, ["first"] = first, ["code"] = code,
            ["hash"] = Md5Hex(hashWithFirst ? state + first + code + salt : state + code + salt),
        };
        return (200, "application/json", JsonSerializer.SerializeToUtf8Bytes(answer, json));
    }

    static string Receipt(string base64)
    {
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
        catch (FormatException) { return null; }
    }

    static Dictionary<string, string> ParsePairs(string s)
    {
        var d = new Dictionary<string, string>();
        foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
            d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
        }
        return d;
    }

    static string Md5Hex(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
}
