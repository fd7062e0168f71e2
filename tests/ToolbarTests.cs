using System;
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
					oHost.oForm.Width = 1300;
					int iWidth = oUrl.Width;
					oHost.oForm.Width = 1400;
					Assert.Equal(iWidth + 100, oUrl.Width);
					oHost.oForm.Width = 400;
					Assert.Equal(300, oUrl.Width);

					int iClicks = 0;
					oHost.oBrowser.ObjClick += () => iClicks++;
					Host.Raise(oToolStrip, "OnClick", EventArgs.Empty);
					Assert.True(iClicks > 0);
				}
				using (Host oHost = new Host())
				{
					Assert.False(oHost.oBrowser.Controls["tsTopMenu"].Visible);
					Assert.False(oHost.oBrowser.Controls["pnlTopBorder"].Visible);
				}
			});
		}
	}
}
