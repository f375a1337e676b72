// Engine stand-in: WWW, a web request fetched in the background. The setting WWW_MAP
// ("prefix=replacement", several joined by ';') points a URL prefix elsewhere, such as a server or
// a file on this machine, so that a run never depends on the internet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<WWW> pending = new List<WWW>();
		readonly Task<string> request;
		bool done;
		public string url;

		public WWW(string url)
		{
			this.url = url;
			foreach (string pair in (Environment.GetEnvironmentVariable("WWW_MAP") ?? "").Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && url.StartsWith(pair.Substring(0, eq))) { url = pair.Substring(eq + 1) + url.Substring(eq); break; }
			}
			string target = url;
			request = target.StartsWith("file://")
				? Task.Run(() => File.ReadAllText(new Uri(target).LocalPath))
				: client.GetStringAsync(target);
			pending.Add(this);
		}

		// As in the engine, a request is seen to finish at the start of a frame, never within one.
		internal static void BeginFrame()
		{
			foreach (WWW w in pending.ToArray())
				if (w.request.IsCompleted) { w.done = true; pending.Remove(w); }
		}

		public bool isDone { get { return done; } }
		public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
		public string error
		{
			get { return request.IsFaulted ? request.Exception.InnerException.Message : request.IsCanceled ? "Request timed out" : null; }
		}
	}
}
