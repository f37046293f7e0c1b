/*
 * Provides the base for the back-office screens: a full-screen white form with a status banner on
 * top and action buttons in the bottom-right corner. Subclasses add controls through Add and may
 * show the Close, Restart and Shut Down buttons, which start hidden. Each time the form becomes
 * visible, RefreshUI copies the main monitor's server, token, cash and sensor states into the
 * banner on the UI thread. Errors are passed to AtmForm.NewException.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 後台畫面的共用外觀：狀態列、返回、關閉/重啟 ATM
    /// </summary>
    public class AtmThemeForm : Form
    {
        public AtmForm MainForm { get; protected set; }
        public ClientMultiLanguageController MultiLanguage => MainForm?.MultiLanguage;
        protected StatusBanner StatusBanner;
        protected Button btnBack, btnCloseATM, btnRestartATM, btnShutDown;

        public AtmThemeForm(AtmForm atm)
        {
            MainForm = atm;
            try
            {
                BackColor = Color.White;
                ClientSize = new Size(1366, 768);
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;
                StatusBanner = new StatusBanner { Dock = DockStyle.Top };
                StatusBanner.CatchNewException += CatchException;
                Controls.Add(StatusBanner);
                // Back closes a form shown with ShowDialog but only hides a modeless one, so that
                // same instance can be shown again.
                btnBack = NewButton("Back", 1, (s, e) => { if (Modal) Close(); else Hide(); });
                btnCloseATM = NewButton("Close ATM", 2, (s, e) => { Close(); MainForm.Close(); });
                btnRestartATM = NewButton("Restart ATM", 3, (s, e) => { Close(); MainForm.Restart(); });
                btnShutDown = NewButton("Shut Down", 4, (s, e) =>
                {
                    // The shutdown event is created first, then Windows is told to shut down with
                    // no delay, and then the main form closes.
                    new Monitor.Event(Monitor.Event.Type.ATM_SHUTDOWN);
                    Process.Start("shutdown", "/s /t 0");
                    MainForm.Close();
                });
                btnCloseATM.Hide();
                btnRestartATM.Hide();
                btnShutDown.Hide();
                VisibleChanged += (s, e) => { if (Visible) RefreshUI(); };
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), atm);
            }
        }

        // 右下角由右至左排列的按鈕
        private Button NewButton(string text, int order, EventHandler click)
        {
            // Positions use the 1366×768 client size set earlier: orders 1 to 4 give x 1166, 966,
            // 766 and 566 at y 688. The bottom-right anchor keeps the buttons in the corner once
            // the form is maximized.
            Button button = Add(new Button(), text, ClientSize.Width - order * 200, ClientSize.Height - 80, 180, 60);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button.Click += click;
            return button;
        }

        protected T Add<T>(T control, string text, int x, int y, int width, int height) where T : Control
        {
            // A null text keeps the control's existing Text. BringToFront places the new control
            // above anything added earlier.
            if (text != null)
                control.Text = text;
            control.SetBounds(x, y, width, height);
            Controls.Add(control);
            control.BringToFront();
            return control;
        }

        public virtual void RefreshUI()
        {
            try
            {
                InvokeIfRequired(() =>
                {
                    Monitor.StatusMonitor monitor = MainForm.Monitor;
                    StatusBanner.SetServer(monitor.ServerIcon.StatusNow);
                    StatusBanner.SetToken(monitor.TokenIcon.StatusNow);
                    StatusBanner.SetCash(monitor.CashIcon.StatusNow);
                    StatusBanner.SetSensor(monitor.SensorIcon.StatusNow);
                });
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        public void InvokeIfRequired(Action action)
        {
            // Invoke runs the action on the UI thread and waits for it to finish before returning.
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        protected void CatchException(Exception ex, MethodBase method, params object[] args)
        {
            AtmForm.NewException?.Invoke(ex, method, args);
        }
    }
}
