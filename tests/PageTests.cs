/*
 * Checks what passes between the page and the host through ucWebBrowserWebView2: HTML set
 * directly, messages posted by a page script, mouse and Enter presses on the WebView2 control,
 * window.open calls, scripts run by the host, and a back colour kept across navigations. Each test
 * runs on Host's UI thread and waits through Within or NextPage, so a missing event ends in a
 * timeout.
 */
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace draveVo.Utillities.WebBrowser.Tests
{
	public class PageTests
	{
		[Fact]
		public void SetDocumentTextShowsTheGivenHtml()
		{
			Host.Run(async () =>
			{
				using (Host oHost = new Host())
				{
					await oHost.EngineReady();
					oHost.oBrowser.SetDocumentText("<html><body><p>Given text</p></body></html>");
					// NextPage gives the body's text alone, without tags.
					Assert.Equal("Given text", await oHost.NextPage());
				}
			});
		}

		[Fact]
		public void PageMessagesMouseAndEnterReachTheHost()
		{
			using (Server oServer = new Server())
			{
				oServer.dicPages["/post"] = c => Server.Page("post", "<script>window.chrome.webview.postMessage('from page')</script>");
				// The whole test runs twice, once for each AllowPreviewKeyDown value, each time
				// with a new Host.
				foreach (bool bPreviewKeyDown in new[] { true, false })
				{
					Host.Run(async () =>
					{
						TaskCompletionSource<string> oMessage = new TaskCompletionSource<string>();
						TaskCompletionSource<bool> oMouse = new TaskCompletionSource<bool>();
						bool bEnter = false;
						using (Host oHost = new Host(o =>
						{
							o.AllowPreviewKeyDown = bPreviewKeyDown;
							o.WebMessageReceived += (sender, e) => oMessage.TrySetResult(e.TryGetWebMessageAsString());
							o.MouseDownCompleted += (sender, e) => oMouse.TrySetResult(true);
							o.KeyDownCompleted += (sender, e) => bEnter = true;
							o.Navigate(oServer.strRoot + "post");
						}))
						{
							Assert.Equal("from page", await Host.Within(oMessage.Task));
							await oHost.NextPage();
							// Raise calls the protected handlers directly; the WebView2 passes
							// Enter to the page's keydown listeners and the press to its mousedown
							// listeners.
							Host.Raise(oHost.oBrowser.WebView2, "OnKeyDown", new KeyEventArgs(Keys.Enter));
							Host.Raise(oHost.oBrowser.WebView2, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
							Assert.True(await Host.Within(oMouse.Task));
							// KeyDownCompleted is expected only when AllowPreviewKeyDown is true;
							// the key is raised first and the mouse event awaited before bEnter is
							// read.
							Assert.Equal(bPreviewKeyDown, bEnter);
						}
					});
				}
			}
		}

		[Fact]
		public void WindowOpenGoesToTheHostAsClickOpenLinkNewWindow()
		{
			using (Server oServer = new Server())
			{
				// window.open runs while the page loads; NewWindowRequested carries its address,
				// and the host is expected to receive it as ClickOpenLinkNewWindow.
				oServer.dicPages["/open"] = c => Server.Page("open", "<script>window.open('" + oServer.strRoot + "new')</script>");
				Host.Run(async () =>
				{
					TaskCompletionSource<string> oNewWindow = new TaskCompletionSource<string>();
					using (Host oHost = new Host(o =>
					{
						o.ClickOpenLinkNewWindow += url => oNewWindow.TrySetResult(url);
						o.Navigate(oServer.strRoot + "open");
					}))
					{
						Assert.Equal(oServer.strRoot + "new", await Host.Within(oNewWindow.Task));
					}
				});
			}
		}

		[Fact]
		public void ExecuteScriptRunsInThePageAndAScriptThatNeverEndsIsReported()
		{
			Host.Run(async () =>
			{
				TaskCompletionSource<string> oMessage = new TaskCompletionSource<string>();
				using (Host oHost = new Host(o => o.WebMessageReceived += (sender, e) => oMessage.TrySetResult(e.TryGetWebMessageAsString())))
				{
					await oHost.EngineReady();
					// Before any navigation the document title is empty, so the message is exactly
					// "script ran".
					oHost.oBrowser.ExecuteScript("window.chrome.webview.postMessage(document.title + 'script ran')");
					Assert.Equal("script ran", await Host.Within(oMessage.Task));

					// Taken before the script runs, so an error reported while ExecuteScript runs
					// is not missed.
					Task<string> oError = oHost.NextError();
					// The engine stops this script at its 3-second limit and raises ProcessFailed
					// with reason Unresponsive, which is expected back through SendErrorMsg.
					oHost.oBrowser.ExecuteScript("while (true) { }");
					Assert.StartsWith("ProcessFailed, Reason : Unresponsive", await oError);
				}
			});
		}

		[Fact]
		public void SetBackColorHoldsThroughANavigation()
		{
			using (Server oServer = new Server())
			{
				Host.Run(async () =>
				{
					string strError = null;
					using (Host oHost = new Host(o =>
					{
						o.SendErrorMsg += (method, message) => strError = message;
						// Set in the setup, before the engine exists; strError stays null only if
						// this raised no error.
						o.SetBackColor(Color.LightGreen);
					}))
					{
						Assert.Equal(Color.LightGreen, oHost.oBrowser.BackColor);
						oHost.oBrowser.Navigate(oServer.strRoot);
						await oHost.NextPage();
						// The colour reaches the WebView2 once a page has loaded, and a second
						// SetBackColor holds through another navigation.
						Assert.Equal(Color.LightGreen, oHost.oBrowser.WebView2.BackColor);
						Assert.Null(strError);

						oHost.oBrowser.SetBackColor(Color.LightBlue);
						Assert.Equal(Color.LightBlue, oHost.oBrowser.BackColor);
						Assert.Equal(Color.LightBlue, oHost.oBrowser.WebView2.BackColor);
						oHost.oBrowser.Navigate(oServer.strRoot + "again");
						await oHost.NextPage();
						Assert.Equal(Color.LightBlue, oHost.oBrowser.WebView2.BackColor);
					}
				});
			}
		}
	}
}
