// Stand-in for Unity's WWW and WWWForm (the engine is not on this machine): real HTTP through HttpClient, 10 s timeout.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// A GET, or a form POST (application/x-www-form-urlencoded). The members wait for the request to end.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task<(byte[] bytes, string error)> request;
		Texture2D loaded;

		public string url { get; private set; }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = Task.Run(() => Fetch(url, form));
		}

		static async Task<(byte[], string)> Fetch(string url, WWWForm form)
		{
			try
			{
				using HttpResponseMessage response = form == null
					? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				byte[] body = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) return (body, (int)response.StatusCode + " " + response.ReasonPhrase);
				return (body, null);
			}
			catch (TaskCanceledException) { return (new byte[0], "Request timeout"); }
			catch (Exception e) { return (new byte[0], e.InnerException?.Message ?? e.Message); }
		}

		internal void Wait() { request.Wait(); }

		/// <summary>
		/// These getters block until the request ends. Unity's WWW does not wait; its results are
		/// meant to be read once isDone is true.
		/// </summary>
		public string error { get { return request.Result.error; } }
		public byte[] bytes { get { return request.Result.bytes ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// null when the request failed
		public Texture2D texture
		{
			get
			{
				if (error != null) return null;
				if (loaded == null)
				{
					loaded = new Texture2D(2, 2);
					loaded.LoadImage(bytes);
				}
				return loaded;
			}
		}

	}
}
