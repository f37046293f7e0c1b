using System.Linq;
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
        f.Server.LoginSuccess = false;
        f.Server.LoginCode = 51;
        f.Atm.DeviceLogin();
        Assert.Equal(new ATM.ClientMultiLanguageController().GetMessageDefault(49, ATM.MessageType.M), Env.AnswerDialog());
        AtmFixture.Wait(() => f.Atm.IsDisposed || !f.Atm.Visible, 10000);
        AtmFixture.Wait(() => f.Server.ReceivedOf("005").Any(), 5000);
    }
}

[CollectionDefinition("Closing")]
public class ClosingCollection : ICollectionFixture<AtmFixture> { }
