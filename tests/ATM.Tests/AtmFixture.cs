using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ATM;
using Newtonsoft.Json.Linq;
using Peers;
using Xunit;

/// <summary>
/// The ATM behind the expiry check (shared/jobs.md): AtmForm built as Program builds it, its StartTimer stopped
/// before the first tick, the two local-server sockets connected to the stand-in, then the steps that Start()
/// runs after the check, in the same order, on the form's own UI thread.
/// </summary>
public class AtmFixture : IDisposable
{
    public const int ServerPort = 5301, MiterenPort = 5381;
    public AtmForm Atm { get; private set; }
    public LocalServer Server { get; }
    public Peers.Miteren Platform { get; }
    public Kiosk Page { get; }
    readonly Thread ui;
    TcpClient board;

    /// <summary>The dialog the start showed behind the check before MachineInfoForm, if any (answered by the fixture).</summary>
    public string StartDialog { get; private set; }

    public AtmFixture() : this(false) { }

    /// <param name="serverDrops">no store known, and the local server drops after the check, before the lists</param>
    protected AtmFixture(bool serverDrops)
    {
        Env.Init();
        Config.Debug.Enabled.Set(true);
        Config.Debug.UUID.Set("UUID-TEST");
        Config.Debug.MachineSN.Set("SN-TEST");
        Config.Debug.Store.Set(serverDrops ? "" : "Demo Store");
        Config.LocalServer.IP.Set("127.0.0.1");
        Config.LocalServer.Port.Set(ServerPort);
        Config.Miteren.Origin.Set("http://127.0.0.1:" + MiterenPort);
        Config.Cashier.IP.Set("127.0.0.1");
        Config.CardReader.Enabled.Set(true);
        Config.TokenIN.Enabled.Set(true);
        Directory.CreateDirectory(Path.Combine(Env.Dir, "web"));
        File.WriteAllText(Path.Combine(Env.Dir, "web", "index.html"), "<html>kiosk</html>");
        Config.WebUI.Folder.Set(Path.Combine(Env.Dir, "web"));
        Server = new LocalServer(null, ServerPort);
        Server.Start();
        Platform = new Peers.Miteren(MiterenPort);
        Platform.Start();
        Page = new Kiosk();

        var built = new ManualResetEvent(false);
        ui = new Thread(() =>
        {
            Atm = new AtmForm();
            // Stopping StartTimer before the message loop starts means it never ticks, so the
            // start-up steps below run only as the fixture drives them.
            Get<System.Windows.Forms.Timer>("StartTimer").Stop();
            built.Set();
            Application.Run(Atm);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        // Atm is assigned on the UI thread, so this wait is needed before reading it; the handle
        // wait follows because Invoke in OnUi fails on a control whose handle is not yet created.
        built.WaitOne();
        Wait(() => Atm.IsHandleCreated, 20000);
        OnUi(() =>
        {
            ATM.Version.ReadAssembly();
            Atm.LocalServerSocket.Connect(Atm.RemoteIP, Atm.RemotePort);
            Atm.DeviceLogin();
            Atm.LocalServerSyncSocket.ConnectSync(Atm.RemoteIP, Atm.RemotePort);
            Atm.Monitor.LocalServer.Trigger(false, "CONNECTED");
            var check = new CheckForm();
            Set("CheckForm", check);
            check.Show();
            Call("AlignCenter", check, 0, 0);
            Atm.InitialCheck = Call<CheckResult>("DeviceCheckProc", check);
        });
        // Invoke blocks this thread until the next UI block returns, so a dialog shown inside that
        // block has to be answered from another thread; without serverDrops the task just yields
        // null.
        var staff = System.Threading.Tasks.Task.Run(() => serverDrops ? StaffAtStart() : null);
        if (serverDrops)
        {
            Server.Stop();
            Wait(() => !Atm.LocalServerSocket.Connected, 10000);
        }
        OnUi(() =>
        {
            foreach (string list in new[] { "QueryCardLevelList", "QueryStaffList", "QueryShiftList", "QueryProductList", "QueryLanguageList" })
                Call(list);
            Atm.GetTokenRule(true);
            Atm.GetProductRule(true);
            Atm.GetGiftList();
            Atm.GetMedia(true);
            // With no store and no server connection the start shows the dialog and
            // MachineInfoForm, and StaffAtStart answers both from its own thread.
            if (Atm.Store.Length == 0 && !Atm.LocalServerSocket.Connected)
            {
                ATM.OtherForm.AtmDialog.Show(Atm.MultiLanguage.GetMessageDefault(79, MessageType.M), MessageBoxButtons.OK);
                Atm.SettingForm.Show();
                Atm.SettingForm.Open(new ATM.OtherForm.MachineInfoForm(Atm));
            }
        });
        // Waits for StaffAtStart to finish; a timeout in its Wait surfaces here as an
        // AggregateException thrown by Result.
        StartDialog = staff.Result;
        OnUi(() =>
        {
            Atm.Web = new WebUI(Atm);
            Atm.Web.CatchNewException += Atm.CatchException;
            Atm.Web.HomePage = (WebUI.Page)Config.WebUI.HomePage.Get();
            Atm.Initializing = false;
        });
        Assert.True(Page.Start(), "the kiosk page did not connect");
        Wait(() => Atm.Web.CurrentPage != WebUI.Page.Unknown, 10000);
        OnUi(() =>
        {
            if (Token.Promo.Enabled) Atm.Promo = Token.Promo.Load();
            new global::Miteren.CheckParts().Send();
            Atm.CheckUnsentOrder();
            Atm.StatusReport();
            Atm.Initializing = false;
        });
    }

    /// <summary>The staff at a start with no store: answer the dialog, see MachineInfoForm, leave it (Back). Returns the dialog's text.</summary>
    string StaffAtStart()
    {
        string text = Env.AnswerDialog();
        Form info = null;
        // Application.OpenForms is read from this non-UI thread while forms open, so enumerating
        // it can throw InvalidOperationException; that counts as not yet found and the poll tries
        // again.
        Wait(() => { try { return (info = Application.OpenForms.OfType<ATM.OtherForm.MachineInfoForm>().FirstOrDefault(x => x.Visible)) != null; } catch (InvalidOperationException) { return false; } }, 10000);
        // The click runs on the form's own thread through Invoke; First throws if no button reads
        // Back.
        info.Invoke((Action)(() => info.Controls.OfType<Button>().First(b => b.Text == "Back").PerformClick()));
        return text;
    }

    public void OnUi(Action action) => Atm.Invoke(action);

    public T Get<T>(string name) => (T)Member(name, null, false);
    public void Set(string name, object value) => Member(name, value, true);
    public object Call(string name, params object[] args)
    {
        MethodInfo m = Method(name, args);
        // Parameters past the given arguments take their declared defaults, e.g. a method (Form f,
        // int x = 0) called with one argument is invoked with [f, 0].
        var all = m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray();
        return m.Invoke(Atm, all);
    }
    public T Call<T>(string name, params object[] args) => (T)Call(name, args);

    MethodInfo Method(string name, object[] args)
    {
        // The first method with that name whose extra parameters are all optional wins; argument
        // types are not compared, so overloads are not told apart.
        foreach (MethodInfo m in typeof(AtmForm).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (m.Name == name && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional)) return m;
        throw new MissingMethodException(name);
    }

    object Member(string name, object value, bool set)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        PropertyInfo p = typeof(AtmForm).GetProperty(name, all);
        // Only properties are looked up: a field or an unknown name gives a null PropertyInfo and
        // then a NullReferenceException.
        if (set) p.SetValue(Atm, value); else return p.GetValue(Atm);
        return null;
    }

    /// <summary>Raises an input of the IO board (its stand-in listens on 127.0.0.1:7171).</summary>
    public void Board(string action, object data = null)
    {
        if (board == null)
        {
            board = new TcpClient("127.0.0.1", 7171);
            var echo = board.GetStream(); // the board echoes what it sends: keep reading so it never blocks
            new Thread(() => { try { while (echo.Read(new byte[4096], 0, 4096) > 0) { } } catch (IOException) { } }) { IsBackground = true }.Start();
        }
        // A null data becomes {}; Board("101", new { value = "100" }) sends
        // {"action":"101","data":{"value":"100"}} followed by a newline, one line per input.
        var line = new JObject { ["action"] = action, ["data"] = data == null ? new JObject() : JObject.FromObject(data) };
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(line.ToString(Newtonsoft.Json.Formatting.None) + "\n");
        board.GetStream().Write(bytes, 0, bytes.Length);
    }

    public static void Wait(Func<bool> done, int ms = 5000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (!done() && DateTime.Now < end) Thread.Sleep(50);
        // done is checked once more after the deadline, so a condition that holds just at the end
        // still passes.
        Assert.True(done(), "timed out");
    }

    public void Dispose()
    {
        // Invoke throws if the form is already gone, and that is ignored; the join is capped at 10
        // seconds so a stuck UI thread cannot hang the teardown.
        try { Atm.Invoke((Action)Atm.Close); } catch (Exception) { }
        ui.Join(10000);
        board?.Close();
        Page.Stop();
        Platform.Stop();
        Server.Stop();
    }
}

/// <summary>
/// Test classes marked [Collection("ATM")] share one AtmFixture, built before the first of them
/// runs and disposed after the last.
/// </summary>
[CollectionDefinition("ATM")]
public class AtmCollection : ICollectionFixture<AtmFixture> { }
