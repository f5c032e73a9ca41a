// Stand-in for the game's server: per-player state, the api acts and the resource bundles, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
    public class PlayerState
    {
        public string Uuid;
        public int Power, FreePower, MaxLevel;
        public decimal Money;
        public bool Request;
        public string RequestMoney, RequestType, Account, Name, Mail;
    }

    public class Server
    {
        public readonly string Root;
        public readonly decimal LevelMoney;
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public string ResUrl => BaseUrl + "res/";
        public string ResName { get; private set; }
        public int EnergyLimit { get; private set; }
        public int AdvertiseEnergyLimit { get; private set; }
        public readonly Dictionary<string, PlayerState> Players = new Dictionary<string, PlayerState>();
        // Bundle file name → zip bytes, in list order (ui, common_data, data); ResList is the served list.
        public readonly Dictionary<string, byte[]> Bundles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        public string ResList { get; private set; }
        private readonly List<string> lines = new List<string>();
        private readonly object sync = new object();
        private HttpListener listener;

        public Server(string root, int port = 0, decimal levelMoney = 1)
        {
            Root = Path.GetFullPath(root);
            Port = port;
            LevelMoney = levelMoney;
        }

        // Printed lines (one per api1003 log), oldest first.
        public string[] Lines
        {
            get
            {
                lock (sync)
                {
                    return lines.ToArray();
                }
            }
        }

        public void Start()
        {
            string name = Setting(Root, "Name") ?? "TripleMatchingLegend";
            string res = Setting(Root, "Resource") ?? "tml";
            ResName = name + "_res.json";
            Bundles.Clear();
            ReadCfg(Path.Combine(Root, "Assets", "Data", res, "cfg.csv"));
            string data = Path.Combine(Root, "Assets", "Data");
            string lower = name.ToLowerInvariant();
            Pack(lower + "_ui.res", Path.Combine(data, res, "ui"), null);
            Pack(lower + "_common_data.res", Path.Combine(data, "common"), null);
            Pack(lower + "_data.res", Path.Combine(data, res), "ui");
            List<string> items = new List<string>();
            foreach (KeyValuePair<string, byte[]> b in Bundles)
            {
                items.Add(Json("name", b.Key, "md5", Convert.ToHexString(MD5.HashData(b.Value)).ToLowerInvariant()));
            }
            ResList = "[" + string.Join(",", items) + "]";

            Port = Port != 0 ? Port : FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            HttpListener started = listener;
            new Thread(() => Loop(started)) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        // A string field of Assets/Resources/settings.json, or null.
        public static string Setting(string root, string key)
        {
            string file = Path.Combine(root, "Assets", "Resources", "settings.json");
            if (!File.Exists(file))
            {
                return null;
            }
            Match m = Regex.Match(File.ReadAllText(file), "\"" + key + "\"\\s*:\\s*\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return port;
        }

        // cfg.csv rows are "key,value,...": two leading rows, a column-name row, then one row per setting.
        private void ReadCfg(string file)
        {
            Dictionary<string, string> cfg = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                List<string> f = new List<string>();
                foreach (Match m in Regex.Matches(line, "(?<=^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)"))
                {
                    string v = m.Value;
                    f.Add(v.StartsWith('"') && v.Length > 1 ? v.Substring(1, v.Length - 2).Replace("\"\"", "\"") : v);
                }
                if (f.Count > 1)
                {
                    cfg[f[0].Trim()] = f[1];
                }
            }
            EnergyLimit = ToInt(Get(cfg, "EnergyLimit"));
            AdvertiseEnergyLimit = ToInt(Get(cfg, "AdvertiseEnergyLimit"));
        }

        // Zips a folder (entries by relative path, fixed times so the md5 stays the same between runs).
        private void Pack(string bundle, string folder, string skip)
        {
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (string file in files)
                {
                    string rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
                    if (skip != null && rel.StartsWith(skip + "/", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    ZipArchiveEntry e = zip.CreateEntry(rel);
                    e.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream s = e.Open())
                    {
                        s.Write(File.ReadAllBytes(file));
                    }
                }
            }
            Bundles[bundle] = ms.ToArray();
        }

        private void Loop(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            string type = "application/json";
            byte[] body = null;
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                if (path.Equals("res/" + ResName, StringComparison.OrdinalIgnoreCase))
                {
                    body = Encoding.UTF8.GetBytes(ResList);
                }
                else if (path.StartsWith("res/", StringComparison.Ordinal))
                {
                    type = "application/octet-stream";
                    Bundles.TryGetValue(path.Substring(4), out body);
                }
                else
                {
                    Dictionary<string, string> form = ParseForm(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    lock (sync)
                    {
                        string answer = Act(path, form, ref type);
                        body = answer == null ? null : Encoding.UTF8.GetBytes(answer);
                    }
                }
                if (body == null)
                {
                    status = 404;
                    type = "text/plain";
                    body = Encoding.UTF8.GetBytes("not found");
                }
            }
            catch (Exception e)
            {
                status = 500;
                type = "text/plain";
                body = Encoding.UTF8.GetBytes(e.Message);
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private string Act(string act, Dictionary<string, string> form, ref string type)
        {
            string uuid = Get(form, "uuid");
            uuid = uuid == "" ? Guid.NewGuid().ToString() : uuid;
            PlayerState p;
            if (!Players.TryGetValue(uuid, out p))
            {
                p = new PlayerState { Uuid = uuid, Power = EnergyLimit, FreePower = AdvertiseEnergyLimit };
                Players[uuid] = p;
            }
            switch (act)
            {
                case "api1001":
                    return Json("uuid", p.Uuid);
                case "api1002":
                    return Json("uuid", p.Uuid, "power", p.Power, "maxLevel", p.MaxLevel, "freePower", p.FreePower);
                case "api1003":
                    string line = "log " + p.Uuid + " " + Get(form, "act") + " " + Get(form, "data");
                    lines.Add(line);
                    Console.WriteLine(line);
                    return "{}";
                case "api1004":
                    type = "text/plain";
                    string source = Get(form, "source").Trim();
                    return source == "" || source.Equals("organic", StringComparison.OrdinalIgnoreCase) ? "organic" : "AD";
                case "api1005":
                    p.MaxLevel = Math.Max(p.MaxLevel, ToInt(Get(form, "level")));
                    p.Money += LevelMoney;
                    return Json("maxLevel", p.MaxLevel, "change", LevelMoney, "jp_change", LevelMoney * 100, "kr_change", LevelMoney * 1000);
                case "api1007":
                    return Json("en_money", LevelMoney, "jp_money", LevelMoney * 100, "kr_money", LevelMoney * 1000, "cn_money", LevelMoney);
                case "api1008":
                    p.Power += ToInt(Get(form, "value"));
                    return Json("power", p.Power);
                case "api1009":
                    p.FreePower += ToInt(Get(form, "value"));
                    return Json("value", p.FreePower);
                case "api1010":
                    p.Request = true;
                    p.RequestMoney = Get(form, "money");
                    p.RequestType = Get(form, "type");
                    p.Account = Get(form, "account");
                    p.Name = Get(form, "name");
                    p.Mail = Get(form, "mail");
                    return Json("payAccount", p.Account, "payName", p.Name, "payMail", p.Mail);
                case "api1011":
                    return Json("state", p.Request ? 1 : 0);
                case "api1012":
                    return Json("money", p.Money, "jp_money", p.Money * 100, "kr_money", p.Money * 1000, "request", p.Request);
            }
            return null;
        }

        private static string Get(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : "";
        }

        private static int ToInt(string s)
        {
            double d;
            return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return form;
        }

        // {"k": v, ...} from key/value pairs; strings quoted, bools and numbers plain.
        private static string Json(params object[] kv)
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < kv.Length; i += 2)
            {
                object v = kv[i + 1];
                sb.Append(i == 0 ? "" : ",").Append(Quote((string)kv[i])).Append(':');
                sb.Append(v is bool b ? (b ? "true" : "false") : v is decimal d ? d.ToString("0.####", CultureInfo.InvariantCulture)
                    : v is int n ? n.ToString(CultureInfo.InvariantCulture) : Quote(Convert.ToString(v)));
            }
            return sb.Append('}').ToString();
        }

        private static string Quote(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            }
            return sb.Append('"').ToString();
        }
    }
}
