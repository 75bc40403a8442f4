// Stand-in for the game's web API server and its resource download server, which are not
// available: a small HTTP server on 127.0.0.1 that answers every path ApiRequestFactory builds
// ("/api/<MethodName>", scalar arguments in the query string, object arguments as a JSON body) in
// the envelope ApiRequest reads ({code, msg, result, modifyData, dailyEvent} plus the "Player"
// header on success), from the in-memory GameState. Asset bundles ("/bundles/<file>.zip") and
// banner/card images ("/images/<name>") are served as blank placeholders (missing art).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace StandIn.Server
{
	public class GameServer
	{
		/// <summary>Request header carrying the session id (Constant.REQUEST_SID).</summary>
		public const string SidHeader = "sid";

		// A 1x1 transparent PNG: the placeholder for every banner and card image.
		static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		HttpListener listener;
		Thread thread;
		string saveFile;
		readonly Dictionary<string, byte[]> zips = new Dictionary<string, byte[]>();

		public int Port { get; private set; }

		/// <summary>"http://127.0.0.1:&lt;port&gt;", no trailing slash.</summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <summary>Host and port without the scheme, as Constant.ApiHost takes it.</summary>
		public string Host { get { return "127.0.0.1:" + Port; } }

		/// <summary>Base URL of the asset bundles (AssetBundleManager's server URL).</summary>
		public string BundleUrl { get { return Url + "/bundles/"; } }

		/// <summary>Unpacked size of each bundle file, by file name (e.g.
		/// "10001.zenrilin.popup.android.pack"); the client only accepts a bundle whose size matches
		/// its table. A file not listed here is served empty.</summary>
		public readonly Dictionary<string, long> BundleSizes = new Dictionary<string, long>();

		public GameState State { get; private set; }

		/// <summary>Receives one line per request; Console.WriteLine unless replaced.</summary>
		public Action<string> Log = Console.WriteLine;

		/// <summary>Starts serving on 127.0.0.1:port (0 picks a free port). With a save file the
		/// state is loaded from it when it exists and written back after every API call, so a later
		/// run knows the same accounts and sessions.</summary>
		public static GameServer Start(int port, string saveFile = null)
		{
			var server = new GameServer();
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			server.Port = port;
			server.saveFile = saveFile;
			server.State = new GameState(server.Url + "/images/");
			if (saveFile != null && File.Exists(saveFile))
				server.State.Data = JsonMapper.ToObject(File.ReadAllText(saveFile));
			server.listener = new HttpListener();
			server.listener.Prefixes.Add(server.Url + "/");
			server.listener.Start();
			server.thread = new Thread(server.Loop) { IsBackground = true, Name = "GameServer" };
			server.thread.Start();
			return server;
		}

		public void Stop()
		{
			listener.Close();
			thread.Join();
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					// Close() ends GetContext with an exception; that is the way out.
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					// A request the listener already refused (e.g. a POST without a length) has
					// no response left to write; the server goes on with the next one.
					Log("[server] " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string path = request.Url.AbsolutePath;
			byte[] body;
			string note;

			if (path.StartsWith("/api/"))
			{
				string name = path.Substring("/api/".Length);
				string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
				// Whoever reads or changes the state from another thread (a test) locks it as well.
				lock (State)
				{
					var call = new Call(this, name, request.QueryString, text, request.Headers[SidHeader]);
					JsonData envelope = GameApi.Answer(call);
					if ((int)envelope["code"] == 200 && call.Account != null)
						response.Headers.Set("Player", GameState.PlayerHeader(call.Account));
					response.ContentType = "application/json;charset=utf-8";
					body = Encoding.UTF8.GetBytes(Json.Text(envelope));
					note = "code " + (int)envelope["code"];
					if (saveFile != null)
						File.WriteAllText(saveFile, Json.Text(State.Data));
				}
			}
			else if (path.StartsWith("/bundles/") && path.EndsWith(".zip"))
			{
				body = Zip(Path.GetFileNameWithoutExtension(path));
				response.ContentType = "application/zip";
				note = body.Length + " bytes";
			}
			else if (path.StartsWith("/images/"))
			{
				body = BlankPng;
				response.ContentType = "image/png";
				note = body.Length + " bytes";
			}
			else
			{
				response.StatusCode = 404;
				body = new byte[0];
				note = "not found";
			}

			Log(string.Format("[server] {0} {1}{2} -> {3}", request.HttpMethod, path, request.Url.Query, note));
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		/// <summary>A zip holding one file of the registered size, all zeros.</summary>
		byte[] Zip(string fileName)
		{
			byte[] zip;
			if (zips.TryGetValue(fileName, out zip))
				return zip;
			long size;
			BundleSizes.TryGetValue(fileName, out size);
			var stream = new MemoryStream();
			using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
			using (Stream entry = archive.CreateEntry(fileName).Open())
			{
				var zeros = new byte[65536];
				for (long left = size; left > 0; left -= zeros.Length)
					entry.Write(zeros, 0, (int)Math.Min(left, zeros.Length));
			}
			zip = stream.ToArray();
			zips[fileName] = zip;
			return zip;
		}
	}
}
