// Stand-in of the Unity engine: WWW — file:// reads the file, http(s) to localhost/127.0.0.1 does a real GET, other hosts fail.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> m_Task;
		bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { Fail("Malformed URL"); return; }
			if (uri.IsFile)
			{
				try { m_Bytes = File.ReadAllBytes(uri.LocalPath); }
				catch (Exception e) { m_Error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + uri.LocalPath : e.Message; }
				m_Done = true;
			}
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.Host == "localhost" || uri.Host == "127.0.0.1"))
				m_Task = Get(url);
			else Fail("Could not resolve host: " + uri.Host);
		}

		static async Task<byte[]> Get(string url)
		{
			using (HttpResponseMessage r = await s_Http.GetAsync(url).ConfigureAwait(false))
			{
				r.EnsureSuccessStatusCode();
				return await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
			}
		}

		void Fail(string error) { m_Error = error; m_Done = true; }

		// Polled once a frame by the coroutine that waits on it; a loopback request is waited for, so runs stay repeatable.
		internal bool Poll()
		{
			if (m_Done) return true;
			try { m_Task.Wait(TimeSpan.FromSeconds(10)); }
			catch (Exception) { }
			if (!m_Task.IsCompleted) return false;
			if (m_Task.Status == TaskStatus.RanToCompletion) m_Bytes = m_Task.Result;
			else { Exception e = m_Task.Exception == null ? null : m_Task.Exception.GetBaseException(); m_Error = e == null ? "Request failed" : e.Message; }
			m_Done = true;
			return true;
		}

		public string error { get { Poll(); return m_Error; } }
		public byte[] bytes { get { Poll(); return m_Bytes; } }
		public string text { get { Poll(); return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public void Dispose() { }
	}
}
