// A stand-in for the game's cloud-save server (Data.URL_PHP): an HTTP server on 127.0.0.1 that keeps saves in memory
// by id. It answers the form POST of Camp.NetSave/NetLoad (see WWW): with a `data` field it stores data under `id` and
// answers "OK"; without one it answers the data stored under `id` (empty when there is none). Any path is accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class CloudSaveServer : IDisposable {
	readonly HttpListener _listener = new HttpListener();
	readonly Dictionary<string, string> _saves = new Dictionary<string, string>();

	public string Url { get; }

	public CloudSaveServer(int port = 0) {
		if (port == 0) {   // a free port: the one the system gives a listener on port 0
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port + "/";
		_listener.Prefixes.Add(Url);
		_listener.Start();
		Task.Run(Serve);
	}

	public void Dispose() => _listener.Close();

	// One request after another until the listener is closed.
	async Task Serve() {
		while (true) {
			HttpListenerContext c;
			try { c = await _listener.GetContextAsync(); }
			catch (Exception) { return; }
			try {
				string body;
				using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
				var form = HttpUtility.ParseQueryString(body);
				string id = form["id"] ?? "", data = form["data"], answer;
				if (data != null) { _saves[id] = data; answer = "OK"; }
				else answer = _saves.TryGetValue(id, out var d) ? d : "";
				c.Response.ContentType = "text/plain; charset=utf-8";
				c.Response.Close(Encoding.UTF8.GetBytes(answer), false);
			} catch (Exception) { /* the caller went away: nothing to answer */ }
		}
	}
}
