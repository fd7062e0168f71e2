/*
 * Tests drive a hosted browser control through its toolbar: whether it shows, how the address box
 * follows the form's width, what each button does to navigation, and where address autocomplete
 * comes from. Each test runs an async body inside Host.Run. Pages come from a Server whose
 * dicPages maps paths to handlers. Two tests write under the current user's Internet Explorer
 * registry keys and remove what they wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using Xunit;

namespace draveVo.Utillities.WebBrowser.Tests
{
	public class ToolbarTests
	{
		[Fact]
		public void ToolbarShowsWithItsButtonsAndFollowsTheWidth()
		{
			Host.Run(async () =>
			{
				using (Host oHost = new Host(o => o.ShowToolStrip = true))
				{
					await System.Threading.Tasks.Task.Yield();
					ToolStrip oToolStrip = (ToolStrip)oHost.oBrowser.Controls["tsTopMenu"];
					Assert.True(oToolStrip.Visible);
					Assert.True(oHost.oBrowser.Controls["pnlTopBorder"].Visible);
					string[] aButtons = { "btnGo", "btnBack", "btnForward", "btnStop", "btnRefresh", "btnHome", "btnPrint" };
					Assert.All(aButtons, o => Assert.NotNull(oHost.Button(o).Image));

					ToolStripComboBox oUrl = oHost.oBrowser.cmbUrl;
					// The address box must follow the form one for one: going from 1300 to 1400
					// adds exactly 100 to its width, and a 400-wide form must leave it exactly 300
					// wide.
					oHost.oForm.Width = 1300;
					int iWidth = oUrl.Width;
					oHost.oForm.Width = 1400;
					Assert.Equal(iWidth + 100, oUrl.Width);
					oHost.oForm.Width = 400;
					Assert.Equal(300, oUrl.Width);

					int iClicks = 0;
					oHost.oBrowser.ObjClick += () => iClicks++;
					// A click on the toolbar itself must reach the browser's ObjClick event; the
					// test only needs the count to be above zero.
					Host.Raise(oToolStrip, "OnClick", EventArgs.Empty);
					Assert.True(iClicks > 0);
				}
				// With default options the toolbar and its top border must stay hidden.
				using (Host oHost = new Host())
				{
					Assert.False(oHost.oBrowser.Controls["tsTopMenu"].Visible);
					Assert.False(oHost.oBrowser.Controls["pnlTopBorder"].Visible);
				}
			});
		}

		[Fact]
		public void ButtonsActOnTheEngine()
		{
			const string strMain = @"Software\Microsoft\Internet Explorer\Main";
			using (Server oServer = new Server())
			{
				oServer.dicPages["/slow"] = c =>
				{
					// The three-second delay keeps the /slow request pending long enough for Stop
					// to cancel it.
					Thread.Sleep(3000);
					return Server.Page("slow", "slow");
				};
				Host.Run(async () =>
				{
					using (Host oHost = new Host(o => o.ShowToolStrip = true))
					using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(strMain))
					{
						// Home follows the Start Page value, which points at the server's /home
						// page.
						oKey.SetValue("Start Page", oServer.strRoot + "home");
						oHost.oBrowser.Navigate(oServer.strRoot + "one");
						await oHost.NextPage();
						oHost.Button("btnHome").PerformClick();
						Assert.Equal("page /home", await oHost.NextPage());
						oKey.DeleteValue("Start Page");

						oHost.Button("btnBack").PerformClick();
						Assert.Equal("page /one", await oHost.NextPage());
						Assert.True(oHost.Button("btnForward").Enabled);
						oHost.Button("btnForward").PerformClick();
						Assert.Equal("page /home", await oHost.NextPage());

						// Refresh must reach the server again, so the /home request count grows by
						// exactly one.
						int iRequests = oServer.Requests("/home").Count;
						oHost.Button("btnRefresh").PerformClick();
						await oHost.NextPage();
						Assert.Equal(iRequests + 1, oServer.Requests("/home").Count);

						// Print output goes to Console, so it is captured here and the original
						// writer is put back before the assert.
						TextWriter oOut = Console.Out;
						StringWriter oPrinted = new StringWriter();
						Console.SetOut(oPrinted);
						oHost.Button("btnPrint").PerformClick();
						Console.SetOut(oOut);
						Assert.Contains(oServer.strRoot + "home", oPrinted.ToString());

						oHost.oBrowser.Navigate(oServer.strRoot + "slow");
						// Stop is pressed only once the server has received /slow, so it cancels a
						// navigation in progress and reports OperationCanceled.
						await Host.Until(() => oServer.Requests("/slow").Count == 1);
						oHost.Button("btnStop").PerformClick();
						Assert.Equal("NavigationFailed : OperationCanceled, Url : " + oServer.strRoot + "slow", await oHost.NextError());
					}
				});
			}
		}

		[Fact]
		public void TypedUrlsAreTheAddressBoxAutocomplete()
		{
			const string strTyped = @"Software\Microsoft\Internet Explorer\TypedURLs";
			// Both TypedURLs values are written before the host starts, and the finally block
			// deletes the whole key.
			using (RegistryKey oKey = Registry.CurrentUser.CreateSubKey(strTyped))
			{
				oKey.SetValue("url1", "http://typed.example/one");
				oKey.SetValue("url2", "http://typed.example/two");
			}
			try
			{
				Host.Run(async () =>
				{
					using (Host oHost = new Host(o => o.ShowToolStrip = true))
					{
						AutoCompleteStringCollection oList = null;
						// The autocomplete list can fill after startup, so the test polls until it
						// holds both entries.
						await Host.Until(() => (oList = oHost.oBrowser.cmbUrl.AutoCompleteCustomSource).Count == 2);
						Assert.Contains("http://typed.example/one", oList.Cast<string>());
						Assert.Contains("http://typed.example/two", oList.Cast<string>());
					}
				});
			}
			finally
			{
				Registry.CurrentUser.DeleteSubKeyTree(strTyped);
			}
		}
	}
}
