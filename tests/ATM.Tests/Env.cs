using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ATM;
using ATM.OtherForm;

/// <summary>
/// One working directory for the run (the ATM builds its paths from it at type load), and the UI helpers.
/// </summary>
static class Env
{
    public static string Dir { get; private set; }

    public static void Init()
    {
        // Later calls return early so the whole run keeps one directory, because the ATM's paths
        // are fixed once at type load.
        if (Dir != null) return;
        // Walks up from the test assembly's folder until it reaches the folder that holds
        // ATM.csproj.
        string repo = Path.GetDirectoryName(typeof(Env).Assembly.Location);
        while (!File.Exists(Path.Combine(repo, "ATM.csproj"))) repo = Path.GetDirectoryName(repo);
        // A new folder per run, so files left by earlier runs never reach the ATM.
        Dir = Path.Combine(Path.GetTempPath(), "atm-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Dir, "Languages", "Import"));
        foreach (string file in Directory.GetFiles(Path.Combine(repo, "src", "Languages", "Import")))
            File.Copy(file, Path.Combine(Dir, "Languages", "Import", Path.GetFileName(file)));
        // Set only after the language files are copied, because the ATM resolves its relative
        // paths against this directory.
        Directory.SetCurrentDirectory(Dir);
    }

    /// <summary>Runs the program's Main on an STA thread, as the user starts it.</summary>
    public static Thread RunProgram()
    {
        GC.Collect(); // the mutex "ATM" of an earlier run in this process
        GC.WaitForPendingFinalizers();
        // Main is non-public and takes no arguments, hence the reflection and the null argument
        // list.
        MethodInfo main = typeof(AtmForm).Assembly.GetType("ATM.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        Thread thread = new Thread(() => main.Invoke(null, null));
        // Windows Forms needs an STA thread.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    }

    /// <summary>Waits for an AtmDialog, returns its text and answers it with OK.</summary>
    public static string AnswerDialog(int ms = 20000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end)
        {
            AtmDialog dialog = null;
            // OpenForms can change while it is enumerated from this thread; the exception only
            // costs one poll.
            try { dialog = Application.OpenForms.OfType<AtmDialog>().FirstOrDefault(d => d.Visible); } catch (InvalidOperationException) { }
            if (dialog != null && dialog.IsHandleCreated)
            {
                string text = null;
                // The label and the button are read on the dialog's own thread. The first Label
                // holds the text and the first Button is taken as OK.
                dialog.Invoke((Action)(() =>
                {
                    text = dialog.Controls.OfType<Label>().First().Text;
                    dialog.Controls.OfType<Button>().First().PerformClick();
                }));
                return text;
            }
            Thread.Sleep(50);
        }
        // Null when no visible dialog appears within the time limit.
        return null;
    }
}
