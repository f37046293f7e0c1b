/*
 * Shows a borderless, always-on-top startup window whose progress bar closes the window once
 * ProgressPercent reaches 100. A 100 ms timer, started when the form is shown, adds 1 each tick.
 * From 0 the window closes after about 100 ticks, roughly 10 seconds, unless the checks set the
 * value higher first.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ATM
{
    /// <summary>
    /// 開機檢查畫面：進度到 100% 時自行關閉
    /// </summary>
    public class CheckForm : Form
    {
        private ProgressBar Bar { get; } = new ProgressBar { Bounds = new Rectangle(20, 70, 460, 40) };
        private Timer Timer { get; } = new Timer { Interval = 100 };

        public int ProgressPercent
        {
            get { return Bar.Value; }
            set
            {
                try
                {
                    // Updates that arrive after the form is disposed are ignored. Values are
                    // clamped, so 150 becomes 100 and closes the form, and -5 becomes 0.
                    if (IsDisposed)
                        return;
                    Bar.Value = Math.Max(0, Math.Min(100, value));
                    if (Bar.Value == 100)
                        Close();
                }
                catch (Exception ex)
                {
                    AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), value);
                }
            }
        }

        public CheckForm()
        {
            ClientSize = new Size(500, 130);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Controls.Add(new Label { Text = "Checking devices...", Bounds = new Rectangle(20, 20, 460, 40) });
            Controls.Add(Bar);
            // 主板未回應時檢查步驟到不了 100%，計時器讓進度繼續前進
            Timer.Tick += (s, e) => ProgressPercent++;
            Shown += (s, e) => Timer.Start();
            FormClosed += (s, e) => Timer.Dispose();
        }
    }
}
