// Stand-in for the WebView2 SDK's Windows Forms control, over the engine stand-in in Core.cs. It
// paints the page's text; a mouse button or a key pressed on it goes to the page's listeners.
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
	public class CoreWebView2CreationProperties { }

	public class WebView2 : Control
	{
		private Task oInitializing;
		private Uri oSource;
		private string strText = "";

		public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
		public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

		public CoreWebView2 CoreWebView2 { get; private set; }
		public bool AllowExternalDrop { get; set; } = true;
		public CoreWebView2CreationProperties CreationProperties { get; set; }
		public Color DefaultBackgroundColor { get; set; } = Color.White;
		public double ZoomFactor { get; set; } = 1;

		// Before the engine exists, setting Source starts it and the address loads once it is ready.
		public Uri Source
		{
			get { return oSource; }
			set
			{
				oSource = value;
				if (CoreWebView2 != null)
				{
					CoreWebView2.Navigate(value.AbsoluteUri);
				}
				else
				{
					EnsureCoreWebView2Async(null);
				}
			}
		}

		public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
		{
			return oInitializing ?? (oInitializing = Initialize(environment));
		}

		public Task<string> ExecuteScriptAsync(string script)
		{
			return CoreWebView2.ExecuteScriptAsync(script);
		}

		private async Task Initialize(CoreWebView2Environment oEnvironment)
		{
			await Task.Yield();
			CoreWebView2 = new CoreWebView2(oEnvironment ?? await CoreWebView2Environment.CreateAsync(), Shown);
			CoreWebView2.WebMessageReceived += (sender, e) => WebMessageReceived?.Invoke(this, e);
			CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
			if (oSource != null)
			{
				CoreWebView2.Navigate(oSource.AbsoluteUri);
			}
		}

		private void Shown(string strSource, string strText)
		{
			oSource = new Uri(strSource);
			this.strText = strText;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Draws the plain text in the control's own font, whatever ZoomFactor or
			// DefaultBackgroundColor holds, where the real control renders the page.
			TextRenderer.DrawText(e.Graphics, strText, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			CoreWebView2?.Dispatch("mousedown", null);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			CoreWebView2?.Dispatch("keydown", e.KeyCode == Keys.Enter ? "Enter" : e.KeyCode.ToString());
		}
	}
}
