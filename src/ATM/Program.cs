/*
 * Runs the ATM form as a single instance guarded by a named system mutex named ATM, and exits with
 * a message if it already exists.
 */
using System;
using System.Windows.Forms;

namespace ATM
{
    internal static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 檢查自己是否已經執行.
            System.Threading.Mutex mutex = new System.Threading.Mutex(false, "ATM", out bool createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Application is already running.");
                return;
            }

            // The mutex is held for the form's lifetime and released after Application.Run
            // returns.
            mutex.WaitOne();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AtmForm());

            mutex.ReleaseMutex();
        }
    }
}
