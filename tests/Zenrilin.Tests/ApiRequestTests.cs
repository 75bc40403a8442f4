/*
 * Tests how ApiRequest talks to the network: the URL it builds, how it handles success and error
 * answers, the retry prompt after a dropped connection, and the maintenance notice. Each test
 * opens a Game, usually logs in, starts a request coroutine on a fresh Runner and pumps frames
 * until a callback flag changes or a popup appears. Endpoint points the API host setting at a
 * local HttpListener and records each raw URL it receives. That lets tests count how many requests
 * were sent. The Endpoint is disposed inside the Game block, so the host setting is restored
 * before the Game is torn down.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	/// <summary>
	/// The network layer every job rests on: ApiRequest's query string, its answers on success and
	/// on error codes, the retry prompt and the maintenance notice, against the stand-in server or,
	/// for answers that server never gives, a small listener of this file.
	/// </summary>
	public class ApiRequestTests
	{
		/// <summary>
		/// Empty component whose only use is to host coroutines, since StartCoroutine is an
		/// instance method of MonoBehaviour.
		/// </summary>
		class Runner : MonoBehaviour { }

		static Runner NewRunner(bool keepOnLoad = false)
		{
			GameObject go = new GameObject("ApiRequestRunner");
			// DontDestroyOnLoad keeps the runner, and so its coroutine, alive when the scene
			// reloads. The dropped-connection test needs this because tapping OK reloads the scene
			// and the request must still finish.
			if (keepOnLoad)
				UnityEngine.Object.DontDestroyOnLoad(go);
			return go.AddComponent<Runner>();
		}

		/// <summary>
		/// An HTTP endpoint on a free loopback port that answers every request with answer; while it
		/// lives the API host setting points at it, and Dispose restores the setting.
		/// </summary>
		sealed class Endpoint : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			readonly Thread thread;
			readonly string previousHost;
			public readonly ConcurrentQueue<string> Urls = new ConcurrentQueue<string>();

			public Endpoint(Action<HttpListenerContext> answer)
			{
				// Binding to port 0 makes the OS pick a free port. The probe is stopped so the
				// HttpListener can take that port.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				// Host only, with no scheme; the scheme is added for the listener prefix.
				string host = IPAddress.Loopback + ":" + ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				listener.Prefixes.Add("http://" + host + "/");
				listener.Start();
				// Background thread, so it never keeps the process alive. The loop ends when
				// Dispose closes the listener and GetContext throws.
				thread = new Thread(() =>
				{
					while (true)
					{
						HttpListenerContext context;
						try { context = listener.GetContext(); }
						catch (Exception) { return; }
						// The URL is queued before answering, so even a dropped request is
						// counted.
						Urls.Enqueue(context.Request.RawUrl);
						// An exception thrown while answering is swallowed so that one failed
						// reply does not stop the loop.
						try { answer(context); }
						catch (Exception) { }
					}
				}) { IsBackground = true };
				thread.Start();
				// The earlier value may be null; setting null back in Dispose removes the
				// variable.
				previousHost = Environment.GetEnvironmentVariable(Constant.API_HOST_SETTING);
				Environment.SetEnvironmentVariable(Constant.API_HOST_SETTING, host);
			}

			public static Action<HttpListenerContext> Body(string body, string playerHeader = null)
			{
				return context =>
				{
					// The header is set before the body is written, because headers go out with
					// the first write.
					if (playerHeader != null)
						context.Response.Headers.Set("Player", playerHeader);
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					// An explicit length makes the client read exactly this many bytes instead of
					// a chunked answer.
					context.Response.ContentLength64 = bytes.Length;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				};
			}

			/// <summary>Drops the connection partway through the answer (an HttpListener's Abort alone
			/// still ends the answer cleanly).</summary>
			public static void Drop(HttpListenerContext context)
			{
				// The reply promises 100 bytes but sends one. The flush pushes that byte out
				// before Abort cuts the connection, so the client sees a short read.
				context.Response.ContentLength64 = 100;
				context.Response.OutputStream.Write(new byte[] { (byte)'{' }, 0, 1);
				context.Response.OutputStream.Flush();
				context.Response.Abort();
			}

			public void Dispose()
			{
				// The host is restored first. Close then makes GetContext throw, and Join waits
				// for the thread to exit.
				Environment.SetEnvironmentVariable(Constant.API_HOST_SETTING, previousHost);
				listener.Close();
				thread.Join();
			}
		}

		static bool Shown(string popup, string message)
		{
			// True only when the named popup is active and shows exactly this message key.
			CommonPopup p = SceneManager.Instance.Popup(popup);
			return p.gameObject.activeSelf && p.Message == message;
		}

		[Fact]
		public void SellingMonstersSendsTheArrayAsRepeatedKeysAndSavesThePlayerHeader()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData account = game.Server.State.FindBySid(SessionUtil.FindSID());
				// The first two monsters of the local inventory; the test sells these.
				long[] nums = InventoryData.Inventory.monsters.Take(2).Select(m => m.playerMonsterNum).ToArray();
				int tune = SessionUtil.FindPlayer().tune;

				List<MonsterSellResult> sold = null;
				NewRunner().StartCoroutine(ApiRequestFactory.SellMonster(nums).Send(r => sold = r));

				Assert.True(game.Run(() => sold != null));
				// Results come back in the same order as the numbers sent.
				Assert.Equal(nums, sold.Select(r => (long)r.playerMonsterNum));
				// The sale is removed from the server's account state as well as from the local
				// inventory.
				Assert.DoesNotContain(account["monsters"].Cast<JsonData>(), m => nums.Contains(long.Parse(m["playerMonsterNum"].ToString())));
				Assert.DoesNotContain(InventoryData.Inventory.monsters, m => nums.Contains(m.playerMonsterNum));
				Assert.Equal(tune + 200, SessionUtil.FindPlayer().tune);
				// The local tune matches the server's, which shows the player was refreshed from
				// the answer's Player header.
				Assert.Equal((int)account["player"]["tune"], SessionUtil.FindPlayer().tune);
			}
		}

		/// <summary>
		/// A list or array value repeats its key once per item, followed by the other args. A
		/// string is escaped as a whole: space becomes "+", and "&amp;", "=", "/" and non-ASCII
		/// characters become UTF-8 percent-escapes. With no args there is no "?".
		/// </summary>
		[Theory]
		[InlineData("list", "?ids=3&ids=4&page=2")]
		[InlineData("array", "?ids=5&ids=6")]
		[InlineData("string", "?name=a+b%26c%3Dd%2F%EA%B0%80")]
		[InlineData("none", "")]
		public void QueryStringRepeatsListsAndArraysAndEscapesStringsWhole(string args, string query)
		{
			using (var game = new Game())
			using (var endpoint = new Endpoint(Endpoint.Body("{\"code\":200,\"msg\":\"OK\",\"result\":null}")))
			{
				var request = new ApiRequest { Path = "/api/Query" };
				if (args == "list")
					request.Args = new Dictionary<string, object> { { "ids", new List<int> { 3, 4 } }, { "page", 2 } };
				else if (args == "array")
					request.Args = new Dictionary<string, object> { { "ids", new long[] { 5, 6 } } };
				else if (args == "string")
					request.Args = new Dictionary<string, object> { { "name", "a b&c=d/가" } };

				bool done = false;
				NewRunner().StartCoroutine(request.Send<object>(r => done = true));

				Assert.True(game.Run(() => done));
				// Exactly one URL was received, so the request was sent once with the expected
				// query.
				Assert.Equal(new[] { "/api/Query" + query }, endpoint.Urls.ToArray());
			}
		}

		[Fact]
		public void DroppedConnectionAsksAndSendsTheRequestAgainAfterOk()
		{
			using (var game = new Game())
			{
				game.LogIn();
				SceneManager scene = SceneManager.Instance;
				List<Theme> themes = null;
				using (var endpoint = new Endpoint(Endpoint.Drop))
				{
					NewRunner(true).StartCoroutine(ApiRequestFactory.GetThemeList().Send(r => themes = r));

					// Waits up to 20 seconds for the network-problem prompt. The hidden Cancel
					// button leaves OK as the only choice.
					Assert.True(Engine.RunUntil(() => Shown("CommonPopup", "INTERNET_PROBLEM"), 20f));
					Assert.False(scene.Popup("CommonPopup").CancelButton.activeSelf);
					// One URL means nothing was resent before the player answered the prompt.
					Assert.Single(endpoint.Urls);
				}

				// The network is back (the setting points at the server again) and the player taps OK.
				scene.Popup("CommonPopup").OnClickOk();
				Assert.True(game.Run(() => themes != null));
				Assert.NotEmpty(themes);
				Assert.True(game.Run(() => SceneManager.Instance != scene && Game.AtMain), "OK did not reload the scene");
			}
		}

		[Fact]
		public void UnreadableBodyIs9002AndGoesToTheGenericErrorPathWithoutRetry()
		{
			using (var game = new Game())
			{
				game.LogIn();
				using (var endpoint = new Endpoint(Endpoint.Body("<html>Bad gateway</html>")))
				{
					int code = 0;
					bool ok = false;
					// The error handler records the code and returns false, which does not stop
					// the alert from appearing.
					NewRunner().StartCoroutine(ApiRequestFactory.GetThemeList().Send(r => ok = true, (c, m) => { code = c; return false; }));

					// An HTML body that cannot be parsed as JSON is reported as code 9002 and
					// shown as an alert.
					Assert.True(Engine.RunUntil(() => Shown("AlertPopup", "PARSE_ERROR"), 20f));
					Assert.Equal(9002, code);
					Assert.False(ok);
					// Extra frames give any retry time to happen; one URL and no CommonPopup show
					// that none did.
					Engine.RunFrames(5);
					Assert.Single(endpoint.Urls);
					Assert.False(SceneManager.Instance.Popup("CommonPopup").gameObject.activeSelf);
				}
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ErrorCodeAppliesModifyDataAndGoesToTheHandlerOrTheScenePopup(bool handlerClaims)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Player player = SessionUtil.FindPlayer();
				long gone = InventoryData.Inventory.monsters[0].playerMonsterNum;
				string body = "{\"code\":1001,\"msg\":\"SELL_FAILED\",\"modifyData\":{\"deleteMonsterNums\":[" + gone + "]}}";
				// The header carries a different player, with the nickname base64-encoded from
				// UTF-8 and tune set to 1.
				string header = "{\"nickname\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Intruder")) + "\",\"tune\":1}";
				using (new Endpoint(Endpoint.Body(body, header)))
				{
					LoadingPopup loading = SceneManager.Instance.Popup<LoadingPopup>();
					string handled = null;
					bool ok = false;
					// ShowProgress shows the loading popup while AgreeTerm runs. The handler's
					// return value decides whether it claims the error.
					loading.ShowProgress<object>(ApiRequestFactory.AgreeTerm(), r => ok = true, (c, m) => { handled = c + " " + m; return handlerClaims; });

					Assert.True(Engine.RunUntil(() => handled != null, 20f));
					Engine.RunFrames(5);
					Assert.Equal("1001 SELL_FAILED", handled);
					Assert.False(ok);
					Assert.False(loading.gameObject.activeSelf);
					// modifyData is applied even on an error answer, so the listed monster is
					// removed.
					Assert.DoesNotContain(InventoryData.Inventory.monsters, m => m.playerMonsterNum == gone);
					// The same Player instance is kept, so a Player header on an error answer does
					// not replace the player.
					Assert.Same(player, SessionUtil.FindPlayer());
					// The scene's CommonPopup shows the message only when the handler did not
					// claim the error.
					Assert.Equal(!handlerClaims, Shown("CommonPopup", "SELL_FAILED"));
				}
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void MaintenanceShowsItsNoticeWhoseOkGoesToLoginAndCancelQuits(bool ok)
		{
			using (var game = new Game())
			{
				game.LogIn();
				long begin = FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now);
				// Java timestamps are in milliseconds, so the window runs from now to one hour
				// later (3600000 ms).
				string body = "{\"code\":9003,\"msg\":\"MAINTENANCE\",\"result\":{\"beginDtm\":" + begin + ",\"endDtm\":" + (begin + 3600000) + "}}";
				using (var endpoint = new Endpoint(Endpoint.Body(body)))
				{
					LoadingPopup loading = SceneManager.Instance.Popup<LoadingPopup>();
					bool handled = false, done = false;
					loading.ShowProgress<object>(ApiRequestFactory.AgreeTerm(), r => done = true, (c, m) => handled = true);

					Assert.True(Engine.RunUntil(() => Shown("CommonPopup", "SERVER_MAINTERNANCE"), 20f));
					CommonPopup notice = SceneManager.Instance.Popup("CommonPopup");
					Assert.True(notice.OkButton.activeSelf && notice.CancelButton.activeSelf);
					Engine.RunFrames(5);
					Assert.False(loading.gameObject.activeSelf);
					// Maintenance bypasses both the error handler and the success callback.
					Assert.False(handled || done);
					Assert.Single(endpoint.Urls);

					if (ok)
						notice.OnClickOk();
					else
						notice.SendMessage("OnClickCancel");
					Engine.RunFrames(3);
					// OK loads the login scene. Cancel stays in main and asks the engine to quit.
					Assert.Equal(ok ? "login" : "main", Application.loadedLevelName);
					Assert.Equal(!ok, Engine.QuitRequested);
				}
			}
		}
	}
}
