using System;
using System.IO;
using System.Linq;
using ATM;
using Microsoft.Win32;
using System.Windows.Forms;
using Xunit;

/// <summary>J2: a login refused as not activated closes the ATM, which logs out. Run in a process of its own (tests/run).</summary>
[Collection("Closing")]
public class ClosingTests
{
    readonly AtmFixture f;
    public ClosingTests(AtmFixture fixture) { f = fixture; }

    [Fact]
    public void NotActivatedLoginClosesTheAtmWhichLogsOut()
    {
        // A refused login with code 51 is the not-activated case; the ATM answers it with message
        // 49.
        f.Server.LoginSuccess = false;
        f.Server.LoginCode = 51;
        f.Atm.DeviceLogin();
        // AnswerDialog answers the dialog and returns its text, which is compared with the default
        // text of message 49.
        Assert.Equal(new ATM.ClientMultiLanguageController().GetMessageDefault(49, ATM.MessageType.M), Env.AnswerDialog());
        // Ended means disposed, or at least hidden.
        AtmFixture.Wait(() => f.Atm.IsDisposed || !f.Atm.Visible, 10000);
        // The log-out shows up at the local server as a 005.
        AtmFixture.Wait(() => f.Server.ReceivedOf("005").Any(), 5000);
    }
}

[CollectionDefinition("Closing")]
public class ClosingCollection : ICollectionFixture<AtmFixture> { }

/// <summary>J20: Close ATM on SettingHome ends the ATM, which logs out. Own process (tests/run).</summary>
[Collection("CloseAtm")]
public class CloseAtmTests
{
    readonly AtmFixture f;
    public CloseAtmTests(AtmFixture fixture) { f = fixture; }

    [Fact]
    public void CloseAtmOnSettingHomeEndsTheAtm()
    {
        // The only way in the ATM has here: the key switch logs in the protected staff member and
        // opens SettingForm.
        f.Board("098", new { no_key = "true" }); // the key switch: auto login of the protected staff member
        AtmFixture.Wait(() => f.Atm.SettingForm.Visible, 10000);
        // BeginInvoke, so the test thread does not wait on a click handler that ends the form's
        // message loop.
        f.Atm.BeginInvoke((Action)(() => f.Atm.SettingForm.Controls.OfType<Button>().First(b => b.Text == "Close ATM").PerformClick()));
        AtmFixture.Wait(() => f.Atm.IsDisposed || !f.Atm.Visible, 10000);
        AtmFixture.Wait(() => f.Server.ReceivedOf("005").Any(), 5000);
        Assert.False(f.Atm.SettingForm.Visible);
    }
}

/// <summary>J2: the local server's 003 activation stores the branch and restarts the ATM. Own process (tests/run).</summary>
[Collection("Activation")]
public class ActivationTests
{
    readonly AtmFixture f;
    public ActivationTests(AtmFixture fixture) { f = fixture; }

    [Fact]
    public void ActivationStoresTheBranchAndRestarts()
    {
        // The activation writes these values under HKCU for real. The old ones are kept here so
        // the finally block can put them back.
        RegistryKey miteren = Registry.CurrentUser.CreateSubKey(@"Software\Miteren");
        object branch = miteren.GetValue("branch_id"), store = miteren.GetValue("store");
        try
        {
            f.Server.Push003("7", "New Store");
            Assert.Equal("ATM activated. Restarting.", Env.AnswerDialog());
            AtmFixture.Wait(() => f.Atm.IsDisposed || !f.Atm.Visible, 10000);
            Assert.Equal(new object[] { "7", "New Store" }, new[] { miteren.GetValue("branch_id"), miteren.GetValue("store") });
            AtmFixture.Wait(() => f.Server.ReceivedOf("005").Any(), 5000);
            // Exactly one restart event must be written, in whichever folder it is at the time.
            AtmFixture.Wait(() => Directory.GetFiles("Token", "*ATM_RESTART*", SearchOption.AllDirectories).Length == 1); // EventTemp, or EventLog once reported
        }
        finally
        {
            foreach (var value in new[] { Tuple.Create("branch_id", branch), Tuple.Create("store", store) })
                if (value.Item2 == null) miteren.DeleteValue(value.Item1, false); else miteren.SetValue(value.Item1, value.Item2);
        }
    }
}

/// <summary>J27: with no store known, and the local server gone after the check, the start opens MachineInfoForm. Own process (tests/run).</summary>
[Collection("NoStore")]
public class NoStoreTests
{
    readonly NoStoreFixture f;
    public NoStoreTests(NoStoreFixture fixture) { f = fixture; }

    [Fact]
    public void MachineInfoFormOpensAtStartWhenNoStoreIsKnown()
    {
        Assert.Equal("Store unknown. Please set the machine info.", f.StartDialog); // then MachineInfoForm, left by the staff
        Assert.Equal(WebUI.Page.Home, f.Atm.Web.CurrentPage);
    }
}

/// <summary>
/// serverDrops true: no store is set, and the local server is stopped after the check.
/// </summary>
public class NoStoreFixture : AtmFixture { public NoStoreFixture() : base(true) { } }

[CollectionDefinition("CloseAtm")]
public class CloseAtmCollection : ICollectionFixture<AtmFixture> { }

[CollectionDefinition("Activation")]
public class ActivationCollection : ICollectionFixture<AtmFixture> { }

[CollectionDefinition("NoStore")]
public class NoStoreCollection : ICollectionFixture<NoStoreFixture> { }
