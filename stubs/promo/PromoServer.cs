// Stand-in of the cross-promotion service: a loopback HTTP server that serves the files of its folder
// (promo.json, the answer; promo.png, the blank image). Any other path is 404; the query is ignored.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace PromoStandIn
{
	public sealed class PromoServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string folder;

		/// <summary>Serves `folder` (default: stubs/promo, found above the running program) on http://127.0.0.1:port/.</summary>
		public PromoServer(int port, string folder = null)
		{
			this.folder = folder ?? FindOwnFolder();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Serve);
		}

		static string FindOwnFolder()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				var candidate = Path.Combine(dir.FullName, "stubs", "promo");
				if (File.Exists(Path.Combine(candidate, "PromoServer.cs")))
					return candidate;
			}
			throw new DirectoryNotFoundException("stubs/promo not found above " + AppContext.BaseDirectory);
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }   // stopped

				var response = context.Response;
				try
				{
					var path = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
					if (context.Request.HttpMethod == "GET" && File.Exists(path) && !path.EndsWith(".cs"))
					{
						var body = File.ReadAllBytes(path);
						response.ContentType = path.EndsWith(".json") ? "application/json" : path.EndsWith(".png") ? "image/png" : "application/octet-stream";
						response.ContentLength64 = body.Length;
						response.OutputStream.Write(body, 0, body.Length);
					}
					else
					{
						response.StatusCode = 404;
					}
				}
				catch (Exception) { response.StatusCode = 500; }
				finally { try { response.Close(); } catch (Exception) { } }
			}
		}

		public void Dispose()
		{
			if (listener.IsListening)
				listener.Stop();
			listener.Close();
		}
	}
}
