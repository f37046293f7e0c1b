/*
 * Drives the staff screens of a running ATM as a staff member would. The key switch (board 098
 * no_key) opens LoginForm, or SettingHome directly with auto login. The tests click buttons by
 * their text, type on each form's VirtualKeyboard and answer AtmDialogs, then check levels, ini
 * files, logs, the registry, server messages and prints. Clicks are queued with BeginInvoke so a
 * modal form they open does not block the test thread; reads and state changes go through f.OnUi.
 * Tests leave through Back, restore configuration and levels in finally blocks, and the
 * constructor closes any modal forms a failed test left open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ATM;
using ATM.OtherForm;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The staff jobs (J19-J29) at the WinForms screens: key switch, SettingHome buttons, dialogs.</summary>
[Collection("ATM")]
public class StaffTests
{
    readonly AtmFixture f;
    public StaffTests(AtmFixture fixture)
    {
        // Modal forms are closed in reverse order, so the one on top goes first; ToList takes a
        // copy because closing a form changes OpenForms.
        f = fixture;
        // what a failed test left open
        f.OnUi(() => { foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Modal).Reverse().ToList()) form.Close(); });
    }

    /// <summary>
    /// Depth-first: each child comes before its own descendants, and the parent itself is left out.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>
    /// The first control anywhere below parent with this name; First throws if there is none.
    /// </summary>
    static T C<T>(Control parent, string name) where T : Control => (T)All(parent).First(c => c.Name == name);

    static T Open<T>() where T : Form
    {
        // OpenForms can change while it is being enumerated, and that exception counts as "not
        // shown yet" so the caller polls again.
        try { return Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible); } catch (InvalidOperationException) { return null; }
    }

    static T Shown<T>() where T : Form
    {
        T form = null;
        // The form is captured inside the condition, so the value returned is the one that ended
        // the wait.
        AtmFixture.Wait(() => (form = Open<T>()) != null, 10000);
        return form;
    }

    static Button Btn(Control parent, string text) => All(parent).OfType<Button>().First(c => c.Text == text);

    /// <summary>Clicks a button as the staff do, once they see it, without waiting (a click may open a modal form).</summary>
    void Click(Control parent, string text)
    {
        // The button is looked up again at each poll and must be both visible and enabled before
        // it is clicked.
        AtmFixture.Wait(() => Btn(parent, text).Visible && Btn(parent, text).Enabled);
        // BeginInvoke queues the click on the UI thread and returns at once; Invoke would block
        // until any modal form the click opens is closed.
        f.Atm.BeginInvoke((Action)(() => Btn(parent, text).PerformClick()));
    }

    /// <summary>Taps a text box (null: the keyboard's target) and types on the form's on-screen keyboard.</summary>
    void Type(Form form, string text, string box = null) => f.OnUi(() =>
    {
        // Raises the box's protected OnClick by reflection, as a tap does, which makes the box the
        // keyboard's target.
        if (box != null) typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(All(form).First(c => c.Name == box), new object[] { EventArgs.Empty });
        var keys = All(form).OfType<VirtualKeyboard>().First();
        // Clear is pressed first so the box ends up holding exactly text; "1234", for example,
        // presses Clear, 1, 2, 3, 4, each key found by its button text.
        foreach (string key in new[] { "Clear" }.Concat(text.Select(c => c.ToString())))
            ((Button)All(keys).First(b => b.Text == key)).PerformClick();
    });

    /// <summary>Waits for an AtmDialog, answers it with the button given (else the first), returns its text.</summary>
    static string Answer(string button = null)
    {
        AtmDialog dialog = null;
        // Invoke needs the dialog's handle, so the wait also requires IsHandleCreated; it allows
        // up to 20 s.
        AtmFixture.Wait(() => (dialog = Open<AtmDialog>()) != null && dialog.IsHandleCreated, 20000);
        string text = null;
        dialog.Invoke((Action)(() =>
        {
            text = dialog.Controls.OfType<Label>().First().Text;
            // With button null, the first button is clicked; otherwise the one whose text matches.
            dialog.Controls.OfType<Button>().First(b => button == null || b.Text == button).PerformClick();
        }));
        // Waiting for the dialog to close keeps the next Answer from finding the same dialog
        // again.
        AtmFixture.Wait(() => !dialog.Visible);
        return text;
    }

    void Back(Form form)
    {
        Click(form, "Back");
        AtmFixture.Wait(() => !form.Visible);
    }

    /// <summary>
    /// on sends no_key "true" in a 098 board message; off sends "false".
    /// </summary>
    void Key(bool on) => f.Board("098", new { no_key = on ? "true" : "false" });

    /// <summary>The key switch on (auto login of the protected staff member) and off: SettingHome.</summary>
    SettingHome Enter()
    {
        // Turning the key off and hiding SettingForm first makes the following key-on a fresh
        // switch. The key goes off again once SettingHome shows, and the form stays open.
        Key(false);
        f.OnUi(() => f.Atm.SettingForm.Hide());
        Key(true);
        var home = Shown<SettingHome>();
        Key(false);
        return home;
    }

    /// <summary>Reads what the board echoes (its messages and the ATM's commands).</summary>
    class BoardEcho : IDisposable
    {
        /// <summary>
        /// Connects to the board's port 7171 on the local machine.
        /// </summary>
        readonly TcpClient client = new TcpClient("127.0.0.1", 7171);
        readonly List<string> lines = new List<string>();
        public BoardEcho()
        {
            var reader = new StreamReader(client.GetStream());
            // A background thread appends each line under the list's lock; it stops when the
            // stream ends or fails, as it does when Dispose closes the client.
            new Thread(() => { try { for (string l; (l = reader.ReadLine()) != null;) lock (lines) lines.Add(l); } catch (Exception) { } }) { IsBackground = true }.Start();
            byte[] hello = System.Text.Encoding.UTF8.GetBytes("{\"action\":\"hopper\"}\n"); // answered once the board echoes to this client
            client.GetStream().Write(hello, 0, hello.Length);
            // The request is answered once the echo works. With a reply such as
            // {"action":"hopper","count":"1000"}, splitting on quotes leaves the count in the
            // second-to-last piece.
            string[] reply = WaitFor("\"hopper\"").Split('"');
            Hopper = reply[reply.Length - 2];
        }
        public string Hopper { get; }
        public string WaitFor(string text)
        {
            string line = null;
            // Lines are never removed, so a match that arrived earlier is returned at once; the
            // wait allows up to 20 s.
            AtmFixture.Wait(() => { lock (lines) return (line = lines.FirstOrDefault(l => l.Contains(text))) != null; }, 20000);
            return line;
        }
        public void Dispose() => client.Close();
    }

    [Fact]
    public void KeySwitchLogsStaffIntoSettingHome()
    {
        Back(Enter());
        // Auto login signed in the protected staff member.
        Assert.True(f.Atm.Staff.Protect);
        Config.Staff.AutoLogin.Set(false);
        try
        {
            Key(true);
            var login = Shown<LoginForm>();
            // A card login is checked first; the form stays open, so the password login follows in
            // the same form.
            f.OnUi(() => login.Login(new MemberCard { Number = "04C0FFEE" })); // the cashier's staff card
            Assert.Equal("staff", login.UserLogged?.Account);
            Type(login, "admin", "txtUser");
            Type(login, "1234", "txtPassword");
            Click(login, "Login");
            Back(Shown<SettingHome>());
            Assert.Equal("admin", f.Atm.Staff.Account);
            // The password the ATM sent to the server is checked in the last 011 message.
            Assert.Equal("817DBB620833CA83C7E023DD08E9D302", (string)f.Server.ReceivedOf("011").Last()["data"]["password"]);
        }
        finally { Config.Staff.AutoLogin.Set(true); Key(false); }
        // With ForExtraToken on, the key switch opens ExtraGiftForm instead of the settings.
        Config.Game.ForExtraToken.Set(true);
        try
        {
            Key(true);
            Back(Shown<ExtraGiftForm>());
        }
        finally { Config.Game.ForExtraToken.Set(false); Key(false); }
        using (var echo = new BoardEcho())
        {
            // Pressing and releasing the service button makes the ATM send turnOn and then turnOff
            // for SERVICE, which shows up in the board's echo.
            f.Board("098", new { button = "true" });
            echo.WaitFor("turnOn(SERVICE)");
            f.Board("098", new { button = "false" });
            echo.WaitFor("turnOff(SERVICE)");
        }
    }

    [Fact]
    public void SettingHomeShowsStatusPromoAndStopsStartsService()
    {
        var home = Enter();
        f.OnUi(() =>
        {
            // The labels and the grid are read on the UI thread.
            Assert.Equal(f.Atm.TokenLevel.ToString(), C<Label>(home, "labelTokenLevel").Text);
            Assert.Equal(f.Atm.AccountDay.ToString(Global.DateDisplayFormat), C<Label>(home, "labelAccountDay").Text);
            var table = C<DataGridView>(home, "dataGridViewVertical");
            Assert.Contains(table.Rows.Cast<DataGridViewRow>(), r => r.Cells[1].Value?.ToString() == f.Atm.Monitor.LocalServer.Message);
        });
        Click(home, "Enable Promo");
        AtmFixture.Wait(() => Token.Promo.Enabled);
        // Choosing "30" in the combo sets Promo.Countdown to 30.
        f.OnUi(() => C<ComboBox>(home, "comboPromoCountdown").SelectedItem = "30");
        Assert.Equal(30, Token.Promo.Countdown);
        Click(home, "Disable Promo");
        AtmFixture.Wait(() => !Token.Promo.Enabled);
        // Stop Service is offered only while the service runs, so a stopped service is started
        // first.
        if (f.Atm.OutOfService)
        {
            Click(home, "Start Service");
            AtmFixture.Wait(() => !f.Atm.OutOfService);
            Thread.Sleep(2500); // the status cell blinks, the buttons wait
        }
        Click(home, "Stop Service");
        // Stopping asks for confirmation; Yes sets OutOfService and triggers the Service monitor.
        Answer("Yes");
        AtmFixture.Wait(() => f.Atm.OutOfService && f.Atm.Monitor.Service.Triggered);
        Click(home, "Start Service");
        AtmFixture.Wait(() => !f.Atm.OutOfService && !f.Atm.Monitor.Service.Triggered);
        Thread.Sleep(2500);
        Back(home);
    }

    /// <summary>
    /// The last file by name, searched at any depth, or null if there is none; files whose names
    /// start with a date or time sort oldest first.
    /// </summary>
    static string Newest(string folder, string pattern = "*") => Directory.GetFiles(folder, pattern, SearchOption.AllDirectories).OrderBy(Path.GetFileName).LastOrDefault();

    /// <summary>
    /// Returns -1 when the key is missing, which sets a missing key apart from a 0 total.
    /// </summary>
    static int Ini(string file, string section, string key) => new io.api.clsIni(file).ReadInteger(section, key, -1);

    void AddTokens(SettingHome home, uint tokens)
    {
        Click(home, "Add Tokens");
        var add = Shown<TokenAddForm>();
        Type(add, tokens.ToString());
        Click(add, "OK");
        // The confirmation uses a thousands-separated count, so 500 reads "Add 500 tokens?".
        Assert.Equal($"Add {tokens:N0} tokens?", Answer("Yes"));
        AtmFixture.Wait(() => !add.Visible);
    }

    [Fact]
    public void AddTokensRaisesLevelLogsAndClearsLowOrRaisesFullAlert()
    {
        var home = Enter();
        var level = f.Atm.TokenLevel;
        uint before = level.Value;
        // Level 0 triggers the TokenLevel monitor, so the add can be seen to clear it.
        f.OnUi(() => level.SetLevel(0));
        Assert.True(f.Atm.Monitor.TokenLevel.Triggered);
        try
        {
            AddTokens(home, 500);
            Assert.Equal(500u, level.Value);
            Assert.Equal(500, Ini("Token/DeviceLevel.ini", "TOKEN", "Level"));
            Assert.False(f.Atm.Monitor.TokenLevel.Triggered);
            // The newest file in Token/Setting is the add's log; spaces are removed so the JSON
            // layout does not matter.
            string log = File.ReadAllText(Newest("Token/Setting"));
            Assert.Contains("\"in_token\":500", log.Replace(" ", ""));
            Assert.Contains("\"user_id\":\"3\"", log.Replace(" ", ""));
            // Adding the maximum on top of 500 fills the hopper, and TokenIN is disabled.
            AddTokens(home, level.Max);
            Assert.True(level.Full);
            Assert.Equal("DISABLED DUE TO HOPPER FULL", f.Atm.Monitor.TokenIN.Message.Trim());
        }
        finally { f.OnUi(() => { level.SetLevel(before); f.Atm.CheckLevel(false); }); }
        Back(home);
    }

    [Fact]
    public void EmptyHopperThroughTheBoardZeroesLevelAndLogsDifference()
    {
        var home = Enter();
        uint before = f.Atm.TokenLevel.Value;
        using (var echo = new BoardEcho())
        {
            // The board's own hopper count, restored in the finally block.
            string count = echo.Hopper;
            f.Board("hopper", new { count = "40" });
            try
            {
                // If the level already equals the board's 40, it is set to 41 so the logged
                // difference is not zero; eh_difference is 40 - before, for example -260 with a
                // level of 300.
                if (before == 40) f.OnUi(() => f.Atm.TokenLevel.SetLevel(before = 41));
                Click(home, "Empty Hopper");
                var empty = Shown<TokenEmptyForm>();
                Click(empty, "Empty");
                Answer("Yes");
                // Confirming the empty sends emptyToken() to the board; the OK button is then
                // enabled.
                echo.WaitFor("emptyToken()");
                AtmFixture.Wait(() => Btn(empty, "OK").Enabled);
                Click(empty, "OK");
                Answer("Yes");
                AtmFixture.Wait(() => !empty.Visible);
                Assert.Equal(0u, f.Atm.TokenLevel.Value);
                string log = File.ReadAllText(Newest("Token/Setting")).Replace(" ", "");
                Assert.Contains("\"out_token\":40", log);
                Assert.Contains($"\"eh_difference\":{40 - (int)before}", log);
                Assert.NotNull(Newest("Token", "*EH_DIFFERENCE*"));
            }
            finally
            {
                f.Board("hopper", new { count });
                f.OnUi(() => { f.Atm.TokenLevel.SetLevel(before); f.Atm.CheckLevel(false); });
            }
        }
        Back(home);
    }

    [Fact]
    public void EmptyBillAndCoinBoxesPrintHarvestAndResetCounters()
    {
        // The private CashCount puts 100 in the bills and 10 in the coins, so both boxes hold cash
        // to empty.
        f.OnUi(() => { f.Call("CashCount", 100, "BILLS"); f.Call("CashCount", 10, "COINS"); });
        var home = Enter();
        // Each tuple gives the button's word, the ini section and the title expected in the
        // harvest receipt.
        foreach (var box in new[] { ("Bill", "BILLS", "紙鈔開箱紀錄"), ("Coin", "COINS", "硬幣開箱紀錄") })
        {
            int prints = f.Server.Prints.Count;
            Click(home, $"Empty {box.Item1} Box");
            Answer("Yes");
            // The box's Harvest ini total drops back to 0 once it is emptied.
            AtmFixture.Wait(() => Ini($"Token/{box.Item1}Harvest.ini", box.Item2, "TOTAL") == 0);
            Assert.Contains(box.Item3, File.ReadAllText(Newest("Token/HarvestPrint", "*_" + box.Item2 + ".txt")));
            // Exactly one print reached the server for this box, and it carries the title.
            Assert.Contains(box.Item3, f.Server.Prints.Skip(prints).Single());
            Assert.NotNull(Newest("Token/HarvestLog", box.Item1 + "Harvest*.ini"));
        }
        Assert.Equal(0u, f.Atm.BillLevel.Value + f.Atm.CoinLevel.Value);
        Back(home);
    }

    [Fact]
    public void NextShiftAndEodReportPrintResetAndMoveOn()
    {
        // Multiple shifts offer Change Shift; with EmptyBoxesAtEOD off, End of Day is not refused
        // for cash left in the boxes.
        Config.Staff.MultipleShifts.Set(true);
        Config.Staff.EmptyBoxesAtEOD.Set(false);
        DateTime day = f.Atm.AccountDay;
        int prints = f.Server.Prints.Count, shifts = f.Server.ReceivedOf("552").Count;
        try
        {
            var home = Enter();
            Click(home, "End of Day");
            var form = Shown<ShiftForm>();
            // The shift before the change; the 552 must carry this id, and the ATM moves to
            // another.
            string shift = f.Atm.Shift.ID;
            Click(form, "Change Shift");
            Answer("Yes");
            Answer("OK");
            AtmFixture.Wait(() => f.Server.ReceivedOf("552").Count > shifts, 20000);
            Assert.Equal(shift, (string)f.Server.ReceivedOf("552").Last()["data"]["shift_id"]);
            Assert.NotEqual(shift, f.Atm.Shift.ID);
            Assert.Equal(0, Ini("Token/Shift.ini", "GENERAL", "TOTAL_AMOUNT"));
            Click(form, "End of Day");
            Answer("Yes");
            Answer("OK");
            // The 553 for the day that ended carries its date as yyyy-MM-dd; the accounting day
            // then moves forward.
            AtmFixture.Wait(() => f.Server.ReceivedOf("553").Any(q => (string)q["data"]["accounting_date"] == day.ToString("yyyy-MM-dd")), 20000);
            Assert.True(f.Atm.AccountDay > day);
            // After End of Day, the ATM is back on the first shift in its list.
            Assert.Equal(f.Atm.ShiftList[0], f.Atm.Shift);
            Assert.Equal(0, Ini("Token/EOD.ini", "GENERAL", "TOTAL_AMOUNT"));
            Assert.True(File.Exists($"Token/ShiftPrint/{day.Year}/{day:yyyyMMdd}_EOD.txt"));
            Assert.Equal(3, f.Server.Prints.Count - prints); // the shift twice (change, EOD) and the EOD
            Back(form);
            Back(home);
        }
        finally
        {
            Config.Staff.MultipleShifts.Set(false);
            Config.Staff.EmptyBoxesAtEOD.Set(true);
            // Restores the accounting day, which End of Day moved forward.
            f.Atm.AccountDay = day;
        }
    }

    /// <summary>A customer buys tokens with a note at the kiosk page, the board's hopper holding <paramref name="hopper"/>.</summary>
    void Buy(string note, string hopper)
    {
        // Sets the board's hopper, starts the service, says Hello on the home page, presses
        // BuyToken, and inserts the note once the note acceptor is enabled.
        f.Board("hopper", new { count = hopper });
        f.OnUi(() => { f.Atm.OutOfService = false; f.Atm.TokenLevel.SetLevel(1000); f.Atm.StartService(); });
        f.Page.Hello(1);
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Home);
        f.Page.Send($"{{\"action\":\"{AtmAction.HomeClick}\",\"function\":{(int)WebUI.Button.BuyToken}}}");
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.BuyToken && f.Atm.IO.NoteIN.Enabled);
        f.Board("101", new { value = note });
    }

    [Fact]
    public void TokenMakeupResendsTheUnsentPartAfterServiceStartIsRefused()
    {
        Buy("100", "2"); // a short dispense: 2 of 10 tokens
        string order = null;
        // The short dispense leaves an order in the exchange error log; the newest file there is
        // that order.
        AtmFixture.Wait(() => (order = Newest(f.Atm.Exchange.ErrorLog.Folder)) != null, 10000);
        f.Board("hopper", new { count = "1000" });
        var home = Enter();
        Click(home, "Stop Service");
        Answer("Yes");
        Click(home, "Start Service");
        // Start Service is refused while unsent orders remain, and the service stays out.
        Assert.Equal("There are unsent orders. Please check Token Makeup.", Answer());
        Assert.True(f.Atm.OutOfService);
        Click(home, "Token Makeup");
        var makeup = Shown<TokenMakeupForm>();
        using (var echo = new BoardEcho())
        {
            // Reverse Hopper makes the ATM send reverseTokenOut() to the board.
            Click(makeup, "Reverse Hopper");
            echo.WaitFor("reverseTokenOut()");
        }
        Click(makeup, "Send Tokens");
        Answer("Yes");
        // Sending the rest moves the order out of the error log; its copy, found by the same name
        // under Token, shows 10 sent and 0 unsent.
        AtmFixture.Wait(() => !File.Exists(order), 10000);
        var sent = JObject.Parse(File.ReadAllText(Newest("Token", Path.GetFileName(order))));
        Assert.Equal(new[] { 10, 0 }, new[] { (int)sent["sent"], (int)sent["unsent"] });
        AtmFixture.Wait(() => Btn(makeup, "Back").Enabled);
        Back(makeup);
        Click(home, "Start Service");
        AtmFixture.Wait(() => !f.Atm.OutOfService && !f.Atm.Paused);
        Thread.Sleep(2500);
        Back(home);
    }

    [Fact]
    public void TokenMakeupPlaysTheGameLeftOnAnOrder()
    {
        // A 1000 note leads to the Game page; the newest order in today's order log is the one
        // left unfinished.
        Buy("1000", "1000");
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Game, 15000);
        string order = Newest(f.Atm.Exchange.OrderLog.GetFolderOfToday());
        f.Page.Hello(1); // the customer left the game
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Home);
        var home = Enter();
        Click(home, "Token Makeup");
        var makeup = Shown<TokenMakeupForm>();
        // The makeup grid's first row must hold that order.
        Assert.Contains(order, All(makeup).OfType<DataGridView>().First().Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString()));
        Click(makeup, "Send Tokens");
        Assert.Equal("This order has games to play. Play them now?", Answer("Yes"));
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Game, 10000);
        Assert.Same(home, Enter()); // the staff come back during the game: the makeup form is still open, hidden
        // its button (Mono leaves the hidden dialog's owner disabled, Windows does not)
        f.Atm.BeginInvoke((Action)(() => typeof(SettingHome).GetMethod("btnTokenJam_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(home, new object[] { home.btnTokenJam, EventArgs.Empty })));
        // While the hidden makeup form is open, a second makeup is refused with this message.
        Assert.Equal("Token makeup is already open.", Answer());
        f.OnUi(() => home.Hide());
        uint level = f.Atm.TokenLevel.Value;
        foreach (string action in new[] { AtmAction.GetGiftList, AtmAction.GetGift, AtmAction.ShowGift })
        {
            int from = f.Page.Received.Count;
            f.Page.Send($"{{\"action\":\"{action}\"}}");
            JObject reply = f.Page.WaitFor(action, 5000, from);
            // The prize tokens from GetGift's reply are taken from the expected level before
            // waiting for the sending to finish.
            if (action == AtmAction.GetGift) level -= (uint)reply["data"]["token"];
        }
        AtmFixture.Wait(() => f.Atm.TokenLevel.Value == level && f.Atm.CurrentSending.Status == Token.Sending.Step.Done); // the prize
        f.Page.Send($"{{\"action\":\"{AtmAction.GameOver}\"}}"); // the order's tokens follow, the makeup form shows again
        AtmFixture.Wait(() => !File.Exists(order), 15000);
        // The order's own 120 tokens are sent after the game ends.
        Assert.Equal(120, (int)JObject.Parse(File.ReadAllText(Newest("Token", Path.GetFileName(order))))["sent"]);
        makeup = Shown<TokenMakeupForm>();
        AtmFixture.Wait(() => Btn(makeup, "Back").Enabled);
        Back(makeup);
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Home);
        Back(home);
        Buy("1000", "1000"); // a customer's game after it leaves the staff screens hidden
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Game, 15000);
        f.Page.Send($"{{\"action\":\"{AtmAction.GameOver}\"}}");
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.BuyToken, 15000);
        Assert.False(home.Visible);
    }

    [Fact]
    public void ExchangeGiftAndEodLogsListWhatWasKept()
    {
        var home = Enter();
        Click(home, "Exchange Log");
        Form form = Shown<ExchangeLogForm>();
        // The exchange log lists today's orders from both the Order and TEMP folders; both sides
        // are compared sorted by sale number.
        var orders = new[] { f.Atm.Upload.Order, f.Atm.Upload.TEMP }.SelectMany(l => Directory.GetFiles(l.GetFolderOfToday())).ToList();
        f.OnUi(() => Assert.Equal(orders.Select(o => (string)JObject.Parse(File.ReadAllText(o))["sale_number"]).OrderBy(x => x),
            All(form).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).OrderBy(x => x)));
        Back(form);
        // Adds one confirmed draw to the server's data; opening the raffle history queries the
        // server with one 536.
        f.Server.Draws.Add(new JObject { ["serial_number"] = "G-LOG-1", ["card_serno"] = "0000000000000001", ["gift_number"] = 1, ["gift_title"] = "Gift", ["confirm_at"] = DateTime.Now.ToString(Global.TimeFormat) });
        int queries = f.Server.ReceivedOf("536").Count;
        f.OnUi(() => home.btnGiftLog.Visible = true); // shown when built with Game.ForExchange or ForExtraToken
        Click(home, "Raffle History");
        form = Shown<GiftLogForm>();
        Assert.Equal(queries + 1, f.Server.ReceivedOf("536").Count);
        f.OnUi(() => Assert.Equal(Math.Min(10, f.Server.Draws.Count(d => d["confirm_at"] != null)), All(form).OfType<DataGridView>().Single().Rows.Count)); // the newest 10
        // The card serno appears without its leading zeros: "0000000000000001" is shown as "1".
        f.OnUi(() => Assert.Contains(All(form).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>(),
            r => (string)r.Cells["ColumnSerialNumber"].Value == "G-LOG-1" && (string)r.Cells["ColumnCardSerno"].Value == "1"));
        Back(form);
        f.OnUi(() => home.btnGiftLog.Visible = false);
        Click(home, "End of Day"); // its summary is written to the account day's EOD print file
        Back(Shown<ShiftForm>());
        Click(home, "EOD History");
        form = Shown<EodHistoryForm>();
        // The EOD history lists one item per EOD print file, and the text box shows the newest one
        // by name.
        string[] eods = Directory.GetFiles("Token/ShiftPrint", "*_EOD.txt", SearchOption.AllDirectories);
        f.OnUi(() =>
        {
            Assert.Equal(eods.Length, All(form).OfType<ListBox>().Single().Items.Count);
            Assert.Equal(File.ReadAllText(eods.OrderBy(Path.GetFileName).Last()), All(form).OfType<TextBox>().Single().Text);
        });
        Back(form);
        Back(home);
    }

    [Fact]
    public void MachineInfoShowsAndSavesTheMachine()
    {
        var home = Enter();
        var registry = f.Atm.RegistryInfo;
        // The registry values are saved so the finally block can restore them, deleting any that
        // were missing.
        var saved = new[] { "store", "uuid", "machine_sn" }.ToDictionary(k => k, k => registry.GetValue(k));
        try
        {
            Click(home, "Machine Info");
            var form = Shown<MachineInfoForm>();
            // The text boxes show the serial number, the UUID and the store, in that order.
            f.OnUi(() => Assert.Equal(new[] { f.Atm.MachineSN, f.Atm.UUID, f.Atm.Store }, All(form).OfType<TextBox>().Select(t => t.Text)));
            // Typing without a box name writes into the keyboard's current target, which must be
            // the store box for the save below to give arcade2.
            Type(form, "arcade2");
            Click(form, "Save");
            AtmFixture.Wait(() => !form.Visible);
            Assert.Equal("arcade2", registry.GetValue("store"));
            Assert.Equal(f.Atm.MachineSN, registry.GetValue("machine_sn"));
        }
        finally
        {
            // Values that were missing before the test are deleted rather than written back.
            foreach (var k in saved) if (k.Value == null) registry.DeleteValue(k.Key, false); else registry.SetValue(k.Key, k.Value);
        }
        Back(home);
    }

    [Fact]
    public void CoinTestBehindTheStaffPasswordShowsCoins()
    {
        var home = Enter();
        // The coin test must not count coins; the EOD COINS total has to stay the same.
        int coins = Ini("Token/EOD.ini", "COINS", "TOTAL");
        Click(home, "Coin Test");
        var password = Shown<PasswordForm>();
        Type(password, "0000");
        Click(password, "OK");
        AtmFixture.Wait(() => All(password).OfType<Label>().Any(l => l.Text == "Wrong password."));
        Type(password, "9999"); // the key switch's staff member
        Click(password, "OK");
        var test = Shown<EquipmentForm>();
        AtmFixture.Wait(() => f.Atm.IO.CoinIN.Enabled);
        f.Board("110", new { value = "10" });
        f.Board("110", new { value = "5" });
        // Two coins of 10 and 5 make "2 coins, total 15".
        AtmFixture.Wait(() => All(test).OfType<Label>().Any(l => l.Text == "2 coins, total 15"));
        Assert.Equal(coins, Ini("Token/EOD.ini", "COINS", "TOTAL"));
        Back(test);
        Back(home);
    }

    [Fact]
    public void PrintsReachTheSerialPrinterWithPaperCheckAndFetchLight()
    {
        string com = Path.Combine(Env.Dir, "printer");
        // socat links two pseudo-terminals at com and com-dev; the ATM opens com and the simulated
        // printer listens on com-dev.
        var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={com} pty,raw,echo=0,link={com}-dev") { UseShellExecute = false });
        var printer = new Peers.Printer(com + "-dev");
        JToken gifts = null;
        try
        {
            AtmFixture.Wait(() => File.Exists(com) && File.Exists(com + "-dev"));
            printer.Start();
            Config.Printer.Com.Set(com);
            Config.Printer.Enabled.Set(true);
            Config.Printer.TargetEOD.Set(WinPosPrinter.Target.SERIAL_PORT.ToString());
            // A 1 s fetch light, so the LED's turnOff arrives within the echo's wait.
            Config.IOBoard.FetchLightSec.Set(1);
            var paper = new List<bool>();
            f.OnUi(() =>
            {
                WinPosPrinter.MainForm = f.Atm; // the printer as the start's device check opens it
                f.Set("Printer", new WinPosPrinter(com));
                paper.Add(f.Atm.CheckPrinter());
                printer.PaperOut = true;
                // This entry is false only if the check fails and the Paper monitor triggers while
                // the printer is out of paper.
                paper.Add(f.Atm.CheckPrinter() || !f.Atm.Monitor.Paper.Triggered);
                printer.PaperOut = false;
                paper.Add(f.Atm.CheckPrinter() && !f.Atm.Monitor.Paper.Triggered);
                // Puts coins in the box so there is something to empty and print.
                f.Call("CashCount", 10, "COINS");
            });
            Assert.Equal(new[] { true, false, true }, paper);
            var home = Enter();
            using (var echo = new BoardEcho())
            {
                Click(home, "Empty Coin Box");
                Answer("Yes");
                Assert.Contains("硬幣開箱紀錄", printer.WaitReceipt(1));
                echo.WaitFor("turnOn(LED)");
                echo.WaitFor("turnOff(LED)");
            }
            Back(home);
            // a point receipt: 500 buys 55 tokens and 5 points
            Buy("500", "1000");
            Assert.Contains("點數: 5", printer.WaitReceipt(2, 15000));
            // a gift receipt: 1000 plays the game, whose only prize left is the Teddy Bear
            lock (f.Server.Data)
            {
                // The gifts are cloned so the finally block can restore them; gifts worth tokens
                // get quantity 0 and all others 1.
                gifts = f.Server.Data["raffles"][0]["gifts"].DeepClone();
                foreach (JObject gift in f.Server.Data["raffles"][0]["gifts"]) gift["quantity"] = (int)gift["token"] > 0 ? 0 : 1;
            }
            Buy("1000", "1000");
            AtmFixture.Wait(() => f.Atm.Web.CurrentPage == WebUI.Page.Game, 15000);
            foreach (string action in new[] { AtmAction.GetGiftList, AtmAction.GetGift, AtmAction.ShowGift })
            {
                int from = f.Page.Received.Count;
                f.Page.Send($"{{\"action\":\"{action}\"}}");
                Assert.NotNull(f.Page.WaitFor(action, 5000, from));
            }
            AtmFixture.Wait(() => { lock (printer.Receipts) return printer.Receipts.Any(r => r.Contains("Teddy Bear")); }, 15000);
            uint level = f.Atm.TokenLevel.Value;
            f.Page.Send($"{{\"action\":\"{AtmAction.GameOver}\"}}");
            // Once the game is over, the order's 120 tokens leave the hopper.
            AtmFixture.Wait(() => f.Atm.TokenLevel.Value == level - 120, 15000);
        }
        finally
        {
            // Restores the printer settings, the fetch light, the raffle's gifts and the printer
            // object, then stops the peers.
            Config.Printer.Enabled.Set(false);
            Config.Printer.TargetEOD.Set(WinPosPrinter.Target.LOCAL_SERVER.ToString());
            Config.IOBoard.FetchLightSec.Set(15);
            if (gifts != null) lock (f.Server.Data) f.Server.Data["raffles"][0]["gifts"] = gifts;
            f.OnUi(() => { f.Atm.Printer?.Close(); f.Set("Printer", null); });
            printer.Stop();
            socat.Kill();
        }
    }

    [Fact]
    public void WrongPasswordAndEodWithCashInTheBoxesAreRefused()
    {
        Config.Staff.AutoLogin.Set(false);
        try
        {
            Key(false);
            f.OnUi(() => f.Atm.SettingForm.Hide());
            Key(true);
            var login = Shown<LoginForm>();
            Type(login, "admin", "txtUser");
            Type(login, "0000", "txtPassword");
            Click(login, "Login");
            // A wrong password shows this message, and leaving the login form does not open the
            // settings.
            AtmFixture.Wait(() => C<Label>(login, "labelMessage").Text == "Wrong account or password.");
            Back(login);
            Assert.False(f.Atm.SettingForm.Visible);
        }
        finally { Config.Staff.AutoLogin.Set(true); Key(false); }
        // Bills in the box make End of Day refuse, with EmptyBoxesAtEOD back on; the dialog lists
        // "- Empty Bill Box", and the accounting day stays the same.
        f.OnUi(() => f.Call("CashCount", 100, "BILLS"));
        DateTime day = f.Atm.AccountDay;
        var home = Enter();
        Click(home, "End of Day");
        var form = Shown<ShiftForm>();
        Click(form, "End of Day");
        Assert.Contains("- Empty Bill Box", Answer());
        Assert.Equal(day, f.Atm.AccountDay);
        Back(form);
        Back(home);
    }
}
