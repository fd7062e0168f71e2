/*
 * Hosts a WebView2 browser inside a Windows Forms user control, with an optional toolbar holding
 * an address box and navigation buttons, and passes page events on to the host through its own
 * events. The constructor starts an asynchronous setup that creates the engine control over a
 * cache folder under the application's start-up path. Any address given through Navigate or Source
 * before the engine is ready is kept and loaded once setup ends. When initialisation completes,
 * the stored option fields are copied into the engine's settings, scripts that post Enter and
 * mouse-down messages are injected, and the navigation, new-window, resource and message handlers
 * are attached. Each finished navigation updates the address box, its history list and
 * autocomplete, then reads the page's text and raises NavigationCompleted with it. Most methods
 * catch their exceptions and report them through SendErrorMsg instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.IO;

namespace draveVo.Utillities.WebBrowser
{
	/// <summary>
	/// Most option properties only store a field. The engine reads them once, when initialisation
	/// completes, so changing them later leaves the running engine as it was.
	/// </summary>
	public class ucWebBrowserWebView2 : UserControl
	{
		/// <summary>
		/// Raised on every DOMContentLoaded, so it fires once for each document that loads, reloads
		/// included.
		/// </summary>
		public event ActivatedHandler Activated;
		/// <summary>
		/// Decides both whether the Enter-key script is injected at initialisation and whether an
		/// incoming "EnterPressed" message raises KeyDownCompleted.
		/// </summary>
		private bool _allowPreviewKeyDown = false;
		private bool _allowDevToolsEnabled = true;
		private bool _allowRightClick = true;
		private bool _allowZoom = true;
		private bool _areScriptErrorsSuspended = false;
		/// <summary>
		/// With false, CoreWebView2_NewWindowRequested marks each request handled, so the engine
		/// opens no window of its own.
		/// </summary>
		private bool _allowNewWindowRequest = false;
		private bool _showToolStrip = false;
		private int _zoomFactor = -1;
		/// <summary>
		/// Overwritten with the engine's actual source after each successful navigation. Setting
		/// Url by hand stores the value and starts no navigation.
		/// </summary>
		private string _url = "";
		/// <summary>
		/// Applied to every request that passes the resource filter. The filter and its handler are
		/// only attached if this holds at least one entry when initialisation completes; entries
		/// added later only take effect if that happened.
		/// </summary>
		private Dictionary<string, string> _CustomHeaders = new Dictionary<string, string>();
		private Dictionary<string, string> _CustomCookies = new Dictionary<string, string>();
		private string _Name = "";
		private Uri _Source;
		private WebView2 oWebView2;
		private bool _IsWebSecurityEnabled = true;
		/// <summary>
		/// Copied into the engine's IsStatusBarEnabled setting once, at initialisation.
		/// </summary>
		private bool bIsStatusBarEnabled = false;
		/// <summary>
		/// Holds the last address Navigate received, after normalising. CreateWebView2 loads it
		/// once the engine is ready, NavigationCompleted colours the box from it first, and
		/// navigation-failure messages report it.
		/// </summary>
		private string strCurLoadUrl = "";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip tsTopMenu;
		private System.Windows.Forms.StatusStrip ssButtomMenu;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton btnGo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton btnBack;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton btnForward;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton btnStop;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.Panel pnlTopBorder;
		private System.Windows.Forms.ToolStripButton btnRefresh;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripButton btnHome;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripButton btnPrint;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.Panel pnlMain;
		public System.Windows.Forms.ToolStripComboBox cmbUrl;

		/// <summary>
		/// Gathers the registry history on the UI thread and then becomes the address box's custom
		/// autocomplete source, replacing the empty collection set during Load.
		/// </summary>
		private AutoCompleteStringCollection autoCompleteCollection = new AutoCompleteStringCollection();

		/// <summary>
		/// InitializeComponent must run first because CreateWebView2 adds the engine control to
		/// pnlMain. CreateWebView2 is async void, so the constructor carries on after that method's
		/// first await and the engine control appears later. The Name assignment sets this class's
		/// own Name property, backed by _Name, and leaves Control.Name untouched.
		/// </summary>
		public ucWebBrowserWebView2()
		{
			try
			{
				InitializeComponent();

				CreateWebView2();

				Name = "";

				this.Load += ucWebBrowserWebView2_Load;

				this.Resize += ucWebBrowserWebView2_Resize;
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		public string Url
		{
			get { return this._url; }
			// Only stores the value. Navigation goes through Navigate or Source.
			set { this._url = value; }
		}
		public bool AllowPreviewKeyDown
		{
			get { return this._allowPreviewKeyDown; }
			set { this._allowPreviewKeyDown = value; }
		}

		public void SetBackColor(Color oColor)
		{
			try
			{
				this.BackColor = oColor;
				// The same color is given to the engine control so the panel and the page area
				// match. NavigationStarting copies BackColor again on every navigation, the
				// first one included when the engine control does not exist yet.
				if (this.oWebView2 != null)
				{
					this.oWebView2.BackColor = oColor;
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		/// <summary>
		/// 指定無快取及無cookies檔存在時，在web Header 加入額外資訊
		/// </summary>
		public Dictionary<string, string> CustomHeaders
		{
			get { return this._CustomHeaders; }
			set { this._CustomHeaders = value; }
		}
		/// <summary>
		/// 指定無快取及無cookies檔存在時，在web Header 加入額外資訊
		/// </summary>
		public Dictionary<string, string> CustomCookies
		{
			get { return this._CustomCookies; }
			set { this._CustomCookies = value; }
		}
		/// <summary>
		/// 指定 WebView2 物件
		/// </summary>
		public WebView2 WebView2
		{
			get { return oWebView2; }
			set { this.oWebView2 = value; }
		}

		/// <summary>
		/// 指定是否在網頁發生錯誤時，顯示對話窗
		/// </summary>
		public bool AreScriptErrorsSuspended
		{
			get { return this._areScriptErrorsSuspended; }
			set { this._areScriptErrorsSuspended = value; }
		}

		/// <summary>
		/// 回傳識別名稱
		/// </summary>
		public string Name
		{
			get { return this._Name; }
			set { this._Name = value; }
		}

		/// <summary>
		/// 指定是否允許彈跳視窗(true:允許 false:阻隔)
		/// </summary>
		public bool AllowNewWindowRequest
		{
			get { return this._allowNewWindowRequest; }
			set { this._allowNewWindowRequest = value; }
		}

		/// <summary>
		/// 指定Zoom倍數
		/// </summary>
		public int ZoomFactor
		{
			// Given to the engine control once the engine is ready. The default of -1 means not
			// set and leaves the control's zoom at 1.
			get { return this._zoomFactor; }
			set { this._zoomFactor = value; }
		}

		/// <summary>
		/// 指定 WebBrowser Source 物件
		/// </summary>
		public Uri Source
		{
			get { return this._Source; }
			set
			{
				// Before the control exists, the value is stored in _Source and loaded once the
				// engine is ready.
				if (this.oWebView2 != null)
				{
					this.oWebView2.Source = value;
				}
				this._Source = value;
			}
		}

		/// <summary>
		/// 指定是否啟用IJavaScript跨站資料傳送
		/// true:允許跨站資料傳送
		/// false:啟用跨站資料傳送
		/// </summary>
		public bool IsWebSecurityEnabled
		{
			get { return this._IsWebSecurityEnabled; }
			set { this._IsWebSecurityEnabled = value; }
		}

		/// <summary>
		/// 指定是否允許開啟Console 主控台
		/// </summary>
		public bool AllowDevToolsEnabled
		{
			get { return this._allowDevToolsEnabled; }
			set { this._allowDevToolsEnabled = value; }
		}

		/// <summary>
		/// 指定是否允許顯示狀態列
		/// </summary>
		public bool IsStatusBarEnabled
		{
			get { return this.bIsStatusBarEnabled; }
			set { this.bIsStatusBarEnabled = value; }
		}

		/// <summary>
		/// 指定是否允許縮放
		/// </summary>
		public bool AllowZoom
		{
			get { return this._allowZoom; }
			set { this._allowZoom = value; }
		}

		/// <summary>
		/// 指定是否允許右鍵(是否顯示快顯功能表)
		/// </summary>
		public bool AllowRightClick
		{
			get { return this._allowRightClick; }
			set { this._allowRightClick = value; }
		}

		/// <summary>
		/// 指定顯示功能表
		/// </summary>
		public bool ShowToolStrip
		{
			get { return this._showToolStrip; }
			set { this._showToolStrip = value; }
		}

		private async void CreateWebView2()
		{
			try
			{
				// 指定到快取目錄
				string UserDataFolder = Path.Combine(Application.StartupPath, "dravaLixWebView2Cache");
				// The folder holds the engine's profile data: cookies, cache and storage. Every
				// instance of this control in the process shares it.
				if (!Directory.Exists(UserDataFolder))
				{
					Directory.CreateDirectory(UserDataFolder);
				}
				// A null browser folder lets the engine use the installed WebView2 runtime. Null
				// options keep the default settings.
				var oCoreWebView2Environment = await CoreWebView2Environment.CreateAsync(null, UserDataFolder, null);

				// 初始化 WebView2 控制項
				this.oWebView2 = new Microsoft.Web.WebView2.WinForms.WebView2
				{
					AllowExternalDrop = true,
					CreationProperties = null,
					DefaultBackgroundColor = Color.White,
					Dock = DockStyle.Fill,
					Location = new System.Drawing.Point(0, 0),
					Name = "oWebView2",
					TabIndex = 0,
					ZoomFactor = 1D
				};

				// Docked to fill pnlMain, so the page area follows pnlMain's size below the
				// toolbar and border panel.
				this.pnlMain.Controls.Add(this.oWebView2);

				// 初始化 WebView2：在 EnsureCoreWebView2Async 之前加入，才不會錯過完成事件
				this.oWebView2.CoreWebView2InitializationCompleted += oWebView2_CoreWebView2InitializationCompleted;

				// The address that Navigate or Source was given before oWebView2 existed.
				string strEarlyUrl = this.strCurLoadUrl;
				// Both values are read after oWebView2 exists. From this point Navigate reaches
				// the control directly and no longer depends on this capture.
				Uri oEarlySource = this._Source;

				// The completion handler attached above runs during this await, before the early
				// address is loaded, so settings and navigation handlers are already in place when
				// it loads.
				await this.oWebView2.EnsureCoreWebView2Async(oCoreWebView2Environment);

				// A stored Navigate address wins over a stored Source. Navigate runs again here,
				// normalises the address again, and now finds CoreWebView2 ready.
				if (strEarlyUrl != "")
				{
					this.Navigate(strEarlyUrl);
				}
				else if (oEarlySource != null)
				{
					this.oWebView2.Source = oEarlySource;
				}

				// 加入WebView2事件處理
				this.oWebView2.WebMessageReceived += WebView2_WebMessageReceived;
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Returns one entry for each non-empty value of the current user's TypedURLs key, in the
		/// order the registry lists them. A missing key gives an empty list. If reading fails
		/// partway, the entries read so far are returned and the error is reported.
		/// </summary>
		private List<string> GetInternetExplorerHistory()
		{
			List<string> historyList = new List<string>();

			try
			{

				// 讀取 Internet Explorer 的歷史記錄
				using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\TypedURLs"))
				{
					if (key != null)
					{
						foreach (var valueName in key.GetValueNames())
						{
							var historyItem = key.GetValue(valueName)?.ToString();
							if (!string.IsNullOrEmpty(historyItem))
							{
								historyList.Add(historyItem);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}

			return historyList;
		}

		/// <summary>
		/// Returns the Start Page value, or "" when the key or value is missing or cannot be read.
		/// Navigate("") clears the address box and starts no navigation, so Home then does nothing
		/// visible.
		/// </summary>
		private string GetInternetExplorerHomePage()
		{
			// 讀取首頁設定
			try
			{
				using (var homeKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main"))
				{
					if (homeKey != null)
					{
						object homeValue = homeKey.GetValue("Start Page");
						if (homeValue != null)
						{
							return homeValue.ToString();
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
			return "";
		}

		private void ucWebBrowserWebView2_Resize(object sender, EventArgs e)
		{
			try
			{
				// The address box is only resized while the toolbar is meant to be shown. Hidden
				// toolbars keep the designer width of 600.
				if (this._showToolStrip == true)
				{
					ResizeCombobox();   //customizing combobox size
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void ucWebBrowserWebView2_Load(object sender, EventArgs e)
		{
			try
			{

				// ShowToolStrip is read only here, so it has to be set before the control first
				// loads.
				if (this._showToolStrip == true)
				{
					tsTopMenu.Visible = true;
					pnlTopBorder.Visible = true;
				}
				else
				{
					tsTopMenu.Visible = false;
					pnlTopBorder.Visible = false;
				}

				//initial combobox about web page browser history
				InitialWebBrowserHistory();

				// 初始化 WebView2
				InitializeWebView2();
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Matching trims the message and ignores case, so " enterpressed " also counts. Enter only
		/// counts while AllowPreviewKeyDown is true, but MouseDown is handled whatever the flags.
		/// Other strings are ignored here and reach the host only through WebMessageReceived.
		/// </summary>
		private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{
			String strRecievedFromMessageLine = "";
			try
			{
				strRecievedFromMessageLine = e.TryGetWebMessageAsString();
				if (this.AllowPreviewKeyDown && strRecievedFromMessageLine != null && strRecievedFromMessageLine.Trim().ToLower() == "EnterPressed".Trim().ToLower())
				{
					if (this.KeyDownCompleted != null)
					{
						this.KeyDownCompleted(sender, e);
					}
				}
				else if (strRecievedFromMessageLine != null && strRecievedFromMessageLine.Trim().ToLower() == "MouseDown".Trim().ToLower())
				{
					if (this.MouseDownCompleted != null)
					{
						this.MouseDownCompleted(sender, e);
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// The empty collection makes autocomplete valid straight away.
		/// SetComboBoxCustomSourceProcess replaces it once the worker has read the history.
		/// </summary>
		private void InitialWebBrowserHistory()
		{
			try
			{
				this.cmbUrl.AutoCompleteMode = AutoCompleteMode.Suggest;
				this.cmbUrl.AutoCompleteSource = AutoCompleteSource.CustomSource;
				this.cmbUrl.AutoCompleteCustomSource = new AutoCompleteStringCollection();

				BackgroundWorker oBackgroundWorker = new BackgroundWorker();
				oBackgroundWorker.DoWork += bgInitialWebBrowserHistory_DoWork;
				oBackgroundWorker.RunWorkerCompleted += bgInitialWebBrowserHistory_RunWorkerCompleted;
				oBackgroundWorker.RunWorkerAsync();
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void InitializeWebView2()
		{
			try
			{
				// 設定網址列和按鈕的狀態
				SetControlForeColor(this.cmbUrl, Color.Black);
				// Back and Forward stay off until CoreWebView2_NavigationCompleted sets them from
				// CanGoBack and CanGoForward.
				this.btnBack.Enabled = false;
				this.btnForward.Enabled = false;

				// 設定 WebView2 的初始網址
				if ((oWebView2 != null) && (oWebView2.Source != null))
				{
					SetControlText(cmbUrl, oWebView2.Source.ToString());
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void CoreWebView2_NavigationStarting(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
		{
			try
			{
				// The colour follows the requested address here. NavigationCompleted sets it again
				// from the address actually loaded.
				CheckHttpsUrlColor(e.Uri.ToString());

				// Copied on every navigation, so a BackColor change also reaches the engine
				// control when it is made before that control exists.
				this.oWebView2.BackColor = this.BackColor;

				// 付款頁面網址含 /null/ 時，轉換目錄
				if (e.Uri.Contains("/null/") && e.Uri.Contains("/dravalix-pro/") && e.Uri.Contains("/payment"))
				{
					e.Cancel = true;

					StringBuilder oStringBuilder = new StringBuilder();

					string strFullUrl = "";

					string[] sArray1 = null;
					sArray1 = e.Uri.ToString().Split(new string[] { "/null/" }, StringSplitOptions.None);
					strFullUrl = sArray1[0];

					sArray1 = e.Uri.ToString().Split(new string[] { "/" }, StringSplitOptions.None);
					//分割字串後，將每個區段，組成url
					for (int i = 0; i < sArray1.Length; i++)
					{
						if (i <= 2)
						{
							if (oStringBuilder.Length > 0)
							{
								oStringBuilder.Append("/");
							}
							oStringBuilder.Append(sArray1[i]);
						}
					}
					oStringBuilder.Append("/Program/dravalix-pro/package");

					strFullUrl = oStringBuilder.ToString();

					// The new navigation raises NavigationStarting again. The new address lacks
					// the checked segments, so it is not rewritten a second time.
					this.Navigate(strFullUrl);
				}

			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		public async Task ClearCookies(string strCookieName = "")
		{
			try
			{
				// Does nothing until the engine has initialised. Cookies live in the shared cache
				// folder, so a cleared cookie is gone for every instance that uses that folder.
				if (this.oWebView2 != null && this.oWebView2.CoreWebView2 != null)
				{
					CoreWebView2CookieManager oCoreWebView2CookieManager = this.oWebView2.CoreWebView2.CookieManager;
					if (oCoreWebView2CookieManager != null)
					{
						// An empty name deletes all cookies in the shared profile. A non-empty
						// name deletes only the first cookie with that name.
						if (strCookieName != "")
						{
							//获取所有 cookies
							var cookies = await oCoreWebView2CookieManager.GetCookiesAsync(null);
							if (cookies != null && cookies.Count > 0 && strCookieName != "")
							{
								//筛选特定 cookie
								foreach (var cookie in cookies)
								{
									if (!string.IsNullOrEmpty(strCookieName) && cookie.Name == strCookieName)
									{
										oCoreWebView2CookieManager.DeleteCookie(cookie);
										break;
									}
								}
							}
						}
						else
						{
							oCoreWebView2CookieManager.DeleteAllCookies();
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void oWebView2_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			try
			{

				// Each option is copied once, here. Setting the properties afterwards does not
				// change the running engine.
				if (oWebView2 != null && oWebView2.CoreWebView2 != null && oWebView2.CoreWebView2.Settings != null)
				{

					oWebView2.CoreWebView2.Settings.IsZoomControlEnabled = this.AllowZoom;
					oWebView2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = AllowRightClick;
					oWebView2.CoreWebView2.Settings.AreDevToolsEnabled = this.AllowDevToolsEnabled;
					oWebView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = this.AreScriptErrorsSuspended;
					oWebView2.CoreWebView2.Settings.IsWebMessageEnabled = this.IsWebSecurityEnabled;
					oWebView2.CoreWebView2.Settings.IsStatusBarEnabled = this.IsStatusBarEnabled;

				}

				// Only a positive ZoomFactor is applied. Example: 2 makes the page 200 percent,
				// while the default -1 keeps 1.
				if (oWebView2 != null && this.ZoomFactor > 0)
				{
					oWebView2.ZoomFactor = this.ZoomFactor;
				}

				// 加入導航事件處理
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
				}

				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
					oWebView2.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
					oWebView2.CoreWebView2.DOMContentLoaded += WebView_DOMContentLoaded;
				}

				if (this.AllowPreviewKeyDown && this.oWebView2 != null && this.oWebView2.CoreWebView2 != null)
				{
					// Registered for every document created from now on, so each page posts
					// "EnterPressed" on Enter. The injection itself runs without being awaited.
					this.oWebView2.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"document.addEventListener('keydown', function(event) {
                    if (event.key === 'Enter') {
                        window.chrome.webview.postMessage('EnterPressed');
                    }
                });");
				}

				// The mouse-down script is injected regardless of any option.
				this.AddEventsMouseDown();

				if (this.oWebView2 != null && this.oWebView2.CoreWebView2 != null)
				{
					this.oWebView2.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
				}

				// The only call passes no address, so the filter takes the "*" branch and covers
				// every request.
				this.AddEventWebResourceRequest();

				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					// 監聽來自 JavaScript 的消息
					oWebView2.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// The filter is added only when custom headers exist. An address that does not parse
		/// leaves strHost as "" for the filter.
		/// </summary>
		private void AddEventWebResourceRequest(string strUrl = "")
		{
			Uri uri;
			string strHost = "", strAbsolutePath = "";

			try
			{

				if (this.CustomHeaders != null && this.CustomHeaders.Count > 0 && this.oWebView2 != null && this.oWebView2.CoreWebView2 != null)
				{
					this.oWebView2.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;

					if (strUrl == null || strUrl == "")
					{
						//核心瀏覽器URL比對
						this.oWebView2.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
					}
					else
					{
						strHost = "";
						if (Uri.TryCreate(strUrl, UriKind.Absolute, out uri))
						{
							strHost = uri.Host;
							strAbsolutePath = uri.AbsolutePath;
						}
						this.oWebView2.CoreWebView2.AddWebResourceRequestedFilter(strHost, CoreWebView2WebResourceContext.All);
					}
				}

			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void AddEventsMouseDown()
		{
			//https://learn.microsoft.com/zh-tw/microsoft-edge/webview2/how-to/communicate-btwn-web-native

			try
			{
				if (this.oWebView2 != null && this.oWebView2.CoreWebView2 != null)
				{
					// Every document created later posts "MouseDown" on each mouse press.
					// CoreWebView2_WebMessageReceived turns that message into MouseDownCompleted.
					this.oWebView2.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(@"
                document.addEventListener('mousedown', (event) => {
                    window.chrome.webview.postMessage('MouseDown');
                });
            ");
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Runs for each request that matches the filter and adds the custom headers to it.
		/// </summary>
		private void CoreWebView2_WebResourceRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequestedEventArgs e)
		{
			try
			{
				SetCustomHeaders(e);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// SetHeader replaces any header that already has the same name, so a custom entry
		/// overrides the browser's value. The dictionary is read on each request, so later edits
		/// apply to later requests.
		/// </summary>
		private void SetCustomHeaders(Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequestedEventArgs e)
		{
			string headerName = "";
			string headerValue = "";

			try
			{
				//如果header有資料
				if (this.CustomHeaders != null && this.CustomHeaders.Count > 0)
				{
					var myRequest = e.Request;
					foreach (KeyValuePair<string, string> kvp in this.CustomHeaders)
					{
						headerName = kvp.Key;
						headerValue = kvp.Value;
						myRequest.Headers.SetHeader(headerName, headerValue);
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
		{
			try
			{
				// Unless AllowNewWindowRequest is set, the request is marked handled and the engine
				// opens no window of its own. The address is passed to the host through
				// ClickOpenLinkNewWindow either way.
				e.Handled = !this.AllowNewWindowRequest;

				HandleNewWindowRequested(e);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// No try block here. A relative or malformed address makes the Uri constructor throw, and
		/// CoreWebView2_NewWindowRequested's catch reports it, leaving Handled already set.
		/// </summary>
		private void HandleNewWindowRequested(CoreWebView2NewWindowRequestedEventArgs e)
		{
			string strUrl = "";

			strUrl = e.Uri;

			Uri myUri = new Uri(strUrl);

			OpenInNewWindow(myUri);
		}

		/// <summary>
		/// A blank address, or one with no subscriber to ClickOpenLinkNewWindow, is dropped
		/// silently.
		/// </summary>
		private void OpenInNewWindow(Uri uri)
		{
			string strUrl = "";

			try
			{
				strUrl = uri.ToString().Trim();
				if (strUrl != "")
				{
					if (this.ClickOpenLinkNewWindow != null)
					{
						this.ClickOpenLinkNewWindow(strUrl);
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void WebView_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
		{
			try
			{
				// Fires once per document, as soon as its DOM is ready and before images and other
				// resources finish loading.
				if (this.Activated != null)
				{
					this.Activated();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// 錯誤訊息傳遞
		/// </summary>
		/// <param name="strMethodName">方法名稱</param>
		/// <param name="ex">錯誤訊息</param>
		private void DetectErrorMsg(string strMethodName, string ex)
		{
			SendErrorMsg?.Invoke(strMethodName, ex);
		}

		private void btnGo_Click(object sender, EventArgs e)
		{
			string address = "";
			// The text is trimmed but otherwise passed to Navigate unchanged. Navigate adds the
			// scheme if it is missing.
			address = cmbUrl.Text.Trim();
			try
			{
				Navigate(address);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.GoBack();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void btnForward_Click(object sender, EventArgs e)
		{
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.GoForward();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.Stop();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.Reload();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Takes the registry's Start Page setting as the home address, not a setting of this
		/// control.
		/// </summary>
		private void btnHome_Click(object sender, EventArgs e)
		{
			string strIEhomeUrl = "";
			try
			{
				//取得IE首頁
				strIEhomeUrl = GetInternetExplorerHomePage();

				Navigate(strIEhomeUrl);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.ShowPrintUI();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Example with the designer sizes: 1143 - (46 + 56 + 74 + 55 + 70 + 64 + 56) - 80 = 642,
		/// so the address box becomes 642 wide. The separators are not subtracted. Any result under
		/// 300 is raised to 300.
		/// </summary>
		private void ResizeComboboxProcess()
		{
			try
			{
				double dMinComboboxWidth = 300;
				// 下拉選單連網址列不要佔用太寬
				double dComboboxWidth = 0;
				dComboboxWidth = (this.tsTopMenu.Width - this.btnGo.Width - this.btnBack.Width
								- this.btnForward.Width - this.btnStop.Width - this.btnRefresh.Width
								- this.btnHome.Width - this.btnPrint.Width - 80);
				if (dComboboxWidth < dMinComboboxWidth)
				{
					dComboboxWidth = dMinComboboxWidth;
				}

				cmbUrl.Width = (int)dComboboxWidth;
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Checks the types in a fixed order and colours the first one that matches. Other types
		/// are skipped without error. ToolStripComboBox needs its own check because it is a toolbar
		/// item and not a Control.
		/// </summary>
		private void SetControlForeColorProcess(object oitem, Color oColor)
		{
			try
			{
				Label label = oitem as Label;
				if (label != null)
				{
					label.ForeColor = oColor;
				}
				else
				{
					ComboBox comboBox = oitem as ComboBox;
					if (comboBox != null)
					{
						comboBox.ForeColor = oColor;
					}
					else
					{
						TextBox textBox = oitem as TextBox;
						if (textBox != null)
						{
							textBox.ForeColor = oColor;
						}
						else
						{
							ToolStripComboBox toolStripComboBox = oitem as ToolStripComboBox;
							if (toolStripComboBox != null)
							{
								toolStripComboBox.ForeColor = oColor;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void SetControlBackColorProcess(object oitem, Color oColor)
		{
			try
			{
				Label label = oitem as Label;
				if (label != null)
				{
					label.BackColor = oColor;
				}
				else
				{
					ComboBox comboBox = oitem as ComboBox;
					if (comboBox != null)
					{
						comboBox.BackColor = oColor;
					}
					else
					{
						TextBox textBox = oitem as TextBox;
						if (textBox != null)
						{
							textBox.BackColor = oColor;
						}
						else
						{
							ToolStripComboBox toolStripComboBox = oitem as ToolStripComboBox;
							if (toolStripComboBox != null)
							{
								toolStripComboBox.BackColor = oColor;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void SetControlTextProcess(Object oitem, String strRet)
		{
			try
			{
				Label label = oitem as Label;
				if (label != null)
				{
					label.Text = strRet;
				}
				else
				{
					// A text that is not a number parses to 0. A value above Maximum is capped at
					// Maximum before it is assigned.
					ProgressBar progressBar = oitem as ProgressBar;
					if (progressBar != null)
					{
						int lngValue;
						int.TryParse(strRet, out lngValue);
						if (lngValue > progressBar.Maximum)
						{
							lngValue = progressBar.Maximum;
						}
						progressBar.Value = lngValue;
						progressBar.Refresh();
					}
					else
					{
						ComboBox comboBox = oitem as ComboBox;
						if (comboBox != null)
						{
							comboBox.Text = strRet;
						}
						else
						{
							TextBox textBox = oitem as TextBox;
							if (textBox != null)
							{
								textBox.Text = strRet;
							}
							else
							{
								ToolStripComboBox toolStripComboBox = oitem as ToolStripComboBox;
								if (toolStripComboBox != null)
								{
									toolStripComboBox.Text = strRet;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Called from the worker thread. The delegate runs synchronously on that thread, and
		/// SetComboBoxCustomSourceProcess then sees InvokeRequired and moves the work to the UI
		/// thread.
		/// </summary>
		private void SetComboBoxCustomSource(List<string> urls)
		{
			try
			{
				if (this.InvokeRequired)
				{
					SetComboBoxCustomSourceHandler method = new SetComboBoxCustomSourceHandler(SetComboBoxCustomSourceProcess);
					method(urls);
				}
				else
				{
					SetComboBoxCustomSourceProcess(urls);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		// 定義委派
		private delegate void SetComboBoxCustomSourceHandler(List<string> urls);

		private void SetComboBoxCustomSourceProcess(List<string> urls)
		{
			try
			{
				if (this.InvokeRequired)
				{
					// If it's called from another thread, use Invoke
					SetAutoCompleteCustomSourceCallback method = new SetAutoCompleteCustomSourceCallback(SetComboBoxCustomSourceProcess);
					// Invoke blocks the worker until the UI thread has added the entries, so
					// DoWork returns only after the autocomplete list is filled.
					this.Invoke(method, new object[] { urls });
				}
				else
				{
					// 如果當前執行緒是 UI 執行緒，直接修改控制項
					this.autoCompleteCollection.AddRange(urls.ToArray());
					this.cmbUrl.AutoCompleteCustomSource = this.autoCompleteCollection;
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private delegate void SetAutoCompleteCustomSourceCallback(List<string> urls);


		private void ResizeCombobox()
		{
			try
			{
				// Same pattern as the other wrappers: a call from another thread is run on the UI
				// thread through a blocking Invoke, and a call on the UI thread runs directly.
				if (this.InvokeRequired)
				{
					ResizeComboboxHandler method = new ResizeComboboxHandler(ResizeComboboxProcess);
					this.Invoke(method);
				}
				else
				{
					ResizeComboboxProcess();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		private delegate void ResizeComboboxHandler();

		private void SetControlForeColor(Object oitem, Color oColor)
		{
			try
			{
				// Invoke waits until the UI thread has applied the colour, so callers on other
				// threads continue only after it is visible.
				if (this.InvokeRequired)
				{
					SetControlForeColorHandler method = new SetControlForeColorHandler(SetControlForeColorProcess);
					this.Invoke(method, new object[] { oitem, oColor });
				}
				else
				{
					SetControlForeColorProcess(oitem, oColor);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		private delegate void SetControlForeColorHandler(Object oitem, Color oColor);

		private void SetControlBackColor(Object oitem, Color oColor)
		{
			try
			{
				if (this.InvokeRequired)
				{
					SetControlBackColorHandler method = new SetControlBackColorHandler(SetControlBackColorProcess);
					this.Invoke(method, new object[] { oitem, oColor });
				}
				else
				{
					SetControlBackColorProcess(oitem, oColor);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		private delegate void SetControlBackColorHandler(Object oitem, Color oColor);

		private void SetControlText(Object oitem, String strRet)
		{
			try
			{
				if (this.InvokeRequired)
				{
					SetControlTextHandler method = new SetControlTextHandler(SetControlTextProcess);
					this.Invoke(method, new object[] { oitem, strRet });
				}
				else
				{
					SetControlTextProcess(oitem, strRet);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		private delegate void SetControlTextHandler(Object oitem, String strRet);

		//定義委派
		public delegate void ObjClickHandler();
		public event ObjClickHandler ObjClick;

		/// <summary>
		/// 網頁載入完成，並傳回網頁文字內容
		/// </summary>
		public delegate void NavigationCompletedHandler(object sender, CoreWebView2NavigationCompletedEventArgs e, string content);
		/// <summary>
		/// The content argument is the page's body text, delivered about 500 ms after a successful
		/// navigation ends. Failed navigations never raise this event.
		/// </summary>
		public event NavigationCompletedHandler NavigationCompleted;
		private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			string strUrl = "";
			try
			{
				// Colours the box from the requested address first, so even a failed navigation
				// leaves it coloured for what was asked.
				CheckHttpsUrlColor(strCurLoadUrl);
				if (e.IsSuccess)
				{
					strUrl = oWebView2.CoreWebView2.Source.ToString();
					if (strUrl != null)
					{
						CheckHttpsUrlColor(strUrl);
						// The address the engine actually ended at, after any redirect, replaces
						// the one requested.
						_url = strUrl;
					}
					string strTitle = oWebView2.CoreWebView2.DocumentTitle;

					this.ItemChanged?.Invoke(strUrl, strTitle, this);

					this.btnBack.Enabled = oWebView2.CoreWebView2.CanGoBack;
					this.btnForward.Enabled = oWebView2.CoreWebView2.CanGoForward;

					//將瀏覽的網址，寫入ComboBox中
					if (!cmbUrl.Items.Contains(strUrl))
					{
						cmbUrl.Items.Insert(0, strUrl);
					}

					//以防瀏覽器新增記錄時，instanced item無法同步新增
					if (!cmbUrl.AutoCompleteCustomSource.Contains(strUrl))
					{
						cmbUrl.AutoCompleteCustomSource.Add(strUrl);
					}

					SetControlText(cmbUrl, strUrl);

					// Waiting 500 ms before reading the page's text lets content that renders late be
					// included.
					await Task.Delay(500);

					// Awaited after the delay, so the content event follows ItemChanged. This is
					// async void, so the caller never sees exceptions; the catch below reports
					// them.
					await GetWebContentAsync(sender, e);
				}
				else
				{
					// 導航失敗
					DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), string.Format("NavigationFailed : {0}, Url : {1}", e.WebErrorStatus, strCurLoadUrl));
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private async Task<string> GetWebContentAsync(object sender, CoreWebView2NavigationCompletedEventArgs e)
		{
			if (oWebView2.CoreWebView2 != null)
			{
				string script = "document.body.innerText";
				string result = await oWebView2.CoreWebView2.ExecuteScriptAsync(script);
				result = result.Trim(new Char[] { '"' }).Replace("\\n", "\n").Replace("\\\"", "\"");

				this.NavigationCompleted?.Invoke(sender, e, result);
			}

			return string.Empty;
		}

		/// <summary>
		/// 當核心瀏覽器程序失敗時發生
		/// </summary>
		private void CoreWebView2_ProcessFailed(object sender, Microsoft.Web.WebView2.Core.CoreWebView2ProcessFailedEventArgs e)
		{
			try
			{
				// Reports the failure and does nothing else. The control does not recreate or
				// reload the engine here.
				DetectErrorMsg(
					System.Reflection.MethodBase.GetCurrentMethod().ToString(),
					string.Format("ProcessFailed, Reason : {0}, Exit Code : {1}, ProcessDescription : {2}", e.Reason, e.ExitCode, e.ProcessDescription.ToString())
					);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		public void ExecuteScript(string script)
		{
			try
			{
				if (this.oWebView2 != null)
				{
					// The task is not awaited, so the script's result and any error from inside it
					// are not seen here. Only exceptions thrown synchronously reach the catch.
					this.oWebView2.ExecuteScriptAsync(script);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}
		/// <summary>
		/// Runs on a thread-pool thread. Registry reading happens here, and only the update of the
		/// autocomplete list is moved to the UI thread.
		/// </summary>
		private void bgInitialWebBrowserHistory_DoWork(object sender, DoWorkEventArgs e)
		{
			List<string> urls = null;
			try
			{
				// 呼叫方法以獲取 Internet Explorer 的歷史記錄
				urls = GetInternetExplorerHistory();
				if (urls != null && urls.Count > 0)
				{
					SetComboBoxCustomSource(urls);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void bgInitialWebBrowserHistory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// Each worker is created for a single run, so it is disposed once that run
				// completes.
				BackgroundWorker oBackgroundWorker = sender as BackgroundWorker;
				if (oBackgroundWorker != null)
				{
					oBackgroundWorker.Dispose();
				}
				sender = null;
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void WebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
		{
			try
			{
				// Every page message goes to the host, whatever its content.
				this.WebMessageReceived?.Invoke(sender, e);
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		// 定義委派
		public delegate void TitleDocChangedHandler(string title);

		public delegate void ActivatedHandler();

		public delegate void ItemChangedHandler(string url, string title, UserControl sender);

		// 定義 ItemChanged 事件，它會接受一個 ItemChangedHandler 類型的參數
		public event ItemChangedHandler ItemChanged;

		public delegate void SendErrorMsgHandler(string SubName, string ErrorMsg);

		public event SendErrorMsgHandler SendErrorMsg;

		public delegate void WebMessageReceivedHandler(object sender, CoreWebView2WebMessageReceivedEventArgs e);

		public event WebMessageReceivedHandler WebMessageReceived;

		public delegate void ClickOpenLinkNewWindowHandler(string url);
		/// <summary>
		/// Receives the address of each new-window request, whether or not the engine is allowed to
		/// open the window itself.
		/// </summary>
		public event ClickOpenLinkNewWindowHandler ClickOpenLinkNewWindow;


		public delegate void PreviewKeyDownHandler(object sender, CoreWebView2WebMessageReceivedEventArgs e);
		/// <summary>
		/// Raised for Enter in the page, and only while AllowPreviewKeyDown was true at
		/// initialisation (script injected) and is still true when the message arrives.
		/// </summary>
		public event PreviewKeyDownHandler KeyDownCompleted;

		public delegate void PreviewMouseDownHandler(object sender, CoreWebView2WebMessageReceivedEventArgs e);
		public event PreviewMouseDownHandler MouseDownCompleted;

		private void cmbUrl_KeyDown(object sender, KeyEventArgs e)
		{
			string address = "";
			try
			{
				// Only Enter starts navigation. Other keys just edit the address box text.
				if (e.KeyCode == Keys.Return)//enter has pressed
				{
					address = cmbUrl.Text.Trim();
					Navigate(address);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		// 執行文字訊息匯入 Web Browser 中
		public void SetDocumentText(string strContent)
		{
			// Ignored until the engine has initialised, and no content is kept to load later,
			// unlike Navigate.
			try
			{
				if (oWebView2 != null && oWebView2.CoreWebView2 != null)
				{
					oWebView2.CoreWebView2.NavigateToString(strContent);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		private void CheckHttpsUrlColor(string address)
		{
			try
			{
				SetControlForeColor(cmbUrl, Color.Black);
				if (address.ToLower().StartsWith("https://") == true)
				{
					SetControlForeColor(cmbUrl, Color.DarkGreen);
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Navigate
		/// </summary>
		/// <param name="address"></param>
		public void Navigate(string address)
		{
			try
			{
				// A null address is treated as empty. An empty address clears the address box and
				// starts no navigation.
				if (address == null)
				{
					address = "";
				}
				address = address.Trim();
				if (address != "")
				{
					if (address.StartsWith("https://") == true || address.StartsWith("http://") == true)
					{
					}
					else
					{
						address = "https://" + address;
					}
				}

				this.SetControlText(cmbUrl, address);

				// Stored before the engine check, so CreateWebView2 can load an address given
				// before the engine control existed.
				this.strCurLoadUrl = address;

				if (this.oWebView2 == null)
				{
					// 引擎尚未建立：CreateWebView2 在初始化完成後載入 strCurLoadUrl
				}
				else if (this.oWebView2.InvokeRequired)
				{
					// Called from another thread, the engine calls are moved to the control's own
					// thread and block until they run.
					oWebView2.Invoke(new Action(() =>
					{
						// While the engine is still initialising the address goes to Source. Once
						// it is ready, CoreWebView2.Navigate is used instead.
						if (address != "" && oWebView2.CoreWebView2 == null)
						{
							oWebView2.Source = new Uri(address);
						}

						if (address != "" && this.oWebView2 != null && oWebView2.CoreWebView2 != null)
						{
							this.oWebView2.CoreWebView2.Navigate(address);
						}
					}));
				}
				else
				{
					if (address != "" && oWebView2.CoreWebView2 == null)
					{
						oWebView2.Source = new Uri(address);
					}

					if (address != "" && this.oWebView2 != null && oWebView2.CoreWebView2 != null)
					{
						this.oWebView2.CoreWebView2.Navigate(address);
					}
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		/// <summary>
		/// Attached to both the strip's ItemClicked and its Click events, so ObjClick is raised for
		/// clicks on the buttons and on the strip itself.
		/// </summary>
		private void toolStrip1_ItemClicked(object sender, EventArgs e)
		{
			try
			{
				if (ObjClick != null)//one object host clicked.
				{
					ObjClick();
				}
			}
			catch (Exception ex)
			{
				DetectErrorMsg(System.Reflection.MethodBase.GetCurrentMethod().ToString(), ex.Message.ToString());
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Only the components container is disposed here. Child controls, including the engine
		/// control inside pnlMain, are disposed through base.Dispose as part of the control tree.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 設計器所需的方法 - 請勿使用程式碼編輯器修改
		/// 這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{
			this.tsTopMenu = new System.Windows.Forms.ToolStrip();
			this.cmbUrl = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.btnGo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.btnBack = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.btnForward = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.btnStop = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.btnRefresh = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.btnHome = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.btnPrint = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.ssButtomMenu = new System.Windows.Forms.StatusStrip();
			this.pnlTopBorder = new System.Windows.Forms.Panel();
			this.pnlMain = new System.Windows.Forms.Panel();
			this.tsTopMenu.SuspendLayout();
			this.pnlMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsTopMenu
			// 
			this.tsTopMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.tsTopMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmbUrl,
            this.toolStripSeparator1,
            this.btnGo,
            this.toolStripSeparator2,
            this.btnBack,
            this.toolStripSeparator3,
            this.btnForward,
            this.toolStripSeparator4,
            this.btnStop,
            this.toolStripSeparator5,
            this.btnRefresh,
            this.toolStripSeparator6,
            this.btnHome,
            this.toolStripSeparator7,
            this.btnPrint,
            this.toolStripSeparator8});
			this.tsTopMenu.Location = new System.Drawing.Point(0, 0);
			this.tsTopMenu.Name = "tsTopMenu";
			this.tsTopMenu.Size = new System.Drawing.Size(1143, 27);
			this.tsTopMenu.TabIndex = 1;
			this.tsTopMenu.Text = "toolStrip1";
			this.tsTopMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
			this.tsTopMenu.Click += new System.EventHandler(this.toolStrip1_ItemClicked);
			// 
			// cmbUrl
			// 
			this.cmbUrl.AutoSize = false;
			this.cmbUrl.Name = "cmbUrl";
			this.cmbUrl.Size = new System.Drawing.Size(600, 27);
			this.cmbUrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbUrl_KeyDown);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
			// 
			// btnGo
			// 
			this.btnGo.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.forward;
			this.btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnGo.Name = "btnGo";
			this.btnGo.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.btnGo.Size = new System.Drawing.Size(46, 24);
			this.btnGo.Text = "Go";
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
			// 
			// btnBack
			// 
			this.btnBack.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.GoRtlHS;
			this.btnBack.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(56, 24);
			this.btnBack.Text = "Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
			// 
			// btnForward
			// 
			this.btnForward.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.GoLtrHS;
			this.btnForward.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnForward.Name = "btnForward";
			this.btnForward.Size = new System.Drawing.Size(74, 24);
			this.btnForward.Text = "Forward";
			this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 27);
			// 
			// btnStop
			// 
			this.btnStop.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.StopControl;
			this.btnStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(55, 24);
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 27);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.refresh;
			this.btnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(70, 24);
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 27);
			// 
			// btnHome
			// 
			this.btnHome.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.home1;
			this.btnHome.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnHome.Name = "btnHome";
			this.btnHome.Size = new System.Drawing.Size(64, 24);
			this.btnHome.Text = "Home";
			this.btnHome.Click += new System.EventHandler(this.btnHome_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(6, 27);
			// 
			// btnPrint
			// 
			this.btnPrint.Image = global::draveVo.Utillities.WebBrowser.Properties.Resources.Print;
			this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(56, 24);
			this.btnPrint.Text = "Print";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new System.Drawing.Size(6, 27);
			// 
			// ssButtomMenu
			// 
			this.ssButtomMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.ssButtomMenu.Location = new System.Drawing.Point(0, 746);
			this.ssButtomMenu.Name = "ssButtomMenu";
			this.ssButtomMenu.Size = new System.Drawing.Size(1143, 22);
			this.ssButtomMenu.TabIndex = 2;
			this.ssButtomMenu.Text = "statusStrip1";
			this.ssButtomMenu.Visible = false;
			// 
			// pnlTopBorder
			// 
			this.pnlTopBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.pnlTopBorder.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTopBorder.Location = new System.Drawing.Point(0, 27);
			this.pnlTopBorder.Name = "pnlTopBorder";
			this.pnlTopBorder.Size = new System.Drawing.Size(1143, 1);
			this.pnlTopBorder.TabIndex = 3;
			// 
			// pnlMain
			// 
			this.pnlMain.BackColor = System.Drawing.Color.Transparent;
			this.pnlMain.Controls.Add(this.oWebView2);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 28);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(1143, 740);
			this.pnlMain.TabIndex = 4;
			// 
			// ucWebBrowserWebView2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlMain);
			this.Controls.Add(this.pnlTopBorder);
			this.Controls.Add(this.ssButtomMenu);
			this.Controls.Add(this.tsTopMenu);
			this.Name = "ucWebBrowserWebView2";
			this.Size = new System.Drawing.Size(1143, 768);	
			this.tsTopMenu.ResumeLayout(false);
			this.tsTopMenu.PerformLayout();
			this.pnlMain.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
