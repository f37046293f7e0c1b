/*
 * This is the main ATM window. The constructor loads configuration, opens the per-user registry
 * branch and refuses to run unless an identity is stored. It then initializes language, devices,
 * sockets, cashier, orders, tokens, games and cards, and arms a one-shot timer. That timer runs
 * Start on the UI thread, which connects to the local server, checks devices, queries reference
 * lists, builds the web UI and waits for its first page. Identity properties read the registry
 * unless debug mode supplies a non-empty override. Exceptions go to CatchException, which logs
 * them, and the closing handler shuts down devices and sockets.
 */
using ATM.Monitor;
using io.api;
using IpSocket;
using Log;
using Miteren;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Token;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using static io.api.Cashbox;
using static io.api.MCU;

namespace ATM
{
    public partial class AtmForm : Form
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public AtmForm()
        {
            InitializeComponent();
            try
            {
                // Initializing stays true through the whole constructor and the first part of
                // Start, and is cleared only once the web UI has been created.
                Initializing = true;
                // NewException is static, so any code holding it can report an exception through
                // this form's logger and event path.
                NewException += CatchException;
                TaskBar.SetVisible(false);
                WinAPI.CreateStartupShortcut();

                // Config has to be loaded before the logger is created, because the log retention
                // period is read from Config.IOBoard.LogDays.
                Config.Load();
                string path = Environment.CurrentDirectory + "\\Log\\AtmForm";
                Log = new Logger(path, Config.IOBoard.LogDays.Value);
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\Token");
                Directory.CreateDirectory(LanguageFolder);
                // Each CreateSubKey call replaces RegistryInfo with its child, walking from the
                // 64-bit current-user root to Software\Miteren, so every later GetValue and
                // SetValue uses that key.
                RegistryInfo = RegistryInfo.CreateSubKey("Software", true);
                RegistryInfo = RegistryInfo.CreateSubKey("Miteren", true);
                // The identity check runs before any device or socket setup. Close is deferred to
                // the Load event, and the early return also skips StartTimer, so Start never runs
                // on an unregistered machine.
                if (UUID.Length == 0 || MachineSN.Length == 0)
                {
                    OtherForm.AtmDialog.Show("ATM NOT REGISTERED.", MessageBoxButtons.OK);
                    Load += (s, e) => { Close(); };
                    return;
                }

                // Each registry value replaces the current default only when it exists. A missing
                // value leaves the field as it was, and token_type_id passes the current
                // TokenTypeID to ToInt32 as its fallback.
                Version.Cabinet = RegistryInfo.GetValue("cabinet")?.ToString() ?? Version.Cabinet;
                Version.TokenType = RegistryInfo.GetValue("token_type")?.ToString() ?? Version.TokenType;
                Cabinet = RegistryInfo.GetValue("cabinet_id") is object x ? Global.ToEnum<PartType>(x.ToString()): Cabinet;
                TokenTypeID = RegistryInfo.GetValue("token_type_id") is object y ? y.ToString().ToInt32(TokenTypeID) : TokenTypeID;  

                // These initializers share the one try block, so an exception in any of them skips
                // the rest and the start timer below.
                LanguageInitialize();                
                DeviceInitialize();
                SocketInitialize();
                CashierInitialize();
                OrderInitialize();
                TokenInitialize();
                GameInitialize();
                CardInitialize();

                PauseForm = new PausedForm(this);
                SettingForm = new OtherForm.SettingHome(this);
                ExtraGiftForm = new OtherForm.ExtraGiftForm(this);
                FormList = new List<Form>();
                FormList.Add(PauseForm);
                FormList.Add(SettingForm);
                FormList.Add(ExtraGiftForm);

                // Part information is loaded from the same Software\Miteren key that the
                // constructor opened above.
                Miteren.CheckParts.Load(RegistryInfo);
                new Event(Event.Type.ATM_START);
                // A 100 ms Windows Forms timer lets Start run on the UI thread after the
                // constructor returns, and Start stops the timer at once so it fires only once.
                StartTimer = new System.Windows.Forms.Timer();
                StartTimer.Tick += Start;
                StartTimer.Interval = 100;
                StartTimer.Start();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// NewException is a shared callback that the constructor points at CatchException.
        /// </summary>
        public static ExceptionCallback NewException;
        public uint NoteAmount;
        /// <summary>
        /// This property starts at the current-user root in the 64-bit view, and the constructor
        /// narrows it to the Miteren subkey.
        /// </summary>
        public RegistryKey RegistryInfo { get; set; } = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

        public bool DebugMode
        {
            get { return Config.Debug.Enabled.Value; }
            set { Config.Debug.Enabled.Set(value); }
        }
        /// <summary>
        /// With DebugMode on and Config.Debug.UUID set to "ABC", the getter returns "ABC".
        /// Otherwise it reads "uuid" and defaults to "", and an empty result makes the constructor
        /// treat the ATM as unregistered. The setter always writes the registry, even in debug
        /// mode.
        /// </summary>
        public string UUID
        {
            get { return DebugMode && Config.Debug.UUID.Value.Length > 0 ? Config.Debug.UUID.Value : RegistryInfo.GetValue("uuid", "").ToString(); }
            set { RegistryInfo.SetValue("uuid", value); }
        }
        public string MachineSN
        {
            get { return DebugMode && Config.Debug.MachineSN.Value.Length > 0 ? Config.Debug.MachineSN.Value : RegistryInfo.GetValue("machine_sn", "").ToString(); }
            set { RegistryInfo.SetValue("machine_sn", value); }
        }
        public string Store
        {
            get { return DebugMode && Config.Debug.Store.Value.Length > 0 ? Config.Debug.Store.Value : RegistryInfo.GetValue("store", "").ToString(); }
            set { RegistryInfo.SetValue("store", value); }
        }
        /// <summary>
        /// Unlike UUID, MachineSN and Store, BranchID and CashierID fall back to "0" rather than an
        /// empty string when the registry value is missing.
        /// </summary>
        private string BranchID
        {
            get { return DebugMode && Config.Debug.BranchID.Value.Length > 0 ? Config.Debug.BranchID.Value : RegistryInfo.GetValue("branch_id", "0").ToString(); }
            set { RegistryInfo.SetValue("branch_id", value); }
        }
        private string CashierID
        {
            get { return DebugMode && Config.Debug.CashierID.Value.Length > 0 ? Config.Debug.CashierID.Value : RegistryInfo.GetValue("cashier_id", "0").ToString(); }
            set { RegistryInfo.SetValue("cashier_id", value); }
        }


        private PartType Cabinet { get; set; }
        private int TokenTypeID { get; set; }
        protected System.Windows.Forms.Timer StartTimer { get; set; }        
        internal WebUI Web { get; set; }
        public Logger Log { get; set; }
        public List<Form> FormList { get; protected set; }
        protected OtherForm.LoginForm LoginForm { get; set; }
        protected CheckForm CheckForm { get; set; }
        public PausedForm PauseForm { get; set; }
        public OtherForm.SettingHome SettingForm { get; set; }
        public OtherForm.ExtraGiftForm ExtraGiftForm { get; set; }
        public bool isClosing { get; protected set; }
        public Token.Promo Promo { get; set; } = new Token.Promo(0);
        public bool Initializing { get; set; } = true;

        public MemberCard NoCard { get; } = new MemberCard("", "");  
        public int[] Denominations = { 1, 5, 10, 20, 50, 100, 200, 500, 1000 };
        public ioBoard IO { get; set; } = new ioBoard();
        private readonly object DeviceLock = new object();
        private Dictionary<io.api.Device, bool> TurnOn = new Dictionary<io.api.Device, bool>();
        public Dictionary<ErrorCode, string> MessageOf { get; set; } = new Dictionary<ErrorCode, string>();
        public DateTime LastCashTime { get; set; } = DateTime.MinValue;

        public string GiftListTxt = Environment.CurrentDirectory + "\\Token\\GiftList.txt";
        public List<Raffles> RaffleList { get; set; } = new List<Raffles>();
        public Sending Emptying { get; set; } = new Sending(0);
        public Sending CurrentSending { get; set; } = new Sending(0);
        public List<Language> LanguageList { get; protected set; } = new List<Language>();
        public Reply Login { get; set; } = new Reply();
        private readonly object SendLock = new object();

        /// <summary>
        /// Arguments are matched by position to the method's declared parameters. A null argument
        /// is written as "null". For example, AlignCenter(ctrl, 10, 0) logs ctrl=..., xOffset=10,
        /// yOffset=0.
        /// </summary>
        internal void CatchException(Exception ex, MethodBase method, params object[] args)
        {
            try
            {
                #region Exception Detail
                string message = "\r\nEeception:\r\n";
                message += ex.Message + "\r\n";
                message += "\r\nMethod Name:" + method.Name;
                message += "\r\nParameters:";
                for (int i = 0; i < args.Length; i++)
                {
                    if (method.GetParameters()[i] != null && args[i] != null)
                        message += "\r\n" + method.GetParameters()[i].Name + "=" + args[i].ToString();
                    else
                        message += "\r\n null";
                }
                message += "\r\n\r\nStackTrace:\r\n";
                message += ex.StackTrace;
                message += "\r\n";
                #endregion
                Log.Write(message + ex.Message, method.Name);
                // A SocketException is only logged. Every other exception also creates an
                // ATM_EXCEPTION event carrying the full detail text.
                if (ex.GetType() != typeof(SocketException)) new Event(Event.Type.ATM_EXCEPTION, message);
            }
            catch (Exception e)
            {
                // If building or writing the report fails, the failure itself is logged, and a
                // message box appears only while the form is not closing.
                Log?.Write(e.Message, MethodBase.GetCurrentMethod().Name);
                if (isClosing) return;
                MessageBox.Show(this, e.Message, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// When the settings screen is visible or the web UI does not exist yet, the dialog runs on
        /// a separate task so the caller is not blocked. Otherwise the web UI shows it with no
        /// buttons.
        /// </summary>
        private void ShowMessage(string msg)
        {
            try
            {
                if (SettingForm.Visible || Web == null)
                {
                    Task task = new Task(() => { OtherForm.AtmDialog.Show(msg, MessageBoxButtons.OK); });
                    task.Start();
                }
                else
                {
                    Web.ShowDialog(msg, ShowButton.None);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, MethodBase.GetCurrentMethod().Name);
                if (isClosing) return;
                MessageBox.Show(this, ex.Message, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// 啟動Timer，並開啟ATM服務。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Start(object sender, EventArgs e)
        {
            try
            {
                // Stopping the timer first keeps it from firing again while this long startup
                // runs.
                StartTimer.Stop();
                Version.ReadAssembly();
                
                // The sync socket is opened only after the main connection succeeds and the device
                // login runs. If the sync connect fails, local_connected becomes false. If the
                // main connection fails, ReconnectLocalServer is used instead.
                bool local_connected = LocalServerSocket.Connect(RemoteIP, RemotePort);
                if (local_connected)
                {
                    DeviceLogin();
                    local_connected &= LocalServerSyncSocket.ConnectSync(RemoteIP, RemotePort);
                }
                else ReconnectLocalServer();
                // The first argument is the fault flag, so it is true when the server is not
                // connected.
                Monitor.LocalServer.Trigger(!local_connected, local_connected ? "CONNECTED" : "NOT CONNECTED");
                // Without a live server connection, the ATM refuses to run past the fixed cutoff
                // date in this condition.
                if (!LocalServerSocket.Connected && DateTime.Now > new DateTime(2025, 4, 30, 0, 0, 0))
                {
                    OtherForm.AtmDialog.Show("AUTHORIZATION EXPIRED.", MessageBoxButtons.OK);
                    Close();
                    return;
                }

                CheckForm = new CheckForm();
                CheckForm.Show();
                AlignCenter(CheckForm);
                // DeviceCheckProc drives the check window and returns the results, which are kept
                // in InitialCheck for later use.
                InitialCheck = DeviceCheckProc(CheckForm);

  
                // The web UI is created later in this method, so the background task polls once
                // per second until it shows a known page. Because second++ > timeout breaks only
                // after the 11th delay, it waits about 11 seconds before calling an attendant with
                // a larger subtitle font.
                if (!InitialCheck.IoBoard)
                {
                    string errorIO = MultiLanguage.GetMessageDefault(47, MessageType.M);
                    Task task = new Task(() =>
                    {
                        int timeout = 10, second = 0;
                        while (Web == null || Web.CurrentPage == WebUI.Page.Unknown)
                        {
                            if (second++ > timeout) break;
                            Task.Delay(1000).Wait();
                        }
                        var style = new WebUI.DialogStyle();
                        style.SubtitleFont.Size = 27;
                        CallAttendant(errorIO, style);
                        new Event(Event.Type.IO_MISSING);
                    });
                    task.Start();
                }
                else if (IO.Product != ProductType.FULLFUNC)
                {
                    OtherForm.AtmDialog.Show(MultiLanguage.GetMessageDefault(61, MessageType.M), MessageBoxButtons.OK);
                    Close();
                    return;
                }

                // This return leaves Start entirely, so the queries, the web UI creation and the
                // status report below are all skipped.
                if (LoginActivating) return;
                
                QueryCardLevelList();
                QueryStaffList();
                QueryShiftList();
                QueryProductList();
                QueryLanguageList();
                GetTokenRule(true);
                GetProductRule(true);
                GetGiftList();
                GetMedia(true);

                // With no store configured and no server connection, the settings screen opens on
                // the machine info form so the operator can enter it.
                if (Store.Length == 0 && !LocalServerSocket.Connected)
                {
                    OtherForm.AtmDialog.Show(this.MultiLanguage.GetMessageDefault(79, MessageType.M), MessageBoxButtons.OK);
                    SettingForm.Show();
                    SettingForm.Open(new OtherForm.MachineInfoForm(this));
                }

            }
            catch (Exception ex)
            {
                // An exception here does not stop the method, and the web UI is still built in the
                // next block.
                CatchException(ex, MethodBase.GetCurrentMethod(), sender, e);
            }



            try
            {
                // Initializing is cleared before the wait, as soon as the web UI object exists.
                Web = new WebUI(this);
                Web.CatchNewException += CatchException;
                Web.HomePage = (WebUI.Page)Config.WebUI.HomePage.Get();
                Initializing = false;
                bool wait = true;
                // The task polls every 100 ms until the web UI reports a page. If no page appears
                // within 10 seconds, the ATM closes.
                Task waitTask = new Task(() => {
                    while (Web.CurrentPage == WebUI.Page.Unknown & wait) Task.Delay(100).Wait();
                });
                waitTask.Start();
                if (!waitTask.Wait(10000))
                {
                    Close();
                    return;
                }


                if (Token.Promo.Enabled) Promo = Token.Promo.Load();
                wait = false;

            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }

            // These calls run even when either try block above caught an exception, but not after
            // an early return.
            new CheckParts().Send();
             
            CheckUnsentOrder();
            StatusReport();
            Initializing = false;
        }
        /// <summary>
        /// The ATM_RESTART event and notice come first, then the form closes and the UI thread's
        /// message loop ends. After a 2 second pause, a new thread starts the same executable
        /// again.
        /// </summary>
        public void Restart()
        {
            try
            {
                new Event(Event.Type.ATM_RESTART);
                Web?.ShowDialog(MultiLanguage.GetMessageDefault(154, MessageType.U), ShowButton.None);
                Close();
                Application.ExitThread();
                Thread RestartThread = new Thread((obj) => { Process process = new Process(); process.StartInfo.FileName = obj.ToString(); process.Start(); });
                var path = Application.ExecutablePath;
                Thread.Sleep(2000);
                RestartThread.Start(path);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// 對齊視窗回到螢幕中央。
        /// </summary>
        protected void AlignCenter(Control ctrl, int xOffset = 0, int yOffset = 0)
        {
            // On a 1920×1080 screen, an 800×600 control gets x = 960 − 400 = 560 and y = 540 − 300
            // = 240, before the offsets are added.
            try
            {
                //取得螢幕尺寸
                int x = Screen.PrimaryScreen.Bounds.Width / 2, y = Screen.PrimaryScreen.Bounds.Height / 2;
                x -= ctrl.Width / 2; y -= ctrl.Height / 2; // 將form左上角位置
                ctrl.Location = new System.Drawing.Point(x + xOffset, y + yOffset);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), ctrl, xOffset, yOffset);
            }
        }

        /// <summary>
        /// Invoke runs the action on the UI thread and blocks until it finishes. On the UI thread
        /// itself, the action runs directly.
        /// </summary>
        public void InvokeIfRequired(Action action)
        {
            if (this.InvokeRequired)
                this.Invoke((Delegate)action);
            else
                action();
        }

        /// <summary>
        /// isClosing is set first so that exception handlers stop showing message boxes during
        /// shutdown. For each socket, the card unlock or device logout runs while it is still open,
        /// and its handlers are removed before Close.
        /// </summary>
        private void AtmForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                isClosing = true;
                TaskBar.SetVisible(true);
                new Event(Event.Type.ATM_EXIT);
                if (IO != null) IO.close();
                if (Web != null) Web.Close();
                if (Printer != null) Printer.Close();

                if (LocalServerSyncSocket != null)
                {
                    UnlockCard();
                    LocalServerSyncSocket.CatchNewException -= CatchException;
                    LocalServerSyncSocket.ConnectionError -= SyncSocketError;
                    LocalServerSyncSocket.Close();
                }


                if (LocalServerSocket != null)
                {
                    DeviceLogout();
                    LocalServerSocket.NewServerMessage -= OnServerMessage;
                    LocalServerSocket.CatchNewException -= CatchException;
                    LocalServerSocket.ConnectionError -= SocketError;
                    LocalServerSocket.Close();
                }

                CashierSocket?.Close("");
                CheckForm?.Close();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), sender, e);
            }
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AtmForm));
            this.SuspendLayout();
            // 
            // AtmForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1920, 1080);
            this.Font = new System.Drawing.Font("微軟正黑體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "AtmForm";
            this.Text = "ATM";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AtmForm_FormClosing);
            this.ResumeLayout(false);
        }

        #region 卡片
        public bool CardFunction { get; protected set; }
        public MemberCard Card { get; set; }
        public MemberCard ReceiveCard { get; set; }
        public Token.PickUp TokenPickUp { get; set; }
        public uint TokenIN { get; set; }
        public uint TokenOUT { get; set; }
        private bool CardBusy { get; set; }
        public string CardLevelListTxt { get; set; }
        public List<MemberCard.Levels> CardLevelList { get; set; }

        /// <summary>
        /// Card and ReceiveCard start as the shared NoCard instance with empty fields rather than
        /// null. The pickup state is built for that empty card with 0.
        /// </summary>
        public void CardInitialize()
        {
            try
            {
                Card = NoCard;
                ReceiveCard = NoCard;
                TokenPickUp = new Token.PickUp(this, Card, 0);
                CardLevelListTxt = Environment.CurrentDirectory + "\\Token\\CardLevelList.txt";
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }
        #endregion
    }
}
