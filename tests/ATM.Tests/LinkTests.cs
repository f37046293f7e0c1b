/*
 * Exercises the ATM's links to its peers through one shared AtmFixture: the start-up device check
 * and list loading, the local server's login replies, drop and reconnect, the IO board's alarms
 * and pauses, the level counters, the cashier's status report, and the upload of orders, shift
 * logs, events and parts. Each test drives the ATM with board messages (f.Board) or page Hello
 * messages, or by calling a private timer handler through Run. It then polls with AtmFixture.Wait
 * until the ATM's state, its files or the messages its peers received match. The tests share one
 * running ATM, so several restore what they change in a finally block, and Ready brings the home
 * page and service back to a known state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ATM;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;

/// <summary>J1 behind the check and the links (J2-J6).</summary>
[Collection("ATM")]
public class LinkTests
{
    /// <summary>
    /// The fixture shared by the collection; it exposes the running ATM (f.Atm) and the simulated
    /// server, page and platform peers.
    /// </summary>
    readonly AtmFixture f;
    public LinkTests(AtmFixture fixture) { f = fixture; }

    /// <summary>
    /// Reaches private and static members too; Run uses it for timer handlers, and the last test
    /// uses it for the ATM's ip property.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Invokes a method by name on the target's runtime type; the tests use it to fire the ATM's
    /// upload handlers at once rather than waiting for their timers.
    /// </summary>
    static object Run(object target, string name, params object[] args) => target.GetType().GetMethod(name, Any).Invoke(target, args);
    /// <summary>
    /// The accounting day in the ATM's own Global.DateFormat, so it compares directly with the
    /// strings in reports and uploaded orders.
    /// </summary>
    static string Day(AtmFixture f) => f.Atm.AccountDay.ToString(Global.DateFormat);
    /// <summary>
    /// True once any file below Token, at any depth, ends in "_" + name + ".txt"; for example,
    /// Logged("BILL_DOOR") matches a file named ..._BILL_DOOR.txt. The tests use it to see that a
    /// monitor event was written.
    /// </summary>
    static bool Logged(string name) => Directory.GetFiles(Env.Dir + "/Token", "*_" + name + ".txt", SearchOption.AllDirectories).Length > 0;

    /// <summary>The home page, the service on, the hopper at 1000 tokens (counted and in the board).</summary>
    void Ready()
    {
        // The board's hopper count is set to 1000, matching the level set on the UI thread in the
        // next step.
        f.Board("hopper", new { count = "1000" });
        f.OnUi(() => { f.Atm.OutOfService = false; f.Atm.TokenLevel.SetLevel(1000); f.Atm.StartService(); });
        Show(WebUI.Page.Home);
        // Home is reached once the service runs and the note acceptor is off; tests that take
        // notes then move to BuyToken.
        AtmFixture.Wait(() => !f.Atm.Paused && !f.Atm.IO.NoteIN.Enabled);
    }

    /// <summary>The page says Hello for <paramref name="page"/>; waits for the ATM's answer (devices switched).</summary>
    void Show(WebUI.Page page)
    {
        // Only page messages that arrive after this Hello count as the ATM's answer.
        int from = f.Page.Received.Count;
        f.Page.Hello((int)page);
        // The page counts as shown once the ATM reports it as current and a 500 arrived after the
        // Hello; the lambda accepts any 500.
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == page && PageGot(from, "500", x => true));
    }

    /// <summary>
    /// Scans the page messages from index from for one whose action matches and that passes match.
    /// </summary>
    bool PageGot(int from, string action, Func<JObject, bool> match)
    {
        // Holds the list's lock while reading, because page messages can arrive while the test
        // runs.
        lock (f.Page.Received) return f.Page.Received.Skip(from).Any(m => (string)m["action"] == action && match(m));
    }

    /// <summary>
    /// Checks the state the fixture's start left behind. Every device passed the initial check, the
    /// check form is hidden, each start-up action reached the server, the list files exist, and the
    /// web UI serves its page on WebUI.Port with Home current.
    /// </summary>
    [Fact]
    public void StartBehindTheCheckLoadsListsBoardAndWebUI()
    {
        var check = f.Atm.InitialCheck;
        Assert.True(check.IoBoard && check.Hopper && check.CoinAcceptor && check.BillAcceptor && check.TokenAcceptor && check.CardReader);
        Assert.False(f.Get<CheckForm>("CheckForm").Visible);
        // An empty list for any one of these actions means the start never sent it to the local
        // server.
        foreach (string action in new[] { "004", "409", "013", "014", "509", "016", "510", "580", "530", "043" })
            Assert.NotEmpty(f.Server.ReceivedOf(action));
        // The paths are written Windows-style and turned into forward slashes, so they resolve
        // against the working directory on either platform.
        foreach (string file in new[] { @"Token\CardLevelList.txt", @"Token\StaffList.txt", @"Token\ShiftList.txt", @"Token\ProductList.txt", @"Token\Rule.txt", @"Token\ProductRule.txt", @"Token\GiftList.txt", @"Languages\LanguageList.txt", @"Languages\Media.txt" })
            Assert.True(File.Exists(file.Replace(@"\", "/")), file);
        Assert.Equal("<html>kiosk</html>", new WebClient().DownloadString("http://127.0.0.1:" + WebUI.Port + "/"));
        Assert.Equal(WebUI.Page.Home, f.Atm.Web.CurrentPage);
        Assert.NotNull(f.Page.WaitFor("500"));
    }

    [Fact]
    public void LocalServerDropReadsListsFromFilesThenReconnectsAndPingsOnce()
    {
        // The login count before the drop, so that a reconnect shows up as a new 004.
        int logins = f.Server.ReceivedOf("004").Count;
        f.Server.Stop();
        // While the server is stopped, the monitor flags the local server.
        AtmFixture.Wait(() => f.Atm.Monitor.LocalServer.Triggered);
        // meanwhile a list is read back from the file its last answer was written to
        Assert.Equal(f.Server.Data["staff"].Select(x => (string)x["account"]), f.Atm.QueryStaffList().Select(x => x.Account));
        f.Server.Start();
        // Reconnected means a new 004 login, the monitor cleared and the sync socket connected;
        // the wait allows up to 15 s.
        AtmFixture.Wait(() => f.Server.ReceivedOf("004").Count > logins && !f.Atm.Monitor.LocalServer.Triggered && f.Atm.LocalServerSyncSocket.Connected, 15000);
        Assert.True(f.Atm.QueryServer(new JObject { ["action"] = "013" }).success);
        // Counts the pings, waits for the next one, then waits 9 s more. For example, with pings =
        // 5, the wait ends at 6 and the count must still be 6 after the sleep.
        int pings = f.Server.ReceivedOf("9001").Count;
        AtmFixture.Wait(() => f.Server.ReceivedOf("9001").Count > pings, 12000);
        Thread.Sleep(9000); // one ping loop, every PingSec (10 s), however often the ATM logged in
        Assert.Equal(pings + 1, f.Server.ReceivedOf("9001").Count);
    }

    [Fact]
    public void LoginReplyCodesWaitForActivationLogInOrDropTheLink()
    {
        try
        {
            // Login code 1 makes the ATM show the activation dialog and stay logged out.
            f.Server.LoginCode = 1;
            f.Atm.DeviceLogin();
            AtmFixture.Wait(() => f.Atm.ActivateDialog?.Visible == true);
            Assert.Equal("Waiting for activation. Waiting for activation.", f.Atm.ActivateDialog.Controls.OfType<Label>().First().Text);
            int staff = f.Server.ReceivedOf("013").Count;
            // While the ATM waits for activation, a query is refused with this message, and the
            // unchanged 013 count shows that it never reached the server.
            Assert.Equal("ATM is Not Logged Into Local Server.", f.Atm.QueryServer(new JObject { ["action"] = "013" }).message);
            Assert.Equal(staff, f.Server.ReceivedOf("013").Count);
            // Code 0 logs in and hides the dialog.
            f.Server.LoginCode = 0;
            f.Atm.DeviceLogin();
            AtmFixture.Wait(() => f.Atm.Logged && !f.Atm.ActivateDialog.Visible);
            // A failed login with code 9 drops the link: the monitor shows NOT LOGGED IN, the
            // socket closes, and queries fail.
            f.Server.LoginSuccess = false;
            f.Server.LoginCode = 9;
            f.Atm.DeviceLogin();
            AtmFixture.Wait(() => f.Atm.Monitor.LocalServer.Triggered && !f.Atm.LocalServerSocket.Connected);
            Assert.Equal("NOT LOGGED IN", f.Atm.Monitor.LocalServer.Message);
            Assert.False(f.Atm.QueryServer(new JObject { ["action"] = "013" }).success);
        }
        finally
        {
            // Restores the server's normal login, reconnects if the drop closed the socket, and
            // waits for a full login so later tests find the link up.
            f.Server.LoginSuccess = true;
            f.Server.LoginCode = 0;
            if (!f.Atm.LocalServerSocket.Connected) f.Atm.ReconnectLocalServer();
            AtmFixture.Wait(() => f.Atm.Logged && f.Atm.LocalServerSyncSocket.Connected && !f.Atm.Monitor.LocalServer.Triggered, 15000);
        }
    }

    [Fact]
    public void BoardMonitoringRaisesAlarmsSwitchEventsAndPausesService()
    {
        var m = f.Atm.Monitor;
        Ready();
        int from = f.Page.Received.Count;
        // An open bill door reaches the page as a 501 with sensor 1 and is logged as BILL_DOOR.
        f.Board("098", new { bill_door = "true" });
        AtmFixture.Wait(() => PageGot(from, "501", x => (int)x["data"]["status"]["sensor"] == 1) && Logged("BILL_DOOR"));
        Assert.Equal("OPENED", m.BILL_DOOR.Message);
        // Two error flags are combined with a bitwise OR; the monitor reports the power-off one,
        // and the service pauses with the IO error shown by a 556.
        f.Board("098", new { error_code = ((int)(io.api.MCU.ErrorCode.IOPower_Off | io.api.MCU.ErrorCode.POWER_ERROR)).ToString() });
        AtmFixture.Wait(() => f.Atm.Paused && PageGot(from, "556", x => (string)x["data"]["sub_title"] == "IO error. Please call the attendant.") && Logged("IO_POWER"));
        Assert.Equal("IOPOWER OFF ERROR", m.IO.Message);
        // The closing 501 and the 561 must arrive after this point, not be found among the earlier
        // messages.
        from = f.Page.Received.Count;
        f.Board("098", new { bill_door = "false", error_code = "0" });
        f.Board("001");
        // After the door closes, the error clears and a 001 arrives, the pause lifts, the page
        // gets a 561, and the sensor reads 0 again.
        AtmFixture.Wait(() => !f.Atm.Paused && !m.IO.Triggered && PageGot(from, "561", x => true) && PageGot(from, "501", x => (int)x["data"]["status"]["sensor"] == 0));
        Assert.Equal("CLOSED", m.BILL_DOOR.Message);
    }

    [Fact]
    public void BoardResetBusyFullAndSensorsStopAndRestoreTheirFunctions()
    {
        var m = f.Atm.Monitor;
        Ready();
        try
        {
            // Each of these board messages pauses the service with its own IO message, and a 001
            // lifts the pause before the next one is tried.
            foreach (var (action, message) in new[] { ("003", "IO BOARD RESET."), ("096", "IO BOARD BUSY."), ("097", "QUEUE FULL") })
            {
                f.Board(action);
                AtmFixture.Wait(() => f.Atm.Paused && m.IO.Message == message);
                f.Board("001");
                AtmFixture.Wait(() => !f.Atm.Paused && !m.IO.Triggered);
            }
            Assert.True(Logged("IO_RESET") && Logged("IO_PRODUCT_TYPE") && f.Atm.IO.Enabled); // reset: hello again, 000 enables the board
            // A Door_Eject error stops only token sales, not the service; clearing the error code
            // restores the sale.
            f.Board("098", new { error_code = ((int)io.api.MCU.ErrorCode.Door_Eject).ToString() });
            AtmFixture.Wait(() => !f.Atm.TokenOnSale && m.TokenOUT.Message == "DOOR EJECT ERROR");
            f.Board("098", new { error_code = "0" });
            AtmFixture.Wait(() => f.Atm.TokenOnSale);
            // Messages 130 and 144 stop token sales and the card function; the board never clears
            // them in this test, so the finally block resets those monitors by hand.
            f.Board("130");
            AtmFixture.Wait(() => !f.Atm.TokenOnSale && m.TokenOUT.Message == "CASH BOX SENSOR TRIGGERED.");
            f.Board("144");
            AtmFixture.Wait(() => !f.Atm.CardFunction && m.CardReader.Message == "CARD READER ERROR.");
        }
        finally
        {
            // Clears the two triggers on the UI thread, then the board error and any pause, and
            // waits for all three functions to come back.
            f.OnUi(() => { m.TokenOUT.Trigger(false); m.CardReader.Trigger(false); });
            f.Board("098", new { error_code = "0" });
            f.Board("001");
            AtmFixture.Wait(() => f.Atm.TokenOnSale && f.Atm.CardFunction && !f.Atm.Paused);
        }
    }

    [Fact]
    public void ClearingTheFirstOfTwoPausesShowsTheOther()
    {
        Ready();
        const string error = "IO error. Please call the attendant.";
        try
        {
            // A printer-sensor error from a 124 pauses the service first; the 097 adds a second
            // pause, with the IO error message among the two.
            f.Board("124", new { value = "0", completed = "true", error_code = ((int)io.api.MCU.ErrorCode.Printer_Sensor).ToString() });
            AtmFixture.Wait(() => f.Atm.Paused);
            f.Board("097");
            AtmFixture.Wait(() => Pause.MessageList.Contains(error) && Pause.List.Count == 2);
            int from = f.Page.Received.Count;
            // Clearing the printer error removes the first pause. The page is then sent a 556 with
            // the remaining pause's message, which is the only one left in MessageList.
            f.Board("124", new { value = "0", completed = "true", error_code = "0" });
            AtmFixture.Wait(() => PageGot(from, "556", x => (string)x["data"]["sub_title"] == error));
            Assert.Equal(new[] { error }, Pause.MessageList);
        }
        finally
        {
            // The TokenOUT trigger is cleared by hand, and the 001 lifts the queue pause.
            f.OnUi(() => f.Atm.Monitor.TokenOUT.Trigger(false));
            f.Board("001");
            AtmFixture.Wait(() => !f.Atm.Paused && f.Atm.TokenOnSale);
        }
    }

    [Fact]
    public void LevelsAreCountedOnTokensOutAndCashInAndKeptInTheIni()
    {
        Ready();
        // The box counts before any cash, so each insert can be checked as +1.
        uint bill = f.Atm.BillLevel.Value, coin = f.Atm.CoinLevel.Value;
        Show(WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        f.Board("101", new { value = "100" }); // 10 tokens
        // One note is counted in the bill box and its 10 tokens are taken from the 1000 in the
        // hopper.
        AtmFixture.Wait(() => f.Atm.TokenLevel.Value == 990 && f.Atm.BillLevel.Value == bill + 1, 10000);
        f.Board("110", new { value = "10" }); // a coin without a rule is still counted in the box
        AtmFixture.Wait(() => f.Atm.CoinLevel.Value == coin + 1);
        f.Board("100");
        var ini = new io.api.clsIni(Env.Dir + "/Token/DeviceLevel.ini");
        // Reads each level back from the Level key of its section in DeviceLevel.ini, default 0;
        // the expected values are 990, bill + 1 and coin + 1.
        Assert.Equal(new[] { 990u, bill + 1, coin + 1 }, new[] { "TOKEN", "BILL", "COIN" }.Select(x => ini.ReadUnsignedInteger(x, "Level", 0)));
        // Returns to Home so the next test starts there.
        Show(WebUI.Page.Home);
    }

    [Fact]
    public void LowHopperAndFullBillBoxAlertTheMonitorAndCallTheAttendant()
    {
        Ready();
        Token.Level bills = f.Atm.BillLevel;
        uint max = bills.Max;
        try
        {
            // The hopper holds 305, and the bill box's maximum is lowered to its current count, so
            // the next note fills it.
            f.Board("hopper", new { count = "305" });
            f.OnUi(() => { f.Atm.TokenLevel.SetLevel(305); bills.SetLimit(bills.Min, bills.Value); });
            Show(WebUI.Page.BuyToken);
            AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
            int from = f.Page.Received.Count;
            f.Board("101", new { value = "100" });
            // One note dispenses 10 tokens, taking the level from 305 to 295. The pause message
            // must then name both the low hopper and the full bill box.
            AtmFixture.Wait(() => f.Atm.TokenLevel.Value == 295 && Pause.MessageList.Contains("Hopper token level low.<br>Bill box full.<br>"), 10000);
            Assert.Equal("NOTE FULL.", f.Atm.Monitor.NoteLevel.Message);
            Assert.Contains("Bill Level error. Please call the attendant.", Pause.MessageList);
            Assert.True(PageGot(from, "556", x => (string)x["data"]["sub_title"] == "Bill Level error. Please call the attendant."));
        }
        finally
        {
            // Restores the bill maximum and clears NoteLevel; Ready resets the hopper to 1000.
            f.OnUi(() => { bills.SetLimit(bills.Min, max); f.Atm.Monitor.NoteLevel.Trigger(false); });
            Ready();
        }
    }

    [Fact]
    public void CashierGetsTheStatusReportByUdpAndThroughTheLocalServer()
    {
        // A UDP cashier peer built from the ATM's cashier ports in Config.
        var cashier = new Cashier(Config.Cashier.SendPort.Get(), "127.0.0.1", Config.Cashier.ListenPort.Get());
        cashier.Start();
        try
        {
            int n = cashier.Reports.Count;
            // Asks for a 501 report and waits for one more report than were already kept.
            cashier.Request501();
            JToken report = cashier.WaitReport(n + 1)["data"];
            // The report must match the ATM's accounting day, the EOD ini total and the current
            // token level.
            Assert.Equal(Day(f), (string)report["cash_count"]["accountday"]);
            Assert.Equal(f.Atm.EODini.ReadInteger("GENERAL", "TOTAL_AMOUNT", 0), (int)report["cash_count"]["total"]);
            Assert.Equal(f.Atm.TokenLevel.Value, (uint)report["token_level"]);
            n = cashier.Reports.Count;
            Assert.True(f.Server.Push009("{\"action\":\"501\"}") > 0); // 009: the cashier's message relayed by the local server
            Assert.NotNull(cashier.WaitReport(n + 1));
        }
        finally { cashier.Stop(); }
    }

    [Fact]
    public void OrdersInTempAreUploadedAndMovedToOrder()
    {
        Uploading upload = f.Atm.Upload;
        // The sale number is made unique with the clock's ticks, so repeated runs never meet an
        // earlier file in today's folder.
        var order = new Order(new Payment { payment_type_id = Pay.Cash, amount = 100 })
        {
            cash = 100, sale_total = 100, token = 10, sent = 10, sale_number = "S-J4-" + DateTime.Now.Ticks, card_number = "", card_serno = "",
            last_code = "", shift_id = "1", account_day = Day(f), created_at = DateTime.Now.ToString(Global.TimeFormat)
        };
        string path = Path.Combine(upload.TEMP.GetFolderOfToday(), order.sale_number + ".txt");
        File.WriteAllText(path, order.ToString(false));
        // Fires the private UploadTimer_Tick on the UI thread at each poll until the file leaves
        // TEMP, for up to 15 s.
        AtmFixture.Wait(() => { f.OnUi(() => Run(upload, "UploadTimer_Tick", null, EventArgs.Empty)); return !File.Exists(path); }, 15000);
        // The server got the order as a 006, and the file moved to today's Order folder.
        Assert.Contains(f.Server.ReceivedOf("006"), q => (string)q["data"]["sale_number"] == order.sale_number);
        Assert.True(File.Exists(Path.Combine(upload.Order.GetFolderOfToday(), order.sale_number + ".txt")));
        order.sale_number += "-REFUSED"; // the server refuses an order without payments: kept in UploadError too
        order.payments.Clear();
        path = Path.Combine(upload.TEMP.GetFolderOfToday(), order.sale_number + ".txt");
        File.WriteAllText(path, order.ToString(false));
        AtmFixture.Wait(() => { f.OnUi(() => Run(upload, "UploadTimer_Tick", null, EventArgs.Empty)); return !File.Exists(path); }, 15000);
        // The refused order ends up in today's Error folder and also in today's Order folder.
        Assert.True(File.Exists(Path.Combine(upload.Error.GetFolderOfToday(), order.sale_number + ".txt")));
        Assert.True(File.Exists(Path.Combine(upload.Order.GetFolderOfToday(), order.sale_number + ".txt")));
    }

    [Fact]
    public void ShiftLogsEventsPartsAndAddressReachTheirServers()
    {
        // Write returns the temp file's path; one log carries an accounting date and the other has
        // empty data.
        string ok = Shift.Temp.Write("{\"action\":\"552\",\"data\":{\"accounting_date\":\"" + Day(f) + "\"}}", "ok");
        string bad = Shift.Temp.Write("{\"action\":\"552\",\"data\":{}}", "bad");
        AtmFixture.Wait(() => { f.OnUi(() => Run(f.Atm.Upload, "UploadTimer_Tick", null, EventArgs.Empty)); return !File.Exists(ok) && !File.Exists(bad); }, 15000);
        // After the upload ticks, the good log is in today's Shift.Log folder and the empty one is
        // in Shift.Error.
        Assert.True(File.Exists(Path.Combine(Shift.Log.GetFolderOfToday(), Path.GetFileName(ok))));
        Assert.True(File.Exists(Path.Combine(Shift.Error.Folder, Path.GetFileName(bad))));

        int events = f.Platform.Events.Count;
        // A hopper leak from the board writes an event file into EventTemp.
        f.Board("129", new { leak_count = "1" });
        AtmFixture.Wait(() => Directory.GetFiles(Env.Dir + "/Token/EventTemp", "*HOPPER_TOKEN_LEAK*", SearchOption.AllDirectories).Length > 0);
        // Calling the countdown handler directly, with null sender and arguments, sends the event
        // to the platform and moves its file from EventTemp to EventLog.
        Run(f.Atm.MiterenEvent, "UploadCountdown_Elapsed", null, null);
        Assert.Contains(f.Platform.Events.Skip(events), e => (string)e["title"] == "HOPPER_TOKEN_LEAK");
        Assert.Empty(Directory.GetFiles(Env.Dir + "/Token/EventTemp", "*HOPPER_TOKEN_LEAK*", SearchOption.AllDirectories));
        Assert.NotEmpty(Directory.GetFiles(Env.Dir + "/Token/EventLog", "*HOPPER_TOKEN_LEAK*", SearchOption.AllDirectories));

        // The latest 1111 the platform received carries the parts list; the IO board entry is
        // picked by its PartType.
        JObject parts = f.Platform.Received.Last(q => (string)q["action"] == "1111");
        JToken board = parts["data"]["parts"].First(p => (int)p["type"] == (int)io.api.PartType.IO_BOARD);
        Assert.Equal("IOB-0001", (string)board["serial_number"]);
        // The part id the platform assigned, keyed by UUID, type and serial, must be stored under
        // the 64-bit current-user registry key as IO_BOARD.
        using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).OpenSubKey(@"Software\Miteren\part_id"))
            Assert.Equal(f.Platform.PartIds["UUID-TEST/" + board["type"] + "/IOB-0001"], (int)key.GetValue("IO_BOARD"));
        Assert.Contains(f.Platform.Received, q => (string)q["action"] == "0008");
        Assert.Equal("127.0.0.1", typeof(AtmForm).GetProperty("ip", Any).GetValue(null));
    }
}
