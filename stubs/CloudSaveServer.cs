// Stands in for the game's cloud-save PHP server (Data.URL_PHP + PHP_SAVE / PHP_LOAD): a small HTTP/1.1 server on
// 127.0.0.1 that keeps saves in memory by id. Protocol (see the team contract): form-urlencoded POST (query fields are
// read too); with a `data` field it stores data under `id` and answers "OK"; without it answers the stored data for `id`
// (empty body when unknown). Any path is accepted. Missing id -> 400.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class CloudSaveServer : IDisposable {
	readonly TcpListener _listener;
	readonly ConcurrentDictionary<string, string> _saves = new ConcurrentDictionary<string, string>();
	volatile bool _disposed;

	public string Url { get; }

	public CloudSaveServer(int port = 0) {
		_listener = new TcpListener(IPAddress.Loopback, port);
		_listener.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
		Task.Run(AcceptLoop);
	}

	public void Dispose() {
		if (_disposed) return;
		_disposed = true;
		_listener.Stop();
	}

	async Task AcceptLoop() {
		while (!_disposed) {
			TcpClient c;
			try { c = await _listener.AcceptTcpClientAsync(); }
			catch (Exception) { if (_disposed) return; continue; }
			_ = Task.Run(() => Serve(c));
		}
	}

	async Task Serve(TcpClient client) {
		using (client) {
			try {
				var s = client.GetStream();
				s.ReadTimeout = s.WriteTimeout = 10000;
				// Head: bytes up to the blank line.
				var buf = new List<byte>();
				var one = new byte[4096];
				int end = -1;
				while (end < 0) {
					int n = await s.ReadAsync(one, 0, one.Length);
					if (n <= 0) return;
					buf.AddRange(new ArraySegment<byte>(one, 0, n));
					if (buf.Count > 65536) return;
					for (int i = Math.Max(0, buf.Count - n - 3); i + 3 < buf.Count; i++)
						if (buf[i] == 13 && buf[i + 1] == 10 && buf[i + 2] == 13 && buf[i + 3] == 10) { end = i; break; }
				}
				var all = buf.ToArray();
				string[] lines = Encoding.ASCII.GetString(all, 0, end).Split("\r\n");
				string[] req = lines[0].Split(' ');
				if (req.Length < 2) { await Answer(s, 400, ""); return; }
				var hd = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (int i = 1; i < lines.Length; i++) {
					int k = lines[i].IndexOf(':');
					if (k > 0) hd[lines[i].Substring(0, k).Trim()] = lines[i].Substring(k + 1).Trim();
				}
				int len = hd.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out var l) ? l : 0;
				if (len < 0 || len > 64 << 20) { await Answer(s, 413, ""); return; }
				if (hd.TryGetValue("Expect", out var ex) && ex.Equals("100-continue", StringComparison.OrdinalIgnoreCase)) {
					var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
					await s.WriteAsync(cont, 0, cont.Length);
				}
				var body = new MemoryStream();
				body.Write(all, end + 4, Math.Min(all.Length - end - 4, len));
				while (body.Length < len) {
					int n = await s.ReadAsync(one, 0, (int)Math.Min(one.Length, len - body.Length));
					if (n <= 0) return;
					body.Write(one, 0, n);
				}
				var form = new Dictionary<string, string>();
				string target = req[1];
				int q = target.IndexOf('?');
				if (q >= 0) ParseForm(target.Substring(q + 1), form);
				ParseForm(Encoding.UTF8.GetString(body.ToArray()), form);
				if (!form.TryGetValue("id", out var id) || id.Length == 0) { await Answer(s, 400, "NG"); return; }
				if (form.TryGetValue("data", out var data)) {
					_saves[id] = data;
					await Answer(s, 200, "OK");
				} else {
					await Answer(s, 200, _saves.TryGetValue(id, out var d) ? d : "");
				}
			} catch (Exception) { /* broken connection: nothing to answer */ }
		}
	}

	static void ParseForm(string text, Dictionary<string, string> form) {
		foreach (var pair in text.Split('&')) {
			if (pair.Length == 0) continue;
			int k = pair.IndexOf('=');
			string key = k < 0 ? pair : pair.Substring(0, k), val = k < 0 ? "" : pair.Substring(k + 1);
			form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(val.Replace('+', ' '));
		}
	}

	static async Task Answer(Stream s, int code, string text) {
		byte[] b = Encoding.UTF8.GetBytes(text);
		string reason = code == 200 ? "OK" : code == 400 ? "Bad Request" : "Payload Too Large";
		byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + code + " " + reason + "\r\nContent-Type: text/plain; charset=utf-8\r\n" +
			"Content-Length: " + b.Length + "\r\nConnection: close\r\n\r\n");
		await s.WriteAsync(h, 0, h.Length);
		await s.WriteAsync(b, 0, b.Length);
		await s.FlushAsync();
	}
}
