/*
 * Gives every test a Windows Forms host and a local web server. Host runs each test body on one
 * STA thread with its own message loop, puts ucWebBrowserWebView2 on a shown form there and turns
 * its NavigationCompleted and SendErrorMsg events into awaitable tasks. Server is an HttpListener
 * on a free loopback port that records every request and answers with a registered or a generated
 * page. A test creates its Server on the test thread, then hands its body to Host.Run, which
 * blocks until the body has ended on the UI thread. With test parallelization off, one test at a
 * time uses that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using draveVo.Utillities.WebBrowser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace draveVo.Utillities.WebBrowser.Tests
{
	/// <summary>
	/// A host form with the control on it, on the one UI thread that runs the message loop for
	/// every test.
	/// </summary>
	public sealed class Host : IDisposable
	{
		/// <summary>
		/// Set by the static initializer before Host is first used; every Host and every Run uses
		/// this one thread.
		/// </summary>
		private static readonly SynchronizationContext oUi = StartUi();

		public readonly Form oForm = new Form { Width = 1000, Height = 600 };
		public readonly ucWebBrowserWebView2 oBrowser = new ucWebBrowserWebView2 { Dock = DockStyle.Fill };
		/// <summary>
		/// Replaced by NextPage and NextError; the handlers complete whichever source is current,
		/// and TrySetResult ignores any later event for a source that already has a result.
		/// </summary>
		private TaskCompletionSource<string> oPage = new TaskCompletionSource<string>();
		private TaskCompletionSource<string> oError = new TaskCompletionSource<string>();

		public Host(Action<ucWebBrowserWebView2> oSetup = null)
		{
			oBrowser.NavigationCompleted += (sender, e, content) => oPage.TrySetResult(content);
			oBrowser.SendErrorMsg += (method, message) => oError.TrySetResult(message);
			oSetup?.Invoke(oBrowser);
			oForm.Controls.Add(oBrowser);
			oForm.Show();
		}

		public ToolStripItem Button(string strName)
		{
			return ((ToolStrip)oBrowser.Controls["tsTopMenu"]).Items[strName];
		}

		// The page text of the next NavigationCompleted, and the next SendErrorMsg message.
		public Task<string> NextPage()
		{
			// A new source on each call, so an event raised before the call is not counted: take
			// it after starting a navigation and before awaiting anything else.
			return Within((oPage = new TaskCompletionSource<string>()).Task);
		}

		public Task<string> NextError()
		{
			return Within((oError = new TaskCompletionSource<string>()).Task);
		}

		public Task EngineReady()
		{
			// Polls until the control's WebView2 has its engine; Until fails the test after about
			// 15 seconds.
			return Until(() => oBrowser.WebView2?.CoreWebView2 != null);
		}

		// What WinForms does on a click or a key press: the control's protected On... method.
		public static void Raise(object oControl, string strMethod, EventArgs e)
		{
			// The runtime type of e picks the overload, and the handler runs at once on the
			// calling thread, without going through the message loop.
			oControl.GetType().GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(oControl, new object[] { e });
		}

		public static async Task Until(Func<bool> oCondition)
		{
			// Checks every 20 ms at most 750 times, about 15 seconds, then asserts once more, so a
			// condition that turned true during the last wait still passes.
			for (int i = 0; i < 750 && !oCondition(); i++)
			{
				await Task.Delay(20);
			}
			Assert.True(oCondition(), "timed out");
		}

		public static async Task<T> Within<T>(Task<T> oTask)
		{
			// Fails with TimeoutException after 15 seconds; otherwise the second await gives
			// oTask's result or rethrows its exception.
			if (await Task.WhenAny(oTask, Task.Delay(15000)) != oTask)
			{
				throw new TimeoutException();
			}
			return await oTask;
		}

		public void Dispose()
		{
			// Disposing the form also disposes the control on it.
			oForm.Dispose();
		}

		// Runs a test's body on the UI thread and waits for it.
		public static void Run(Func<Task> oBody)
		{
			TaskCompletionSource<bool> oDone = new TaskCompletionSource<bool>();
			// The async lambda runs as async void, so its exceptions are caught inside it and
			// carried to the test thread through oDone.
			oUi.Post(async o =>
			{
				try
				{
					await oBody();
					oDone.SetResult(true);
				}
				catch (Exception ex)
				{
					oDone.SetException(ex);
				}
			}, null);
			// Blocks the test thread for up to 60 seconds; GetResult then rethrows the body's own
			// exception rather than an AggregateException, so the failed assertion is what gets
			// reported.
			Assert.True(oDone.Task.Wait(60000), "the test did not end");
			oDone.Task.GetAwaiter().GetResult();
		}

		private static SynchronizationContext StartUi()
		{
			// Under Mono, HttpListener's request parsing fails once AngleSharp (in the stand-in) has
			// registered the Windows code page provider; it is readied before that.
			RuntimeHelpers.RunClassConstructor(typeof(HttpListener).Assembly.GetType("System.Net.HttpListenerRequestUriBuilder").TypeHandle);
			TaskCompletionSource<SynchronizationContext> oReady = new TaskCompletionSource<SynchronizationContext>();
			Thread oThread = new Thread(() =>
			{
				// Installed before Application.Run, so oReady hands back the Windows Forms
				// context, whose Post queues work onto this thread's message loop.
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				oReady.SetResult(SynchronizationContext.Current);
				// Runs with no main form, so the loop lasts until ExitThread is sent on domain
				// unload.
				Application.Run();
			});
			oThread.SetApartmentState(ApartmentState.STA);
			// A background thread does not keep the test process alive.
			oThread.IsBackground = true;
			oThread.Start();
			AppDomain.CurrentDomain.DomainUnload += (sender, e) => oReady.Task.Result.Send(o => Application.ExitThread(), null);
			// Blocks the first caller until the thread has installed its context.
			return oReady.Task.Result;
		}
	}

	/// <summary>
	/// Pages on 127.0.0.1: a path with no page of its own answers with a page titled by its path.
	/// </summary>
	public sealed class Server : IDisposable
	{
		private readonly HttpListener oListener = new HttpListener();
		public readonly string strRoot;
		public readonly Dictionary<string, Func<HttpListenerContext, string>> dicPages = new Dictionary<string, Func<HttpListenerContext, string>>();
		public readonly List<HttpListenerRequest> lstRequests = new List<HttpListenerRequest>();

		public Server()
		{
			// HttpListener needs a prefix that ends with a slash.
			strRoot = "http://127.0.0.1:" + FreePort() + "/";
			oListener.Prefixes.Add(strRoot);
			oListener.Start();
			// Each request is answered on its own task, so a slow page does not hold up the next
			// one; the loop ends once Close stops the listener.
			Task.Run(async () =>
			{
				while (oListener.IsListening)
				{
					HttpListenerContext oContext = await oListener.GetContextAsync();
					_ = Task.Run(() => Answer(oContext));
				}
			});
		}

		public static string Page(string strTitle, string strBody)
		{
			return "<html><head><title>" + strTitle + "</title></head><body>" + strBody + "</body></html>";
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free port, which is read back before the socket is
			// released.
			TcpListener oTcp = new TcpListener(IPAddress.Loopback, 0);
			oTcp.Start();
			int iPort = ((IPEndPoint)oTcp.LocalEndpoint).Port;
			oTcp.Stop();
			return iPort;
		}

		public List<HttpListenerRequest> Requests(string strPath)
		{
			// Locked because Answer adds requests from pool threads while a test reads them;
			// ToList hands the caller a separate list.
			lock (lstRequests)
			{
				return lstRequests.Where(o => o.Url.AbsolutePath == strPath).ToList();
			}
		}

		private void Answer(HttpListenerContext oContext)
		{
			string strPath = oContext.Request.Url.AbsolutePath;
			lock (lstRequests)
			{
				lstRequests.Add(oContext.Request);
			}
			Func<HttpListenerContext, string> oPage;
			// Example: an unregistered /go gets a page titled "/go" with the body "page /go", the
			// text the navigation tests look for.
			string strHtml = dicPages.TryGetValue(strPath, out oPage) ? oPage(oContext) : Page(strPath, "page " + strPath);
			byte[] aBytes = Encoding.UTF8.GetBytes(strHtml);
			oContext.Response.ContentType = "text/html; charset=utf-8";
			oContext.Response.OutputStream.Write(aBytes, 0, aBytes.Length);
			// Close sends the response and ends it.
			oContext.Response.Close();
		}

		public void Dispose()
		{
			oListener.Close();
		}
	}
}
