// Stand-in for the WebView2 SDK's core types and for the Edge WebView2 runtime that they drive,
// a renderer that Linux does not have. Only the members that src/ calls are here. Pages are
// loaded with HttpClient, parsed with AngleSharp, and their scripts run in Jint; every event is
// raised on the thread that created the engine (the UI thread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Parser;
using Jint;
using Jint.Native;
using Jint.Native.Json;

namespace Microsoft.Web.WebView2.Core
{
	public enum CoreWebView2WebErrorStatus { Unknown = 0, CannotConnect = 12, OperationCanceled = 14 }

	public enum CoreWebView2ProcessFailedReason { Unexpected = 0, Unresponsive = 1 }

	public enum CoreWebView2WebResourceContext { All = 0 }

	public class CoreWebView2EnvironmentOptions { }

	public class CoreWebView2Environment
	{
		// One cookie store a profile; the addresses visited let the whole store be listed.
		internal CookieContainer oCookies = new CookieContainer();
		internal readonly HashSet<Uri> oVisited = new HashSet<Uri>();
		internal readonly HttpClient oHttpClient = new HttpClient(new HttpClientHandler { UseCookies = false });

		/// <summary>
		/// All three arguments are ignored here: each call gives a new environment whose cookies
		/// live only in memory, whereas the runtime keeps a profile, cookies included, in the user
		/// data folder and can run a browser from the given folder.
		/// </summary>
		public static async Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
		{
			await Task.Yield();
			return new CoreWebView2Environment();
		}
	}

	/// <summary>
	/// The stub only stores these values, and only IsWebMessageEnabled changes what it does (Post
	/// checks it), whereas the runtime applies each one to the page.
	/// </summary>
	public class CoreWebView2Settings
	{
		public bool IsZoomControlEnabled { get; set; } = true;
		public bool AreDefaultContextMenusEnabled { get; set; } = true;
		public bool AreDevToolsEnabled { get; set; } = true;
		public bool AreDefaultScriptDialogsEnabled { get; set; } = true;
		public bool IsWebMessageEnabled { get; set; } = true;
		public bool IsStatusBarEnabled { get; set; } = true;
	}

	public class CoreWebView2
	{
		// The page's own objects, over the values that the host hands in as __title and __text.
		private const string PAGE = @"var window = this, __listeners = {};
var document = { title: __title, body: { innerText: __text },
	addEventListener: function (t, f) { (__listeners[t] = __listeners[t] || []).push(f); } };
window.chrome = { webview: { postMessage: function (m) { __post(m); } } };
window.open = function (u) { __open(String(u)); return null; };
function __dispatch(t, k) { (__listeners[t] || []).forEach(function (f) { f({ type: t, key: k }); }); }";

		private readonly CoreWebView2Environment oEnvironment;
		private readonly Action<string, string> oShown;
		private readonly SynchronizationContext oContext = SynchronizationContext.Current;
		private readonly List<string> lstScripts = new List<string>();
		private readonly List<Regex> lstFilters = new List<Regex>();
		private readonly List<string[]> lstHistory = new List<string[]>();
		private int iHistory = -1;
		private CancellationTokenSource oLoading;
		private Engine oEngine;

		internal CoreWebView2(CoreWebView2Environment oEnvironment, Action<string, string> oShown)
		{
			this.oEnvironment = oEnvironment;
			this.oShown = oShown;
			CookieManager = new CoreWebView2CookieManager(oEnvironment);
			Show("");
		}

		public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
		public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
		public event EventHandler<CoreWebView2DOMContentLoadedEventArgs> DOMContentLoaded;
		public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;
		public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;
		public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
		public event EventHandler<CoreWebView2ProcessFailedEventArgs> ProcessFailed;

		public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
		public CoreWebView2CookieManager CookieManager { get; }
		public string Source { get; private set; } = "about:blank";
		public string DocumentTitle { get; private set; } = "";
		public bool CanGoBack { get { return iHistory > 0; } }
		public bool CanGoForward { get { return iHistory < lstHistory.Count - 1; } }

		public void Navigate(string uri)
		{
			Load(new Uri(uri).AbsoluteUri, null, true);
		}

		public void NavigateToString(string htmlContent)
		{
			Load("about:blank", htmlContent, true);
		}

		public void GoBack()
		{
			if (CanGoBack)
			{
				iHistory--;
				LoadEntry();
			}
		}

		public void GoForward()
		{
			if (CanGoForward)
			{
				iHistory++;
				LoadEntry();
			}
		}

		public void Reload()
		{
			if (iHistory >= 0)
			{
				LoadEntry();
			}
		}

		private void LoadEntry()
		{
			Load(lstHistory[iHistory][0], lstHistory[iHistory][1], false);
		}

		public void Stop()
		{
			oLoading?.Cancel();
		}

		// No printer here: the print dialog is one line naming the page.
		public void ShowPrintUI()
		{
			Console.WriteLine("Print: " + Source);
		}

		public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
		{
			lstScripts.Add(javaScript);
			return Task.FromResult(lstScripts.Count.ToString());
		}

		public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext ResourceContext)
		{
			lstFilters.Add(new Regex("^" + Regex.Escape(uri).Replace("\\*", ".*") + "$"));
		}

		public async Task<string> ExecuteScriptAsync(string javaScript)
		{
			await Task.Yield();
			return Run(javaScript);
		}

		internal void Dispatch(string strType, string strKey)
		{
			Run(string.Format("__dispatch('{0}', {1})", strType, strKey == null ? "undefined" : "'" + strKey + "'"));
		}

		private async void Load(string strUri, string strHtml, bool bNewEntry)
		{
			oLoading?.Cancel();
			CancellationTokenSource oCancel = oLoading = new CancellationTokenSource();
			await Task.Yield();
			CoreWebView2NavigationStartingEventArgs oStarting = new CoreWebView2NavigationStartingEventArgs(strUri);
			NavigationStarting?.Invoke(this, oStarting);
			if (oStarting.Cancel)
			{
				return;
			}
			try
			{
				if (strHtml == null)
				{
					HttpRequestMessage oRequest = new HttpRequestMessage(HttpMethod.Get, strUri);
					if (lstFilters.Any(o => o.IsMatch(strUri)))
					{
						CoreWebView2WebResourceRequestedEventArgs oArgs = new CoreWebView2WebResourceRequestedEventArgs();
						// Raised only for the top-level page, with a request whose headers start
						// empty, whereas the runtime raises it for each matching request,
						// subresources included, and hands over the request's own headers.
						WebResourceRequested?.Invoke(this, oArgs);
						foreach (KeyValuePair<string, string> kvp in oArgs.Request.Headers.dicHeaders)
						{
							oRequest.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
						}
					}
					string strCookies = oEnvironment.oCookies.GetCookieHeader(oRequest.RequestUri);
					if (strCookies != "")
					{
						oRequest.Headers.TryAddWithoutValidation("Cookie", strCookies);
					}
					using (HttpResponseMessage oResponse = await oEnvironment.oHttpClient.SendAsync(oRequest, oCancel.Token))
					{
						Uri oFinal = oResponse.RequestMessage.RequestUri;
						IEnumerable<string> lstSetCookies;
						if (oResponse.Headers.TryGetValues("Set-Cookie", out lstSetCookies))
						{
							foreach (string strSetCookie in lstSetCookies)
							{
								oEnvironment.oCookies.SetCookies(oFinal, strSetCookie);
							}
						}
						oEnvironment.oVisited.Add(oFinal);
						strUri = oFinal.AbsoluteUri;
						strHtml = await oResponse.Content.ReadAsStringAsync();
					}
				}
				oCancel.Token.ThrowIfCancellationRequested();
			}
			catch (Exception ex)
			{
				CoreWebView2WebErrorStatus eStatus = oCancel.IsCancellationRequested ? CoreWebView2WebErrorStatus.OperationCanceled
					: ex is HttpRequestException ? CoreWebView2WebErrorStatus.CannotConnect : CoreWebView2WebErrorStatus.Unknown;
				NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(false, eStatus));
				return;
			}
			if (bNewEntry)
			{
				lstHistory.RemoveRange(iHistory + 1, lstHistory.Count - iHistory - 1);
				lstHistory.Add(new[] { strUri, strUri == "about:blank" ? strHtml : null });
				iHistory = lstHistory.Count - 1;
			}
			Source = strUri;
			oShown(Source, Show(strHtml));
			DOMContentLoaded?.Invoke(this, new CoreWebView2DOMContentLoadedEventArgs());
			NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true, CoreWebView2WebErrorStatus.Unknown));
		}

		// A new document: its own script engine, the scripts added for every document, then its own.
		private string Show(string strHtml)
		{
			AngleSharp.Html.Dom.IHtmlDocument oDocument = new HtmlParser().ParseDocument(strHtml);
			// Only inline script text runs: a script's src, styles and images are never fetched,
			// while the runtime loads them all.
			List<string> lstPageScripts = oDocument.Scripts.Select(o => o.Text).ToList();
			foreach (AngleSharp.Dom.IElement oElement in oDocument.QuerySelectorAll("script, style").ToList())
			{
				oElement.Remove();
			}
			DocumentTitle = oDocument.Title ?? "";
			string strText = Regex.Replace((oDocument.Body?.TextContent ?? "").Trim(), @"[ \t]*\n\s*", "\n");
			oEngine = new Engine(o => o.TimeoutInterval(TimeSpan.FromSeconds(3)));
			oEngine.SetValue("__title", DocumentTitle).SetValue("__text", strText);
			oEngine.SetValue("__post", new Action<JsValue>(Post)).SetValue("__open", new Action<string>(Open));
			oEngine.Execute(PAGE);
			foreach (string strScript in lstScripts.Concat(lstPageScripts))
			{
				Run(strScript);
			}
			return strText;
		}

		// The result as JSON; "null" for undefined or a script error. A script that runs too long
		// is stopped, as the engine does with a page that stops answering.
		private string Run(string strScript)
		{
			try
			{
				JsValue oResult = oEngine.Evaluate(strScript);
				JsValue oJson = oResult.IsUndefined() ? oResult : new JsonSerializer(oEngine).Serialize(oResult);
				return oJson.IsString() ? oJson.AsString() : "null";
			}
			catch (TimeoutException)
			{
				Raise(() => ProcessFailed?.Invoke(this, new CoreWebView2ProcessFailedEventArgs()));
			}
			catch (Exception)
			{
			}
			return "null";
		}

		private void Post(JsValue oMessage)
		{
			if (Settings.IsWebMessageEnabled)
			{
				string strMessage = oMessage.IsString() ? oMessage.AsString() : null;
				Raise(() => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(strMessage)));
			}
		}

		// No window of its own is opened here, handled or not.
		private void Open(string strUrl)
		{
			Raise(() => NewWindowRequested?.Invoke(this, new CoreWebView2NewWindowRequestedEventArgs(strUrl)));
		}

		private void Raise(Action oAction)
		{
			oContext.Post(o => oAction(), null);
		}
	}

	public class CoreWebView2CookieManager
	{
		private readonly CoreWebView2Environment oEnvironment;

		internal CoreWebView2CookieManager(CoreWebView2Environment oEnvironment)
		{
			this.oEnvironment = oEnvironment;
		}

		// Copies: changing one leaves the store as it is.
		public Task<List<CoreWebView2Cookie>> GetCookiesAsync(string uri)
		{
			List<CoreWebView2Cookie> lstCookies = new List<CoreWebView2Cookie>();
			foreach (Uri oUri in string.IsNullOrEmpty(uri) ? oEnvironment.oVisited.ToArray() : new[] { new Uri(uri) })
			{
				foreach (Cookie oCookie in oEnvironment.oCookies.GetCookies(oUri))
				{
					if (!lstCookies.Any(o => o.Is(oCookie)))
					{
						lstCookies.Add(new CoreWebView2Cookie(oCookie));
					}
				}
			}
			return Task.FromResult(lstCookies);
		}

		public void DeleteCookie(CoreWebView2Cookie cookie)
		{
			CookieContainer oKept = new CookieContainer();
			foreach (Uri oUri in oEnvironment.oVisited)
			{
				foreach (Cookie oCookie in oEnvironment.oCookies.GetCookies(oUri))
				{
					if (!cookie.Is(oCookie))
					{
						oKept.Add(oUri, oCookie);
					}
				}
			}
			oEnvironment.oCookies = oKept;
		}

		public void DeleteAllCookies()
		{
			oEnvironment.oCookies = new CookieContainer();
		}
	}

	public class CoreWebView2Cookie
	{
		private readonly string strDomain, strPath;

		internal CoreWebView2Cookie(Cookie oCookie)
		{
			Name = oCookie.Name;
			Value = oCookie.Value;
			strDomain = oCookie.Domain;
			strPath = oCookie.Path;
		}

		public string Name { get; }
		public string Value { get; set; }

		internal bool Is(Cookie oCookie)
		{
			return oCookie.Name == Name && oCookie.Domain == strDomain && oCookie.Path == strPath;
		}
	}

	public class CoreWebView2InitializationCompletedEventArgs : EventArgs { }

	public class CoreWebView2DOMContentLoadedEventArgs : EventArgs { }

	public class CoreWebView2NavigationStartingEventArgs : EventArgs
	{
		internal CoreWebView2NavigationStartingEventArgs(string strUri) { Uri = strUri; }
		public string Uri { get; }
		public bool Cancel { get; set; }
	}

	public class CoreWebView2NavigationCompletedEventArgs : EventArgs
	{
		internal CoreWebView2NavigationCompletedEventArgs(bool bIsSuccess, CoreWebView2WebErrorStatus eStatus)
		{
			IsSuccess = bIsSuccess;
			WebErrorStatus = eStatus;
		}
		public bool IsSuccess { get; }
		public CoreWebView2WebErrorStatus WebErrorStatus { get; }
	}

	public class CoreWebView2HttpRequestHeaders
	{
		internal readonly Dictionary<string, string> dicHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public void SetHeader(string name, string value) { dicHeaders[name] = value; }
	}

	public class CoreWebView2WebResourceRequest
	{
		public CoreWebView2HttpRequestHeaders Headers { get; } = new CoreWebView2HttpRequestHeaders();
	}

	public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
	{
		public CoreWebView2WebResourceRequest Request { get; } = new CoreWebView2WebResourceRequest();
	}

	public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
	{
		private readonly string strMessage;
		internal CoreWebView2WebMessageReceivedEventArgs(string strMessage) { this.strMessage = strMessage; }

		// A message that is not a string can't be read as one.
		public string TryGetWebMessageAsString()
		{
			if (strMessage == null)
			{
				throw new ArgumentException("The message is not a string.");
			}
			return strMessage;
		}
	}

	public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
	{
		internal CoreWebView2NewWindowRequestedEventArgs(string strUri) { Uri = strUri; }
		public string Uri { get; }
		public bool Handled { get; set; }
	}

	// The page's script stopped answering; its process is still running.
	public class CoreWebView2ProcessFailedEventArgs : EventArgs
	{
		/// <summary>
		/// All three values are fixed, whereas the runtime reports the failure's actual reason,
		/// exit code and process.
		/// </summary>
		public CoreWebView2ProcessFailedReason Reason { get { return CoreWebView2ProcessFailedReason.Unresponsive; } }
		public int ExitCode { get { return 259; } }
		public string ProcessDescription { get { return ""; } }
	}
}
