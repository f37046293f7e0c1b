/*
 * Shows a fixed-size, always-on-top message window with either Yes and No buttons or a single OK
 * button. The static Show builds a dialog, runs it modally, disposes it and returns the pressed
 * button's result. It returns None if construction or display throws, and YesNo is a shortcut for
 * it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 後台用的訊息視窗：靜態 Show/YesNo 為強制回應；new AtmDialog(text).Show() 為非強制回應 (等待開通)
    /// </summary>
    public class AtmDialog : Form
    {
        public AtmDialog(string text, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            try
            {
                ClientSize = new Size(640, 300);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                ControlBox = false;
                TopMost = true;
                Font = new Font(Font.FontFamily, 14F);
                Controls.Add(new Label { Text = text, Bounds = new Rectangle(20, 20, 600, 180), TextAlign = ContentAlignment.MiddleCenter });
                // Any buttons value other than YesNo, such as OKCancel, gets only an OK button.
                DialogResult[] results = buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
                for (int i = 0; i < results.Length; i++)
                {
                    // Buttons are right-aligned 180 pixels apart: with Yes and No, Yes sits at x
                    // 280 and No at 460, and a lone OK sits at 460. The DialogResult on each
                    // button is what ShowDialog returns.
                    Button button = new Button { Text = results[i].ToString(), DialogResult = results[i], Bounds = new Rectangle(460 - (results.Length - 1 - i) * 180, 220, 160, 60) };
                    // Hiding also removes a dialog shown without ShowDialog when any of its
                    // buttons is pressed.
                    button.Click += (s, e) => Hide();
                    Controls.Add(button);
                }
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), text, buttons);
            }
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons)
        {
            try
            {
                using (AtmDialog dialog = new AtmDialog(text, buttons))
                {
                    return dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), text, buttons);
            }
            return DialogResult.None;
        }

        public static DialogResult YesNo(string text)
        {
            return Show(text, MessageBoxButtons.YesNo);
        }
    }
}
