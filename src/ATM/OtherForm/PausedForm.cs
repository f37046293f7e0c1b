/*
 * Shows an 800×400 window, centered on screen, filled by one label. Each time the form becomes
 * visible, the label is refilled with one line per Pause.List entry, giving its title and message
 * separated by a space. Setup errors go to AtmForm.NewException with the constructor and the
 * AtmForm passed in.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ATM
{
    /// <summary>
    /// 暫停服務畫面：列出暫停原因
    /// </summary>
    public class PausedForm : Form
    {
        public AtmForm MainForm { get; protected set; }
        private Label LabelMessage { get; } = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public PausedForm(AtmForm atm)
        {
            MainForm = atm;
            try
            {
                ClientSize = new Size(800, 400);
                StartPosition = FormStartPosition.CenterScreen;
                Font = new Font(Font.FontFamily, 24F);
                Controls.Add(LabelMessage);
                VisibleChanged += (s, e) =>
                {
                    // Hiding the form also raises VisibleChanged, and this check skips the refresh
                    // then.
                    if (Visible)
                        LabelMessage.Text = string.Join("\r\n", Pause.List.Select(p => $"{p.Title} {p.Message}"));
                };
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), atm);
            }
        }
    }
}
