/*
 * Drives the machine's peripherals from the main form and formats text into three aligned columns.
 * DeviceInitialize builds the StatusMonitor, the key switch alarm and the alarm-to-IO-flag map.
 * DeviceCheckProc then reconnects the IO board, probes each device and writes the results into
 * Monitor's alarms, so Monitor must already exist when it runs. Alarm changes come back through
 * Monitor_OnAlarmChanged and Monitor_OnIconChanged, which pause or resume service and refresh the
 * web UI. DeviceOnOff, guarded by DeviceLock, switches the acceptors and card reader for each page
 * using the shared TurnOn map and InitialCheck. IO board traffic is logged through IO_CmdSend and
 * handed to the UI thread by OnIoCallBack.
 */
using AForge.Video.DirectShow;
using ATM.OtherForm;
using api = io.api;
using io.api;
using IpSocket;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Security.AccessControl;
using ATM.Monitor;
using MultiLanguage;

namespace ATM {
    public partial class AtmForm : Form {
        #region Alignment
        /// <summary>
        /// Builds one string per row from three columns: left-aligned, center right-padded, right
        /// right-padded. Cell widths are measured with Big5Width, and the row is then spread to a
        /// 36-wide line.
        /// </summary>
        public List<string> Align(List<string> left, List<string> center, List<string> right) {
            List<string> result = new List<string>();
            try {
                int len_left = 0;
                // An empty column gets width 0, because Max would throw on an empty sequence.
                if (left.Count > 0)
                    len_left = left.Max(x => Big5Width(x));
                int len_center = 0;
                if (center.Count > 0)
                    len_center = center.Max(x => Big5Width(x));
                int len_right = 0;
                if (right.Count > 0)
                    len_right = right.Max(x => Big5Width(x));
                // The longest list sets the row count; shorter lists give empty cells in the
                // remaining rows.
                int rows = Math.Max(left.Count, center.Count);
                rows = Math.Max(rows, right.Count);
                List<string> _result = new List<string>();
                for (int i = 0; i < rows; i++) {
                    string col_left = "", col_center = "", col_right = "";
                    if (left.Count > i) col_left = left[i];
                    if (center.Count > i) col_center = center[i];
                    if (right.Count > i) col_right = right[i];
                    string gap = "\t";
                    // Padding targets the column's widest Big5Width, reduced by this cell's
                    // ChineseCharCount, so cells with counted characters get fewer pad characters
                    // than plain ones.
                    string output = col_left.PadRight(len_left - Global.ChineseCharCount(col_left)) + gap;
                    output += col_center.PadLeft(len_center - Global.ChineseCharCount(col_center)) + gap;
                    output += col_right.PadLeft(len_right - Global.ChineseCharCount(col_right));
                    int width = 36;
                    // Line width is the character length plus ChineseCharCount, minus the two tab
                    // separators that are about to be replaced.
                    int output_len = output.Length + Global.ChineseCharCount(output) - gap.Length * 2;
                    if (width > output_len) {
                        // Integer division splits the free space evenly between the two gaps.
                        // Example: "ab\tcd\tef" with no counted characters has width 6, so dist =
                        // (36 - 6) / 2 = 15 and the line becomes 2+15+2+15+2 = 36. With width 7,
                        // dist is 14 and the line ends up at 35.
                        int dist = (width - output_len) / 2;
                        output = output.Replace(gap, "".PadLeft(dist));
                    } else {
                        output = output.Replace(gap, "");
                    }

                    _result.Add(output);
                }
                // The list is handed over only after every row is built, so an exception part-way
                // through (for example a null list) returns an empty list, not a partial one.
                result = _result;
            } catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), left, center, right); }
            return result;
        }
        #endregion

        #region Issue
        public api.MCU.ErrorCode ErrorIO { get; set; }
        public api.MCU.ErrorCode OccurredIO { get; set; }
        #endregion
        #region peripheral
        public WinPosPrinter Printer { get; protected set; }
        public VideoCaptureDevice Camera { get; protected set; }
        public CheckResult InitialCheck { get; set; }
        public StatusMonitor Monitor { get; protected set; }
        public Alarm KeySwitch { get; protected set; }
        /// <summary>
        /// Pairs each door, key and button alarm with the IO board flag it corresponds to; filled
        /// in DeviceInitialize.
        /// </summary>
        public Dictionary<Alarm, api.ioComponent.Flag> ComponentOf { get; set; }
        public Event MiterenEvent { get; set; }
        /// <summary>
        /// Stored in configuration, not in the form, so the value is read and written through
        /// Config on every access; FetchLight uses it when called without a duration.
        /// </summary>
        public int FetchLightSec {
            get => Config.IOBoard.FetchLightSec.Get();
            set => Config.IOBoard.FetchLightSec.Set(value);
        }
        /// <summary>
        /// Must run before DeviceCheckProc and the alarm handlers, because they all dereference
        /// Monitor and KeySwitch created here.
        /// </summary>
        private void DeviceInitialize() {
            try {                
                Monitor = new StatusMonitor(this);
                Monitor.OnIconChanged += Monitor_OnIconChanged;
                Monitor.OnAlarmChanged += Monitor_OnAlarmChanged;

                KeySwitch = new Alarm("KeySwitch");
                KeySwitch.OnChanged += KeySwitch_OnChanged;
                Monitor.SERVICE_BUTTON.OnChanged += ServiceButton_OnChanged;

                // Gives every MCU error code a generated message from its enum name, with
                // underscores turned into spaces and " Error" appended, so a code named A_B reads
                // "A B Error".
                foreach (api.MCU.ErrorCode occur in Enum.GetValues(typeof(api.MCU.ErrorCode))) {
                    Global.Set(MessageOf, occur, occur.ToString().Replace("_", " ") + " Error");
                }
                // Comes after the loop, which already gave this code a generated message; this
                // call supplies a longer text for it.
                Global.Set(MessageOf, api.MCU.ErrorCode.HOPPER_SENSOR_BLOCKED, "HOPPER SENSOR BLOCKED BY TOKEN");
                MiterenEvent = new Event(this);
                // KeySwitch is the form's own Alarm rather than one of Monitor's, but it is mapped
                // here like the Monitor alarms.
                ComponentOf = new Dictionary<Alarm, api.ioComponent.Flag>() {
                    { Monitor.UPPER_DOOR, api.ioComponent.Flag.COVER_UPPER },
                    { Monitor.BILL_DOOR, api.ioComponent.Flag.BILL_DOOR},
                    { Monitor.COIN_TOKEN_BOXES, api.ioComponent.Flag.COIN_OUT_DOOR},
                    { KeySwitch, api.ioComponent.Flag.NO_KEY},
                    { Monitor.SERVICE_BUTTON, api.ioComponent.Flag.BUTTON},
                    { Monitor.LOWER_DOOR, api.ioComponent.Flag.COVER_LOWER},
                };

            } catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod()); }
        }
        /// <summary>
        /// Mirrors the service button's alarm state onto the SERVICE output of the IO board.
        /// </summary>
        private void ServiceButton_OnChanged(Alarm alarm) {
            try {
                if (alarm.Triggered) {
                    IO.turnOn(api.ioComponent.Flag.SERVICE);
                } else {
                    IO.turnOff(api.ioComponent.Flag.SERVICE);
                }
                // Both pressing and releasing the button put the web UI's idle state back to
                // Recounting.
                if (Web != null) Web.Idle = WebUI.IdleStatus.Recounting;
            }
            catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), alarm); }
        }
        /// <summary>
        /// Opens staff settings when the key switch turns on. Nothing happens while the settings
        /// form is already visible or the form is still initializing.
        /// </summary>
        private void KeySwitch_OnChanged(Alarm alarm) {
            try {
                if (alarm.Triggered && !SettingForm.Visible && !Initializing) {
                    List<Staff> StaffList = QueryStaffList();
                    bool LogonSuccess = false;

                    // With auto-login configured, or when the local server sync socket is down, no
                    // login dialog is shown and the protected staff entry is used instead.
                    if (Config.Staff.AutoLogin == true || !LocalServerSyncSocket.Connected) {
                        // 從員工名單中找到受到保護的人員
                        Staff staff = StaffList.Find(s => s.Protect);
                        // Without a protected staff entry the user only sees the dialog and no
                        // settings form is opened.
                        if (staff == null) AtmDialog.Show("Auto Login Failed.Default User Not Found.", MessageBoxButtons.OK);
                        else {
                            LogonSuccess = true;
                            Staff = staff;
                        }
                    } else {
                        // ShowDialog blocks until the login form closes; a null UserLogged means
                        // the login was cancelled or failed.
                        LoginForm loginForm = new LoginForm(this);
                        loginForm.ShowDialog();
                        //If login success
                        LogonSuccess = loginForm.UserLogged != null;
                        if (LogonSuccess) Staff = loginForm.UserLogged;
                    }
                    //If Staff Set
                    if (LogonSuccess) {
                        // The form is shown through Invoke so it is created on the form's UI
                        // thread. Config.Game.ForExtraToken chooses between the extra-gift form
                        // and the normal settings form.
                        this.Invoke(new Action(() => {
                            if (Config.Game.ForExtraToken == true)
                                ExtraGiftForm.Show();
                            else
                                SettingForm.Show();
                        }));
                    }
                }
                // Runs whether the switch turned on or off, and even when login was skipped.
                if (Web != null) Web.Idle = WebUI.IdleStatus.Recounting;
            }
            catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), alarm); }
        }

        #region IO Device
        /// <summary>
        /// Task handle passed back into Global.RunOne each time a device fails to switch.
        /// </summary>
        Task CheckTask { get; set; }
        /// <summary>
        /// Enables only the input devices the given page needs and disables the rest. Returns true
        /// only when every device in TurnOn ends in its wanted state. The default Unknown page
        /// matches no case, so it switches all four input devices off.
        /// </summary>
        public bool DeviceOnOff(WebUI.Page page = WebUI.Page.Unknown) {
            bool Success = true;
            try {
                // Without a connected IO board nothing is switched and the call reports failure.
                if (IO == null || !IO.Enabled) return false;
                lock (DeviceLock) {
                    #region 初始化
                    // Every known input device is first marked off, so only the page's own choices
                    // below are turned on.
                    if (IO?.Reader != null) Global.Set(TurnOn, IO.Reader, false);
                    if (IO?.TokenIN != null) Global.Set(TurnOn, IO.TokenIN, false);
                    if (IO?.CoinIN != null) Global.Set(TurnOn, IO.CoinIN, false);
                    if (IO?.NoteIN != null) Global.Set(TurnOn, IO.NoteIN, false);
                    #endregion
                    #region 設置頁面
                    switch (page) {
                        case WebUI.Page.TokenToCard:
                            if (IO?.TokenIN != null) TurnOn[IO.TokenIN] = true;
                            break;
                        case WebUI.Page.BuyToken:
                        case WebUI.Page.CashToCard:
                            if (IO?.CoinIN != null) TurnOn[IO.CoinIN] = true;
                            if (IO?.NoteIN != null) TurnOn[IO.NoteIN] = true;
                            break;
                        case WebUI.Page.Scan:
                        case WebUI.Page.ScanReceiveCard:
                            if (IO?.Reader != null) TurnOn[IO.Reader] = true;
                            break;
                        case WebUI.Page.Promo:
                            if (IO?.NoteIN != null) TurnOn[IO.NoteIN] = true;
                            break;
                        case WebUI.Page.CoinTest:
                            if (IO?.CoinIN != null) TurnOn[IO.CoinIN] = true;
                            break;
                        case WebUI.Page.EngineerMode:
                            if (IO?.Reader != null) TurnOn[IO.Reader] = true;
                            break;
                    }
                    #endregion
                    #region 開關重置
                    // Configuration and the startup check override the page: a disabled or failed
                    // device stays off even on a page that wants it. A null InitialCheck makes the
                    // ?. comparisons false, so no override applies then.
                    if (Config.CardReader.Enabled == false) TurnOn[IO.Reader] = false;
                    if (Config.TokenIN.Enabled == false) TurnOn[IO.TokenIN] = false;
                    if (InitialCheck?.CoinAcceptor == false) TurnOn[IO.CoinIN] = false;
                    if (InitialCheck?.BillAcceptor == false) TurnOn[IO.NoteIN] = false;
                    #endregion
                    // Only devices whose wanted state differs from their current one are sent a
                    // command; unchanged devices are still counted in Success.
                    foreach (api.Device device in TurnOn.Keys) {
                        //---變更---
                        if (TurnOn[device] != device.Enabled) {
                            // Up to 5 attempts. delay is doubled before each wait, giving waits of
                            // 100, 200, 400, 800 and 1600 ms, about 3.1 s at most. State is
                            // rechecked before every attempt, so a device that switches early
                            // stops the retries.
                            int retry = 5, delay = 50;
                            while (TurnOn[device] != device.Enabled && retry-- > 0) {
                                //---指令-----------------
                                if (TurnOn[device]) device.Enable();
                                else device.Disable();
                                Task.Delay(delay *= 2).Wait();
                                //-----------------------
                            }
                            string command = "Send To IO Board (" + DateTime.Now.ToString("HH:mm:ss.fff") + "):\r\n";
                            command += $"Turn Device {device} Enabled = {TurnOn[device]}\r\n";
                            var fail = TurnOn[device] != device.Enabled;
                            // A device that never reached its wanted state raises its matching
                            // Monitor alarm, run through Global.RunOne instead of inline.
                            if (fail) {
                                Action _action = () => {
                                    if (device == IO.TokenIN) Monitor.TokenIN.Trigger(true);
                                    if (device == IO.CoinIN) Monitor.CoinIN.Trigger(true);
                                    if (device == IO.NoteIN) Monitor.NoteIN.Trigger(true);
                                    if (device == IO.Reader) Monitor.CardReader.Trigger(true);
                                };
                                CheckTask = Global.RunOne(CheckTask, _action);
                            }
                            command += $"Success = {!fail}\r\n";
                            // The device name is passed as the log file name only on failure;
                            // successful switches pass null.
                            string fileName = fail ? device.ToString() : null;
                            Log.Write(command, fileName);
                        }
                        Success &= TurnOn[device] == device.Enabled;
                    }
                    // COIN_SYSTEM follows the coin acceptor's final state after all switching is
                    // done.
                    if (IO?.CoinIN?.Enabled == true)
                        IO.turnOn(api.ioComponent.Flag.COIN_SYSTEM);
                    else
                        IO.turnOff(api.ioComponent.Flag.COIN_SYSTEM);
                }
            }
            catch (Exception e) {
                CatchException(e, MethodInfo.GetCurrentMethod(), page);
                Success = false;
            }
            return Success;
        }
        #endregion

        /// <summary>
        /// Startup probe that reconnects the IO board, waits for each device to report enabled, and
        /// turns the outcome into a CheckResult and Monitor alarms. Progress steps add up to 100
        /// when the IO board answers (10+10+5+20+20+20+5+10) and to 30 when it does not.
        /// </summary>
        CheckResult DeviceCheckProc(CheckForm CheckForm = null) {
            CheckResult result = new CheckResult();
            try {
                if (CheckForm == null) CheckForm = new CheckForm();
                #region 偵測週邊裝置
                CheckForm.ProgressPercent += 10;
                Thread.Sleep(10);
                // An open connection is disabled and its port closed before connect runs again.
                if (IO?.Enabled == true) {
                    IO.disable();
                    IO.Port.Close();
                }
                string protocol = Config.IOBoard.UcaProtocol.Value;
                // Enum.Parse throws on a protocol name that is not a Vender value. The catch then
                // returns the result with its default values.
                var vendor = (api.UCA.Vender)Enum.Parse(typeof(api.UCA.Vender), protocol);
                List<api.Device> deviceList = new List<api.Device>() {
                    new api.UCA(GetCurrency(), vendor),                    
                    new api.L70(GetCurrency()),
                    new api.TW131(),
                    new api.Hopper(),
                    new api.TX200(),
                };
                // Each call subscribes the two handlers again, so they are attached once per run
                // of this method.
                IO.connect(deviceList, "AUTO_SCAN");
                IO.callBackEvent += OnIoCallBack;
                IO.CmdSend += IO_CmdSend;
                IO.hello();
                Thread.Sleep(100);
                // Polling pattern used throughout: up to 20 checks 50 ms apart, about 1 s, with
                // DoEvents keeping the check form responsive.
                int retry = 20;
                while (!IO.Enabled && retry-- > 0) {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                result.IoBoard = IO.Enabled;
                CheckForm.ProgressPercent += 10;
                if (IO.Enabled) {
                    IO.checkComponent();
                    retry = 20;
                    // The hopper counts as present once the TokenOUT device reports enabled.
                    while (!result.Hopper && retry-- > 0) {
                        Thread.Sleep(50);
                        Application.DoEvents();
                        result.Hopper = IO.TokenOUT.Enabled;
                    }
                    CheckForm.ProgressPercent += 5;
                    if (IO.Port != null) {
                        IO.enableCoinIn();
                        Thread.Sleep(100);
                        IO.checkCoinIn();
                    }
                    retry = 20;
                    while (!result.CoinAcceptor && retry-- > 0) {
                        Thread.Sleep(50);
                        Application.DoEvents();
                        result.CoinAcceptor = IO.CoinIN.Enabled;
                    }
                    if (IO.CoinIN.Enabled) IO.turnOn(api.ioComponent.Flag.COIN_SYSTEM);
                    // Called with no page, which switches the input devices back off once the
                    // probe has seen them enabled.
                    DeviceOnOff();
                    CheckForm.ProgressPercent += 20;

                    if (IO.Port != null) { IO.enableNoteIn(); }
                    retry = 20;
                    while (!result.BillAcceptor && retry-- > 0) {
                        Thread.Sleep(50);
                        Application.DoEvents();
                        result.BillAcceptor = IO.NoteIN.Enabled;
                    }
                    DeviceOnOff();
                    // CheckVersion is called even when the bill acceptor never reported enabled.
                    IO.NoteIN.CheckVersion();
                    CheckForm.ProgressPercent += 20;

                    // A token acceptor that is disabled in configuration counts as passing, so it
                    // raises no alarm below.
                    if (Config.TokenIN.Enabled == true) {
                        if (IO.Port != null) IO.turnOn(api.ioComponent.Flag.TOKEN_ACCEPT);
                        retry = 20;
                        while (!result.TokenAcceptor && retry-- > 0) {
                            Thread.Sleep(50);
                            Application.DoEvents();
                            result.TokenAcceptor = IO.TokenIN.Enabled;
                        }
                        DeviceOnOff();
                    } else {
                        result.TokenAcceptor = true;
                    }
                    CheckForm.ProgressPercent += 20;

                    if (Config.CardReader.Enabled == true) {
                        try {
                            if (IO.Port != null) IO.enableCardReader();
                            retry = 20;
                            while (!result.CardReader && retry-- > 0) {
                                Thread.Sleep(50);
                                Application.DoEvents();
                                result.CardReader = IO.Reader.Enabled;
                            }
                            DeviceOnOff();
                        }
                        catch { result.CardReader = false; }
                    } else {
                        result.CardReader = true;
                    }
                    CheckForm.ProgressPercent += 5;
                    // Boards older than ATM2_0 always count the hopper as present, whatever the
                    // probe found.
                    if (IO.Version < IO.ATM2_0) result.Hopper = true;



                }
                Thread.Sleep(10);
                if (Config.Printer.Enabled == true) {
                    try {
                        WinPosPrinter.MainForm = this;
                        // When WinPosPrinter reports itself not enabled, the printer check passes
                        // without creating a printer.
                        if (WinPosPrinter.Enabled) {
                            WinPosPrinter.Unlock();
                            var PortName = WinPosPrinter.PortName;
                            Printer = new WinPosPrinter(PortName);
                            result.Printer = CheckPrinter();
                        } else {
                            result.Printer = true;
                        }
                       
                    }
                    catch { result.Printer = false; }
                } else {
                    result.Printer = true;
                }
                CheckForm.ProgressPercent += 10;
                // Only the first video input device is used. With none found, Camera stays unset
                // and the Camera alarm is left as it was.
                FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (videoDevices.Count > 0) {
                    Camera = new VideoCaptureDevice(videoDevices[0].MonikerString);
                    Monitor.Camera.Trigger(false);
                }
                // Blocks here until the check form is hidden. A form created above and never shown
                // is not visible, so the loop ends at once.
                while (CheckForm.Visible) {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                #endregion
                // The IO and hopper alarms are only cleared here, never raised; the other alarms
                // are set from each result either way.
                if (result.IoBoard)
                    Monitor.IO.Trigger(false);
                if (result.Hopper)
                    Monitor.TokenOUT.Trigger(false);
                Monitor.NoteIN.Trigger(!result.BillAcceptor);
                Monitor.CoinIN.Trigger(!result.CoinAcceptor);
                Monitor.TokenLevel.Trigger(!TokenLevel.CheckOK(), TokenLevel.Message);
                Monitor.NoteLevel.Trigger(!BillLevel.CheckOK(), BillLevel.Message);
                Monitor.CoinLevel.Trigger(!CoinLevel.CheckOK(), CoinLevel.Message);
                Monitor.TokenIN.Trigger(!result.TokenAcceptor);
                Monitor.CardReader.Trigger(!result.CardReader);
                // Devices disabled in configuration are dropped from both the IO device list and
                // the monitor, so later code no longer tracks them.
                if (Config.TokenIN.Enabled == false) {
                    IO.DeviceList.Remove(IO.TokenIN);
                    Monitor.Remove(Monitor.TokenIN);
                }
                if (Config.CardReader.Enabled == false) {
                    IO.DeviceList.Remove(IO.Reader);
                    Monitor.Remove(Monitor.CardReader);
                }
                if (Config.Printer.Enabled == false) {
                    Monitor.Paper.Message = "N / A";
                    Monitor.Remove(Monitor.Printer);
                }
            } catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), CheckForm); }
            return result;
        }



        /// <summary>
        /// Records when cash last arrived. While a promotion is running and accepts this amount,
        /// the cash goes to the promotion; otherwise it becomes a cash Payment added to the
        /// exchange for the current card.
        /// </summary>
        private void ReceiveCash(uint cash) {
            try {
                LastCashTime = DateTime.Now;
                if (Promo.Starting && Token.Promo.Acceptable(cash)) {
                    Promo.Add(cash);
                } else {
                    var TransIN = new Payment { payment_type_id = Pay.Cash, amount = cash };
                    Exchange.Add(TransIN, Card);
                }
            } catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), CheckForm); }
        }

        private int LedTTL { get; set; }
        private Task LedCountDown { get; set; }
        /// <summary>
        /// Turns the LED on for sec seconds, with -1 meaning the configured FetchLightSec. For sec
        /// = 3 the loop waits three times, 1 s each, then turns the LED off. 0 or any other
        /// negative value turns it off right after it was turned on.
        /// </summary>
        public void FetchLight(int sec = -1) {
            try {
                if (sec == -1) sec = FetchLightSec;
                IO.turnOn(api.ioComponent.Flag.LED);
                LedTTL = sec;
                Action _action = () => {
                    // LedTTL is reread every second, so setting it again while this loop runs
                    // changes how long the LED stays on.
                    while (LedTTL-- > 0) {
                        Task.Delay(1000).Wait();
                    }
                    IO.turnOff(api.ioComponent.Flag.LED);
                };
                LedCountDown = Global.RunOne(LedCountDown, _action);
            }
            catch(Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), sec); }
        }

        /// <summary>
        /// Returns true only when paper is ON, and sets the printer and paper alarms to match. OUT
        /// keeps the printer healthy but raises the paper alarm, and any other status raises both
        /// with the status text. An exception, for example with no Printer created, leaves the
        /// result false.
        /// </summary>
        public bool CheckPrinter() {
            bool result = false;
            try {
                var paper = Printer.CheckPaper();
                switch (paper) {
                    case api.Printer.PaperStatus.ON:
                        result = true;
                        Monitor.Printer.Trigger(false);
                        Monitor.Paper.Trigger(false);
                        break;
                    case api.Printer.PaperStatus.OUT:
                        Monitor.Printer.Trigger(false);
                        Monitor.Paper.Trigger(true, paper.ToString());
                        break;
                    default:
                        Monitor.Printer.Trigger(true, paper.ToString());
                        Monitor.Paper.Trigger(true, paper.ToString());
                        break;
                }
            } catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod()); }
            return result;
        }
        /// <summary>
        /// Checks the three pause lists in a fixed order (service, card, token sale). An alarm
        /// listed in more than one is handled only by the first list that contains it.
        /// </summary>
        private void Monitor_OnAlarmChanged(StatusMonitor monitor, Alarm alarm) {
            try {
                // A triggered service alarm calls an attendant with the alarm name split by
                // spaces; card and token-sale alarms only switch off their feature.
                if (alarm.Triggered) {
                    if (monitor.PauseServiceList.Contains(alarm)) {
                        string name = Global.SeparateBy(alarm.Name, ' ');
                        CallAttendant(MultiLanguage.GetMessageDefault(MessageX.Error_004_K, MessageType.M, name));
                    } else if (monitor.PauseCardList.Contains(alarm)) {
                        CardFunction = false;
                    } else if (monitor.PauseTokenSaleList.Contains(alarm)) {
                        TokenOnSale = false;
                    }
                } else {
                    // On clearing, the feature resumes only when every alarm in the same list is
                    // back to Normal, so one cleared alarm cannot restart service while another in
                    // its list is still active.
                    if (monitor.PauseServiceList.Contains(alarm)) {
                        if (monitor.CheckList(monitor.PauseServiceList) == Status.Normal) {
                            StartService();
                            IO?.turnOff(api.ioComponent.Flag.SERVICE);
                        }
                    } else if (monitor.PauseCardList.Contains(alarm)) {
                        if (monitor.CheckList(monitor.PauseCardList) == Status.Normal) {
                            CardFunction = true;
                            IO?.turnOff(api.ioComponent.Flag.SERVICE);
                        }
                    } else if (monitor.PauseTokenSaleList.Contains(alarm)) {
                        if (monitor.CheckList(monitor.PauseTokenSaleList) == Status.Normal) {
                            TokenOnSale = true;
                            IO?.turnOff(api.ioComponent.Flag.SERVICE);
                        }
                    }
                }
            }catch(Exception e) { CatchException(e, MethodInfo.GetCurrentMethod()); }
        }

        /// <summary>
        /// Collapses the four status icons into normal/not-normal flags for the web UI, if one
        /// exists, and then sends a status report.
        /// </summary>
        private void Monitor_OnIconChanged() {
            try {
                bool netStatus = Monitor.ServerIcon.StatusNow == Status.Normal;
                bool tokenStatus = Monitor.TokenIcon.StatusNow == Status.Normal;
                bool cashStatus = Monitor.CashIcon.StatusNow == Status.Normal;
                bool doorStatus = Monitor.SensorIcon.StatusNow == Status.Normal;
                Web?.ShowStatus(netStatus, tokenStatus, cashStatus, doorStatus);
                StatusReport();
            }catch(Exception e) { CatchException(e, MethodInfo.GetCurrentMethod()); }
        }

        #endregion
        #region IO
        public AtmForm.StringInput ProcessIO { get; set; }
        /// <summary>
        /// Formats each command sent to the IO board with a timestamp, the raw data, the calling
        /// method and its arguments, then writes it to the log.
        /// </summary>
        private void IO_CmdSend(string data, MethodBase method, params object[] args) {
            try {
                string command = "Send To IO Board(";
                command += DateTime.Now.ToString("HH:mm:ss.fff");
                command += "):\r\n";
                command += $"\r\nCmd Data:{data}";
                command += $"\r\nMethod Name:{method.Name}";
                command += $"\r\nParameters:";
                // Arguments are paired with the method's declared parameters by position. A null
                // argument prints "null", and more arguments than parameters throws, which the
                // catch below reports.
                for (int i = 0; i < args.Length; i++) {
                    if (method.GetParameters()[i] == null || args[i] == null) {
                        command += $"\r\n null"; continue;
                    }
                    command += $"\r\n{method.GetParameters()[i].Name}={args[i].ToString()}";
                }
                command += "\r\n";
                Log.Write(command);
            }
            catch (Exception e) { CatchException(e, method, args); }
        }

        /// <summary>
        /// Board callbacks arrive as JSON and are passed to ShowIO on the form's thread through
        /// Invoke. The delegate is created on first use and reused afterwards.
        /// </summary>
        private void OnIoCallBack(string json) {
            try {
                if (ProcessIO == null) ProcessIO = new AtmForm.StringInput(ShowIO);
                this.Invoke(ProcessIO, json);
            }
            catch (ObjectDisposedException e) { if (!isClosing) CatchException(e, MethodInfo.GetCurrentMethod(), json); }
            catch (Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), json); }
        }


        /// <summary>
        /// Searches the nested types of io.api.ioAction for one where Global.GetPropertyName
        /// returns a non-empty name for action. Returns "TypeName.PropertyName" for the first
        /// match, or an empty string when none match or an exception occurs.
        /// </summary>
        private string GetIoAPI(string action) {
            string api = "";
            try {
                List<Type> Classes = new List<Type>(typeof(io.api.ioAction).GetNestedTypes());
                foreach (Type _class in Classes) {
                    api = Global.GetPropertyName(_class, action);
                    if (api != "") {
                        api = _class.Name + "." + api;
                        break;
                    }
                }
            }catch(Exception e) { CatchException(e, MethodInfo.GetCurrentMethod(), action); }
            return api;
        }

        #endregion

}
}
