using System.IO;
using System.Linq;
using System.Net;
using ATM;
using Xunit;

/// <summary>J1 behind the check and the links (J2-J6).</summary>
[Collection("ATM")]
public class LinkTests
{
    readonly AtmFixture f;
    public LinkTests(AtmFixture fixture) { f = fixture; }

    [Fact]
    public void StartBehindTheCheckLoadsListsBoardAndWebUI()
    {
        var check = f.Atm.InitialCheck;
        Assert.True(check.IoBoard && check.Hopper && check.CoinAcceptor && check.BillAcceptor && check.TokenAcceptor && check.CardReader);
        Assert.False(f.Get<CheckForm>("CheckForm").Visible);
        foreach (string action in new[] { "004", "409", "013", "014", "509", "016", "510", "580", "530", "043" })
            Assert.NotEmpty(f.Server.ReceivedOf(action));
        foreach (string file in new[] { @"Token\CardLevelList.txt", @"Token\StaffList.txt", @"Token\ShiftList.txt", @"Token\ProductList.txt", @"Token\Rule.txt", @"Token\ProductRule.txt", @"Token\GiftList.txt", @"Languages\LanguageList.txt", @"Languages\Media.txt" })
            Assert.True(File.Exists(file.Replace(@"\", "/")), file);
        Assert.Equal("<html>kiosk</html>", new WebClient().DownloadString("http://127.0.0.1:" + WebUI.Port + "/"));
        Assert.Equal(WebUI.Page.Home, f.Atm.Web.CurrentPage);
        Assert.NotNull(f.Page.WaitFor("500"));
    }
}
