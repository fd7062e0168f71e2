/*
 * Opens one window filled by ucWebBrowserWebView2 with its toolbar shown and attaches a console
 * writer to each of the control's events. The handlers are attached before Navigate, so the first
 * page's events are printed too. Application.Run then pumps messages until the window is closed.
 */
using System;
using System.Windows.Forms;
using draveVo.Utillities.WebBrowser;

namespace draveVo.Utillities.WebBrowser.Example
{
	/// <summary>
	/// A form holding the control, which writes each of the control's events to standard output
	/// and navigates to the address given as the first argument.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on its UI thread, for example for the
		/// clipboard and drag and drop.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Form oForm = new Form { Text = "ucWebBrowserWebView2", Width = 1200, Height = 700 };
			ucWebBrowserWebView2 oBrowser = new ucWebBrowserWebView2 { Dock = DockStyle.Fill, ShowToolStrip = true };
			oBrowser.ItemChanged += (url, title, sender) => Console.WriteLine("ItemChanged: " + url + " | " + title);
			oBrowser.NavigationCompleted += (sender, e, content) => Console.WriteLine("NavigationCompleted: " + content);
			oBrowser.Activated += () => Console.WriteLine("Activated");
			oBrowser.ObjClick += () => Console.WriteLine("ObjClick");
			oBrowser.SendErrorMsg += (method, message) => Console.WriteLine("SendErrorMsg: " + method + " | " + message);
			oBrowser.WebMessageReceived += (sender, e) => Console.WriteLine("WebMessageReceived");
			oBrowser.ClickOpenLinkNewWindow += url => Console.WriteLine("ClickOpenLinkNewWindow: " + url);
			oBrowser.KeyDownCompleted += (sender, e) => Console.WriteLine("KeyDownCompleted");
			oBrowser.MouseDownCompleted += (sender, e) => Console.WriteLine("MouseDownCompleted");
			oForm.Controls.Add(oBrowser);
			if (args.Length > 0)
			{
				// With no argument the control is shown without navigating.
				oBrowser.Navigate(args[0]);
			}
			Application.Run(oForm);
		}
	}
}
