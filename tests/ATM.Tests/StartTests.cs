/*
 * Starts the ATM through Env under two setups, a missing registry identity and debug identity with
 * an unreachable local server, and checks each dialog text and that the program then closes.
 */
using ATM;
using Microsoft.Win32;
using Xunit;

/// <summary>J1 up to the expiry check: the start as the user runs it, without a local server.</summary>
public class StartTests
{
    public StartTests()
    {
        Env.Init();
    }

    [Fact]
    public void UnregisteredMachineIsRefused()
    {
        Config.Debug.Enabled.Set(false);
        // With debug off, the registry identity is used; passing false lets DeleteValue skip
        // values that are already absent.
        using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(@"Software\Miteren"))
        {
            key.DeleteValue("uuid", false);
            key.DeleteValue("machine_sn", false);
        }
        var thread = Env.RunProgram();
        Assert.Equal("ATM NOT REGISTERED.", Env.AnswerDialog());
        // Join returns false if the program thread still runs after 20 seconds.
        Assert.True(thread.Join(20000), "the ATM did not close");
    }

    [Fact]
    public void NoLocalServerEndsAtTheExpiryCheck()
    {
        Config.Debug.Enabled.Set(true);
        Config.Debug.UUID.Set("UUID-TEST");
        Config.Debug.MachineSN.Set("SN-TEST");
        Config.LocalServer.IP.Set("127.0.0.1");
        // Loopback port 1 stands in for the absent local server.
        Config.LocalServer.Port.Set(1);
        var thread = Env.RunProgram();
        Assert.Equal("AUTHORIZATION EXPIRED.", Env.AnswerDialog());
        Assert.True(thread.Join(20000), "the ATM did not close");
        Assert.True(System.IO.File.Exists("Config.ini"));
    }
}
