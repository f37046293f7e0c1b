/*
 * Staff screen that shows the current token level and takes a token count typed on an on-screen
 * keyboard. On a confirmed OK it passes that count to Staff.Setting.Increase, updates the
 * token-level monitor, calls CheckLevel(false) and closes. The level label built here becomes
 * MainForm.TokenLevel's ControlUI and is refreshed at once, so it shows a value before any input.
 */
using System;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 補幣：員工輸入補入的代幣數，寫入水位與補幣紀錄
    /// </summary>
    public class TokenAddForm : AtmThemeForm
    {
        private TextBox txtToken;
        private Label labelTokenLevel;

        public TokenAddForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "Add Tokens";
                Add(new Label(), "Token Level", 40, 130, 200, 40);
                labelTokenLevel = Add(new Label(), "", 250, 130, 200, 40);
                Add(new Label(), "Add Tokens", 40, 180, 200, 40);
                txtToken = Add(new TextBox(), "", 250, 180, 200, 40);
                Add(new Button(), "OK", 480, 175, 150, 50).Click += btnOK_Click;
                Add(new VirtualKeyboard { Target = txtToken }, null, 40, 240, 640, 300);
                MainForm.TokenLevel.ControlUI = labelTokenLevel;
                MainForm.TokenLevel.RefreshUI();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Blank, non-numeric, negative, zero or above-uint.MaxValue input returns with no
                // message and leaves the form open. For example, "25" passes, while "-5" and "0"
                // do not.
                if (!uint.TryParse(txtToken.Text, out uint tokens) || tokens == 0)
                    return;
                if (AtmDialog.YesNo($"Add {tokens:N0} tokens?") != DialogResult.Yes)
                    return;
                MainForm.Staff.Setting.Increase(tokens);
                // The monitor gets true when CheckOK fails after the increase, along with the
                // current TokenLevel.Message.
                MainForm.Monitor.TokenLevel.Trigger(!MainForm.TokenLevel.CheckOK(), MainForm.TokenLevel.Message);
                MainForm.CheckLevel(false);
                Close();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }
}
