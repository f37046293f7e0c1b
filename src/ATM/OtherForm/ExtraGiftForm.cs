/*
 * Lets staff enter a number of extra plays with an on-screen keyboard, then starts that many
 * extra-token games on the main form.
 */
using System;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 額外贈送遊戲：員工輸入遊戲次數後開始遊戲
    /// </summary>
    public class ExtraGiftForm : AtmThemeForm
    {
        private TextBox txtPlays;

        public ExtraGiftForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "Extra Gift";
                Add(new Label(), "Plays", 40, 130, 200, 40);
                txtPlays = Add(new TextBox(), "1", 250, 130, 200, 40);
                Add(new Button(), "Start", 480, 125, 150, 50).Click += btnStart_Click;
                Add(new VirtualKeyboard { Target = txtPlays }, null, 40, 190, 640, 300);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Text that is not an integer, or is zero or negative, is ignored with no message,
                // and the form stays open.
                if (!int.TryParse(txtPlays.Text, out int plays) || plays <= 0)
                    return;
                // The form is hidden, not closed, before PlayGame runs, so the instance remains
                // available.
                Hide();
                MainForm.PlayGame(plays, RaffleType.ExtraToken);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }
}
