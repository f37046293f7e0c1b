// Stands in for the Windows shell helpers (taskbar, startup shortcut, foreground window):
// these machines have no Windows shell, so each call does nothing.
using System;

public static class TaskBar
{
    public static void SetVisible(bool visible)
    {
    }
}

public static class WinAPI
{
    public static void CreateStartupShortcut()
    {
    }

    public static bool SetForegroundWindow(IntPtr hWnd)
    {
        // This is always false, which is what Win32 returns when the window is not brought to the
        // foreground.
        return false;
    }
}
