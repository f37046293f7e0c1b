namespace ATM {
	using SuperSocket.WebSocket;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Security.Cryptography;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Timers;
	using System.Windows.Forms;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	using Sockets;
	using Log;
	public partial class WebUI {
		#region Properties
		
		/// <summary>
		/// Web Server
		/// </summary>
		private SimpleHTTPServer myServer { get; set; }
		/// <summary>
		/// When the constructor gets a null form, this is a newly created AtmForm instead.
		/// </summary>
		private AtmForm MainForm { get; set; }
		public ClientMultiLanguageController MultiLanguage;
		private Log.Logger Log { get; set; }
		public int LanguageID { get; protected set; }
		/// <summary>
		/// Websocket Server
		/// </summary>
		private WebSocketServer wsServer { get; set; }
		/// <summary>
		/// Holds only the latest session: each new connection replaces it, and any close sets it to
		/// null.
		/// </summary>
		private WebSocketSession CurrentSession { get; set; }
		public bool ScanWaiting { get; set; }
		public bool Busy { get; protected set; }
		public WebUI.Storage StorageType { get; set; }
		internal System.Timers.Timer StopIdleTimer { get; set; }
		internal System.Timers.Timer IdleTimer { get; set; }
		/// <summary>
		/// Config stores seconds and the timer takes milliseconds, so 30 becomes an interval of
		/// 30000; the running timer is updated only once it exists.
		/// </summary>
		internal int IdleSec {
			get { return Config.WebUI.IdleSec.Get(); }
			set {
				Config.WebUI.IdleSec.Set(value);
				if (IdleTimer != null) {
					IdleTimer.Interval = value * 1000;
				}
			}
		}
		internal System.Timers.Timer LongIdleTimer { get; set; }
		internal int LongIdleSec {
			get { return Config.WebUI.LongIdleSec.Get(); }
			set {
				Config.WebUI.LongIdleSec.Set(value);
				if (LongIdleTimer != null) {
					LongIdleTimer.Interval = value * 1000;
				}
			}
		}
		/// <summary>
		/// Writing this backing value directly skips all timer handling in the Idle setter.
		/// </summary>
		internal IdleStatus idle { get; set; }
		internal IdleStatus Idle {
			get {
				return idle;
			}
			set {
				try {
                    idle = value;
					switch (value) {
						case IdleStatus.Stop:
							// Stop halts all three timers regardless of the current page.
							StopIdleTimer.Stop(); IdleTimer.Stop(); LongIdleTimer.Stop(); break;
						case IdleStatus.Recounting:
							// Stops the page timers so the timer mapped to CurrentPage starts
							// counting from zero; StopIdleTimer is not stopped in this branch.
							if (IdleTimer.Enabled) {
								IdleTimer.Stop();
							}
							if (LongIdleTimer.Enabled) {
								LongIdleTimer.Stop();
							}
							IdleType[CurrentPage].Start();
							break;
						case IdleStatus.Timeout:
							// At most one redirect task runs at a time, so a Timeout that arrives
							// while one is running is ignored.
							if (RedirectTask == null || RedirectTask.Status != TaskStatus.Running) {
								RedirectTask = new Task(() => {
									// Engineer mode never times out.
									if (CurrentPage == Page.EngineerMode) { return; }
									MainForm.DeviceOnOff(Page.Unknown); ShowError(5); Task.Delay(2000).Wait();
									// If activity set Idle back to Recounting during the
									// two-second wait, the page's devices are restored and the
									// dialog is closed instead of leaving the page.
									if (idle == IdleStatus.Recounting) {
										MainForm.DeviceOnOff(CurrentPage); CloseDialog(); return;
									}
									// On TokenToCard with tokens already inserted, the transfer is
									// completed instead of sending the user home.
									if (CurrentPage == Page.TokenToCard) {
										if (MainForm.TokenIN > 0) {
											MainForm.TokenToCard(); return;
										} else {
											Redirect(Page.Home); return;
										}
									} else {
										Redirect(Page.Home); return;
									}
								});
								RedirectTask.Start();
							} break;
					}
				} catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), value); }
			}
		}
		internal Task RedirectTask { get; set; }
		public WebUI.Page HomePage { get; internal set; }
		public WebUI.Page PrevPage { get; internal set; }
		private WebUI.Page current { get; set; }
		public WebUI.Page CurrentPage {
			get { return current; }
			set {
				// PrevPage changes only on a real page change, so setting the same page twice
				// keeps the earlier PrevPage.
				if (current != value) {
					PrevPage = current;
					current = value;
				}
			}
		}
		public static string Folder {
			get { return Config.WebUI.Folder.Get(); }
			set { Config.WebUI.Folder.Set(value); }
		}
		public static string URL {
			get { return Config.WebUI.URL.Get(); }
			set { Config.WebUI.URL.Set(value); }
		}
		public Button HomeClick { get; set; }
		#endregion
		#region Event
		public event NewException CatchNewException;
		#endregion
		#region Method
		/// <summary>
		/// Process of Browser
		/// </summary>
		public Process Chrome { get; set; }
		/// <summary>
		/// Maps each page to the timer that measures its idleness; the constructor fills it.
		/// </summary>
		Dictionary<Page, System.Timers.Timer> IdleType = new Dictionary<Page, System.Timers.Timer>();
		private List<string> UserAction { get; set; } = new List<string>() { AtmAction.HomeClick, AtmAction.SelectStorage, AtmAction.PickUpCheckIdentity, AtmAction.CashToCardCheckIdentity, AtmAction.TokenToCard, AtmAction.SetToken, AtmAction.GetGift, AtmAction.GameOver, AtmAction.DialogOnClick };
		/// <summary>
		/// New Browser
		/// </summary>
		public WebUI(AtmForm form) {
			try {
				// Write Log
				string status;
				if (form == null) {
					// Without a form, logs go to Log\WebUI under the working directory.
					string logPath = Environment.CurrentDirectory + "\\Log\\WebUI";
					Log = new Logger(logPath, 7);
					MainForm = new AtmForm();
				} else {
					MainForm = form;
					Log = form.Log;
				}
				// Web Server
				myServer = new SimpleHTTPServer(Folder, Port);
                CurrentPage = Page.Unknown;
				MultiLanguage = new ClientMultiLanguageController(MainForm.Language.tag);
                // Websocket Server
                wsServer = new WebSocketServer();
				wsServer.NewMessageReceived += OnMessageReceived;
				wsServer.NewSessionConnected += OnWebConnected;
				wsServer.SessionClosed += OnWebClosed;
				StopIdleTimer = new System.Timers.Timer();
				StopIdleTimer.Elapsed += IdleTimeout;
				// A 20 ms interval makes Home and Promo raise IdleTimeout almost at once after a
				// recount.
				StopIdleTimer.Interval = 20;
				IdleTimer = new System.Timers.Timer();
				IdleTimer.Elapsed += IdleTimeout;
				IdleTimer.Interval = IdleSec * 1000;
				LongIdleTimer = new System.Timers.Timer();
				LongIdleTimer.Elapsed += IdleTimeout;
				LongIdleTimer.Interval = LongIdleSec * 1000;
				// Every page starts on the normal IdleTimer, and the lines below override Home,
				// Promo, BuyToken and Game.
				foreach (Page page in Enum.GetValues(typeof(Page))) { IdleType.Add(page, IdleTimer); }
				IdleType[Page.Home] = StopIdleTimer;
				IdleType[Page.Promo] = StopIdleTimer;
				IdleType[Page.BuyToken] = LongIdleTimer;
				IdleType[Page.Game] = LongIdleTimer;
				// Setup and start failures are only logged, and construction continues without a
				// working socket.
				if (wsServer.Setup("127.0.0.1", 8888)) {
					status = "WebSocketServer Setup Success.";
				} else {
					status = "WebSocketServer Setup Failed.";
				}
				Log.Write(status);
				if (wsServer.Start()) {
					status = "WebSocketServer Start.";
				} else {
					status = "WebSocketServer Start Failed.";
				}
				Log.Write(status);

				// Process
				if (!MainForm.DebugMode){
					// Outside debug mode, every running Chrome process is killed so the kiosk
					// instance is the only one.
					foreach (Process chrome in Process.GetProcessesByName("Chrome")) { chrome.Kill(); }
				}
				// The flags give a full-screen, private window with pinch zoom and swipe-back
				// navigation turned off.
				Chrome = Process.Start("Chrome.exe", "--kiosk --incognito --disable-pinch --overscroll-history-navigation=0 " + URL);
				SetForeground();

			} catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
		}
		public void SetForeground() {
			try {
                if (Chrome != null && !Chrome.HasExited) {
                    // Call Focus
                    Chrome.WaitForInputIdle();
                    WinAPI.SetForegroundWindow(Chrome.MainWindowHandle);
                }
			} catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
		public void Close() {
			try {
				// Shutdown order is HTTP server, WebSocket server, idle timers, and then the
				// browser.
				myServer.Stop();
				myServer = null;
				wsServer.Stop();
				Idle = IdleStatus.Stop;
                if (Chrome != null && !Chrome.HasExited) {
                    Chrome.Kill();
                }
            } catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
		}
		#endregion
		#region UserMethod
		private void CatchException(Exception ex, MethodBase method, params object[] args) {
			try {
				// With no subscriber, the exception is dropped silently; if a handler itself
				// throws, that error is logged and shown in a message box.
				CatchNewException?.Invoke(ex, method, args);
			} catch (Exception ex1) {
				Log.Write(ex1.Message, MethodBase.GetCurrentMethod().Name);
				MessageBox.Show(ex1.Message, MethodBase.GetCurrentMethod().Name);
			}
		}
		private void OnWebConnected(WebSocketSession web) {
			try {
				CurrentSession = web;
				string status = "Web UI Connected";
				Log.Write(status);
				status = DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss.fff") + "\t" + status;
			} catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), web); }
		}
		private void OnWebClosed(WebSocketSession web, SuperSocket.SocketBase.CloseReason reason) {
			try {
				CurrentSession = null;
				string status = "Web UI Closed : " + reason.ToString();
				Log.Write(status);
				status = DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss.fff") + "\t" + status;
			} catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), web,reason); }
		}
		#endregion
	}
}
