// Stands in for the score server (scores.php) that SelsarenScoresApi talks to: in memory, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class ScoreServer {
	const int TopDays = 7, TopCap = 100;
	static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	class Entry { public string gid, ver, sct, pid, text, d; public double score; public DateTime pt; }

	readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
	HttpListener listener;
	public int Port { get; private set; }
	public string AppKey { get; set; }

	public ScoreServer(int port) : this(port, "devkey") {}
	public ScoreServer(int port, string appKey) {
		AppKey = appKey;
		if (port == 0) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
		}
		Port = port;
	}

	public string Url { get { return "http://127.0.0.1:" + Port + "/scores.php"; } }

	public void Start() {
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
		listener.Start();
		HttpListener l = listener;
		new Thread(() => {
			while (l.IsListening) {
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { break; }
				Task.Run(() => Serve(ctx));
			}
		}) { IsBackground = true, Name = "ScoreServer" }.Start();
	}

	public void Stop() {
		if (listener == null) return;
		try { listener.Stop(); listener.Close(); } catch (Exception) {}
		listener = null;
	}

	void Serve(HttpListenerContext ctx) {
		int status = 200; string body;
		try {
			Dictionary<string, string> form = ReadForm(ctx.Request);
			string gid = ctx.Request.QueryString["gid"] ?? "", ver = ctx.Request.QueryString["ver"] ?? "", action = ctx.Request.QueryString["action"];
			if (action == "update") body = Update(gid, ver, Field(form, "scores"), Field(form, "scs"));
			else if (action == "fetch") body = Fetch(gid, ver, Field(form, "filters"), Field(form, "fcs"));
			else { status = 400; body = Obj("error", "unknown action"); }
		} catch (Exception e) { status = 400; body = Obj("error", e.Message); }
		try {
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		} catch (Exception) {}
	}

	bool ChecksumOk(string fields, string sum) {
		byte[] hash = SHA1.HashData(Encoding.ASCII.GetBytes(AppKey + ":" + fields));
		return string.Equals(Convert.ToHexString(hash), sum ?? "", StringComparison.OrdinalIgnoreCase);
	}

	string Update(string gid, string ver, string scores, string scs) {
		if (!ChecksumOk(scores, scs)) return Obj("request_ignored", "bad checksum");
		int saved = 0, kept = 0, skipped = 0;
		using (JsonDocument doc = JsonDocument.Parse(scores)) lock (entries) {
			foreach (JsonElement m in doc.RootElement.EnumerateArray()) {
				string sct = Str(m, "sct"), pid = Str(m, "pid"), text = Str(m, "s") ?? Str(m, "ts");
				double score;
				if (string.IsNullOrEmpty(sct) || string.IsNullOrEmpty(pid) || !ParseScore(text, out score)) { skipped++; continue; }
				DateTime pt;
				// an unset time (the client's default DateTime) or none at all takes the server's time
				if (!DateTime.TryParse(Str(m, "pt"), CultureInfo.InvariantCulture, DateTimeStyles.None, out pt) || pt.Year < 2000) pt = DateTime.Now;
				string key = gid + "\n" + ver + "\n" + sct + "\n" + pid;
				Entry old;
				if (entries.TryGetValue(key, out old) && old.score >= score) { kept++; continue; }
				entries[key] = new Entry { gid = gid, ver = ver, sct = sct, pid = pid, text = text, score = score, pt = pt, d = Str(m, "d") };
				saved++;
			}
		}
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "status", "ok" }, { "saved", saved }, { "kept", kept }, { "skipped", skipped } }, JsonOut);
	}

	string Fetch(string gid, string ver, string filters, string fcs) {
		if (!ChecksumOk(filters, fcs)) return Obj("request_ignored", "bad checksum");
		List<Entry> all;
		lock (entries) all = entries.Values.Where(e => e.gid == gid && e.ver == ver).ToList();
		HashSet<Entry> result = new HashSet<Entry>();
		using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(filters) ? "[]" : filters)) {
			if (doc.RootElement.GetArrayLength() == 0) result.UnionWith(all);
			HashSet<Entry> top = null;
			foreach (JsonElement f in doc.RootElement.EnumerateArray()) {
				IEnumerable<Entry> q = all;
				string[] scts = List(Str(f, "scts")), pids = List(Str(f, "pids")), likes = List(Str(f, "sct_likes"));
				if (scts != null) q = q.Where(e => scts.Contains(e.sct));
				if (pids != null) q = q.Where(e => pids.Contains(e.pid));
				if (likes != null) { Regex[] rs = likes.Select(Like).ToArray(); q = q.Where(e => rs.Any(r => r.IsMatch(e.sct))); }
				if (string.Equals(Str(f, "top"), "true", StringComparison.OrdinalIgnoreCase)) {
					if (top == null) {
						DateTime since = DateTime.Now.AddDays(-TopDays);
						top = new HashSet<Entry>(all.Where(e => e.pt >= since).GroupBy(e => e.sct).SelectMany(g => Best(g).Take(TopCap)));
					}
					q = q.Where(top.Contains);
				}
				result.UnionWith(q);
			}
		}
		List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
		foreach (Entry e in Best(result)) {
			Dictionary<string, string> m = new Dictionary<string, string> { { "sct", e.sct }, { "pid", e.pid }, { "s", e.text }, { "pt", e.pt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) } };
			if (e.d != null) m["d"] = e.d;
			list.Add(m);
		}
		return JsonSerializer.Serialize(list, JsonOut);
	}

	static IEnumerable<Entry> Best(IEnumerable<Entry> es) {
		return es.OrderByDescending(e => e.score).ThenBy(e => e.pt).ThenBy(e => e.pid, StringComparer.Ordinal);
	}

	static bool ParseScore(string text, out double score) {
		score = 0;
		return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out score);
	}

	// SQL LIKE: % any run, _ one character, \ escapes; case-insensitive as MySQL's default collation
	static Regex Like(string pattern) {
		StringBuilder sb = new StringBuilder("^");
		for (int i = 0; i < pattern.Length; i++) {
			char c = pattern[i];
			if (c == '\\' && i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString()));
			else if (c == '%') sb.Append(".*");
			else if (c == '_') sb.Append('.');
			else sb.Append(Regex.Escape(c.ToString()));
		}
		return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
	}

	static string[] List(string commaList) {
		if (string.IsNullOrEmpty(commaList)) return null;
		return commaList.Split(',');
	}

	static string Str(JsonElement m, string name) {
		JsonElement v;
		if (m.ValueKind != JsonValueKind.Object || !m.TryGetProperty(name, out v) || v.ValueKind == JsonValueKind.Null) return null;
		return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
	}

	static string Obj(string key, string value) { return JsonSerializer.Serialize(new Dictionary<string, string> { { key, value } }, JsonOut); }

	static string Field(Dictionary<string, string> form, string name) { string v; return form.TryGetValue(name, out v) ? v : null; }

	// application/x-www-form-urlencoded or multipart/form-data, as WWWForm may send either
	static Dictionary<string, string> ReadForm(HttpListenerRequest req) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (!req.HasEntityBody) return form;
		string body;
		using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		string type = req.ContentType ?? "";
		Match b = Regex.Match(type, "boundary=\"?([^\";]+)\"?");
		if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b.Success) {
			foreach (string part in body.Split("--" + b.Groups[1].Value)) {
				int split = part.IndexOf("\r\n\r\n");
				if (split < 0) continue;
				Match n = Regex.Match(part.Substring(0, split), "name=\"([^\"]*)\"");
				string value = part.Substring(split + 4);
				if (n.Success) form[n.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
			return form;
		}
		var q = HttpUtility.ParseQueryString(body, Encoding.UTF8);
		foreach (string k in q.AllKeys) if (k != null) form[k] = q[k];
		return form;
	}
}
