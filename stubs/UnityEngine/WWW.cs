// Stands in for the Unity engine's WWW/WWWForm: real HTTP through HttpClient (form posts url-encoded).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
	}

	/// <summary>A POST of a form. Yielded in a coroutine it holds the frame until the answer is in (so the
	/// answer is there on the frame clock at once). error: null when the status is 2xx.</summary>
	public class WWW : CustomYieldInstruction {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] _bytes = new byte[0];
		string _error;

		public WWW(string url, WWWForm form) {
			task = Run(url, form);
		}

		async Task Run(string url, WWWForm form) {
			try {
				using (var res = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false)) {
					_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		public string error { get { task.Wait(); return _error; } }
		public byte[] bytes { get { task.Wait(); return _bytes; } }
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public override bool keepWaiting { get { task.Wait(); return false; } }
	}
}
