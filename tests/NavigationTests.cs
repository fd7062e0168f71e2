/*
 * Drives ucWebBrowserWebView2 through Host and Server and checks what the page, the toolbar and
 * the control's events show afterwards. Covered are each way to start a navigation, the Activated
 * event, custom headers together with the rewrite of a payment address, the error reported when
 * nothing listens, and settings given before the engine exists. Each outcome is awaited through
 * NextPage, NextError or Within, so an event that never comes fails with a timeout instead of
 * hanging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Xunit;

namespace draveVo.Utillities.WebBrowser.Tests
{
	public class NavigationTests
	{
		[Fact]
		public void EveryWayOfBrowsingLoadsThePageAndUpdatesTheToolbar()
		{
			using (Server oServer = new Server())
			{
				oServer.dicPages["/a"] = c => Server.Page("Page A", "Text of A");
				Host.Run(async () =>
				{
					string[] aItem = null;
					using (Host oHost = new Host(o =>
					{
						o.ShowToolStrip = true;
						// Attached in the setup, before Navigate, so the first page's ItemChanged
						// is captured.
						o.ItemChanged += (url, title, sender) => aItem = new[] { url, title };
						o.Navigate(oServer.strRoot + "a");
					}))
					{
						ToolStripComboBox oUrl = oHost.oBrowser.cmbUrl;
						Assert.Contains("Text of A", await oHost.NextPage());
						Assert.Equal(new[] { oServer.strRoot + "a", "Page A" }, aItem);
						Assert.Equal(oServer.strRoot + "a", oHost.oBrowser.Url);
						Assert.Equal(oServer.strRoot + "a", oUrl.Text);
						Assert.Equal(Color.Black, oUrl.ForeColor);
						Assert.Contains(oServer.strRoot + "a", oUrl.Items.Cast<string>());
						Assert.Contains(oServer.strRoot + "a", oUrl.AutoCompleteCustomSource.Cast<string>());
						Assert.False(oHost.Button("btnBack").Enabled);

						oUrl.Text = oServer.strRoot + "go";
						oHost.Button("btnGo").PerformClick();
						Assert.Contains("page /go", await oHost.NextPage());
						Assert.True(oHost.Button("btnBack").Enabled);
						Assert.False(oHost.Button("btnForward").Enabled);

						oUrl.Text = oServer.strRoot + "enter";
						Host.Raise(oUrl, "OnKeyDown", new KeyEventArgs(Keys.Enter));
						Assert.Contains("page /enter", await oHost.NextPage());

						oHost.oBrowser.Source = new Uri(oServer.strRoot + "source");
						Assert.Contains("page /source", await oHost.NextPage());

						string strNoScheme = oServer.strRoot.Substring("http://".Length) + "a";
						oHost.oBrowser.Navigate(strNoScheme);
						Assert.Equal("https://" + strNoScheme, oUrl.Text);
						await oHost.NextError();
						// After the reported error the address box is DarkGreen, not the Black it
						// shows for a loaded page.
						Assert.Equal(Color.DarkGreen, oUrl.ForeColor);

						// Only the box's text is checked, at once, with no page awaited.
						oHost.oBrowser.Navigate("");
						Assert.Equal("", oUrl.Text);
					}
					// Source given in the setup, before the engine exists, still has to load once
					// the engine is ready.
					using (Host oHost = new Host(o => o.Source = new Uri(oServer.strRoot + "early")))
					{
						Assert.Contains("page /early", await oHost.NextPage());
					}
				});
			}
		}

		[Fact]
		public void ActivatedIsRaisedWhenAPageHasLoaded()
		{
			using (Server oServer = new Server())
			{
				Host.Run(async () =>
				{
					TaskCompletionSource<bool> oActivated = new TaskCompletionSource<bool>();
					using (Host oHost = new Host(o => o.Activated += () => oActivated.TrySetResult(true)))
					{
						oHost.oBrowser.Navigate(oServer.strRoot);
						Assert.True(await Host.Within(oActivated.Task));
					}
				});
			}
		}

		[Fact]
		public void CustomHeadersAreSentAndThePaymentAddressIsReplaced()
		{
			using (Server oServer = new Server())
			{
				Host.Run(async () =>
				{
					using (Host oHost = new Host(o =>
					{
						o.CustomHeaders = new Dictionary<string, string> { { "X-Custom", "yes" } };
						o.Navigate(oServer.strRoot + "shop/null/dravalix-pro/payment?id=1");
					}))
					{
						// The address is rewritten before any request:
						// /shop/null/dravalix-pro/payment?id=1 becomes
						// /Program/dravalix-pro/package with no query, so the server sees only the
						// second path and the page text is its generated body.
						Assert.Equal("page /Program/dravalix-pro/package", await oHost.NextPage());
						Assert.Equal(oServer.strRoot + "Program/dravalix-pro/package", oHost.oBrowser.Url);
						Assert.Empty(oServer.Requests("/shop/null/dravalix-pro/payment"));
						// The header given through CustomHeaders arrives on the rewritten request.
						Assert.Equal("yes", oServer.Requests("/Program/dravalix-pro/package")[0].Headers["X-Custom"]);
					}
				});
			}
		}

		[Fact]
		public void NavigationToNothingReportsNavigationFailed()
		{
			Host.Run(async () =>
			{
				using (Host oHost = new Host())
				{
					// A port that was free a moment ago has no listener, so the connection is
					// refused and the error names CannotConnect and the address.
					string strUrl = "http://127.0.0.1:" + Server.FreePort() + "/";
					oHost.oBrowser.Navigate(strUrl);
					Assert.Equal("NavigationFailed : CannotConnect, Url : " + strUrl, await oHost.NextError());
				}
			});
		}

		[Fact]
		public void OptionsSetBeforeTheEngineIsReadyAreItsSettings()
		{
			Host.Run(async () =>
			{
				using (Host oHost = new Host())
				{
					// Without options the engine keeps the default zoom of 1.
					await oHost.EngineReady();
					Assert.Equal(1, oHost.oBrowser.WebView2.ZoomFactor);
				}
				// The assertions below expect AreScriptErrorsSuspended true to appear as
				// AreDefaultScriptDialogsEnabled true, and IsWebSecurityEnabled false as
				// IsWebMessageEnabled false.
				using (Host oHost = new Host(o =>
				{
					o.ZoomFactor = 2;
					o.AllowZoom = false;
					o.AllowRightClick = false;
					o.AllowDevToolsEnabled = false;
					o.AreScriptErrorsSuspended = true;
					o.IsWebSecurityEnabled = false;
					o.IsStatusBarEnabled = true;
				}))
				{
					await oHost.EngineReady();
					CoreWebView2Settings oSettings = oHost.oBrowser.WebView2.CoreWebView2.Settings;
					Assert.False(oSettings.IsZoomControlEnabled);
					Assert.False(oSettings.AreDefaultContextMenusEnabled);
					Assert.False(oSettings.AreDevToolsEnabled);
					Assert.True(oSettings.AreDefaultScriptDialogsEnabled);
					Assert.False(oSettings.IsWebMessageEnabled);
					Assert.True(oSettings.IsStatusBarEnabled);
					Assert.Equal(2, oHost.oBrowser.WebView2.ZoomFactor);
				}
			});
		}
	}
}
