/*
 * Builds a 640×300 on-screen keyboard whose clicks edit the Text of the control in Target.
 * Character keys append their caption, backspace drops the last character, Clear empties the text,
 * and each edit ends with SelectTail on the target. Shift flips the case of the letter captions,
 * so letter keys type whatever case they currently show.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 螢幕鍵盤：按鍵輸入到 Target
    /// </summary>
    public class VirtualKeyboard : UserControl
    {
        public Control Target { get; set; }
        private FlowLayoutPanel Panel { get; } = new FlowLayoutPanel { Dock = DockStyle.Fill };

        public VirtualKeyboard()
        {
            Size = new Size(640, 300);
            foreach (string row in new[] { "1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm" })
            {
                foreach (char c in row)
                    AddKey(c.ToString(), 56);
                // The break goes on the key just added, which is the row's last, so each string
                // starts its own line and the three wide keys share a fifth.
                Panel.SetFlowBreak(Panel.Controls[Panel.Controls.Count - 1], true);
            }
            AddKey("Shift", 120);
            AddKey("←", 120);
            AddKey("Clear", 120);
            Controls.Add(Panel);
        }

        private void AddKey(string text, int width)
        {
            Button key = new Button { Text = text, Size = new Size(width, 56), TabStop = false };
            key.Click += Key_Click;
            Panel.Controls.Add(key);
        }

        private void Key_Click(object sender, EventArgs e)
        {
            try
            {
                string key = ((Button)sender).Text;
                if (key == "Shift")
                {
                    // Digits and the multi-character keys are skipped, so pressing Shift twice
                    // restores lower case.
                    foreach (Control k in Panel.Controls)
                        if (k.Text.Length == 1 && char.IsLetter(k.Text[0]))
                            k.Text = char.IsUpper(k.Text[0]) ? k.Text.ToLower() : k.Text.ToUpper();
                    return;
                }
                // Shift works with no Target, but every other key is ignored until one is set.
                if (Target == null)
                    return;
                // On empty text, backspace keeps the text empty instead of calling Substring with
                // length -1.
                if (key == "←")
                    Target.Text = Target.Text.Length > 0 ? Target.Text.Substring(0, Target.Text.Length - 1) : "";
                else if (key == "Clear")
                    Target.Text = "";
                else
                    Target.Text += key;
                Target.SelectTail();
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }
}
