/*
 * Checks ClearCookies through the test server: a page sets cookies a and b, clearing "a" leaves
 * only "b=2" in the next request's Cookie header, and clearing with no name leaves no Cookie
 * header at all.
 */
using System.Net;
using Xunit;

namespace draveVo.Utillities.WebBrowser.Tests
{
	public class CookieTests
	{
		[Fact]
		public void ClearCookiesDeletesTheNamedCookieThenAll()
		{
			using (Server oServer = new Server())
			{
				oServer.dicPages["/set"] = c =>
				{
					c.Response.AppendHeader("Set-Cookie", "a=1; Path=/");
					c.Response.AppendHeader("Set-Cookie", "b=2; Path=/");
					return Server.Page("set", "set");
				};
				Host.Run(async () =>
				{
					using (Host oHost = new Host(o => o.Navigate(oServer.strRoot + "set")))
					{
						await oHost.NextPage();
						await oHost.oBrowser.ClearCookies("a");
						oHost.oBrowser.Navigate(oServer.strRoot + "one");
						await oHost.NextPage();
						Assert.Equal("b=2", oServer.Requests("/one")[0].Headers["Cookie"]);

						await oHost.oBrowser.ClearCookies();
						oHost.oBrowser.Navigate(oServer.strRoot + "none");
						await oHost.NextPage();
						Assert.Null(oServer.Requests("/none")[0].Headers["Cookie"]);
					}
				});
			}
		}
	}
}
