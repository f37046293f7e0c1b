/*
 * Runs hopper emptying: after confirmation MainForm dispenses the full token level, and live
 * counts arrive as text in the hidden ctrlSent control, whose change handler updates the sent and
 * remaining labels. When a run completes, the static Token.Sending.Completed event folds its count
 * into PrevSent so a retry keeps counting, and OK books the dispensed amount, zeroes the level and
 * logs any gap against the book value.
 */
using System;
using System.Windows.Forms;
using io.api;


namespace ATM.OtherForm
{
    /// <summary>
    /// 代幣清空
    /// </summary>
    public partial class TokenEmptyForm : AtmThemeForm
    {
        #region 屬性
        /// <summary>
        /// 代幣總數
        /// </summary>
        uint Total { get; set; }
        /// <summary>
        /// PrevSent holds the total dispensed by finished runs; ThisSent holds the latest count
        /// reported for the run in progress.
        /// </summary>
        uint PrevSent { get; set; }
        uint ThisSent { get; set; }
        /// <summary>
        /// Never shown on screen; MainForm receives it as TokenSentUI and writes counts into its
        /// text.
        /// </summary>
        Control ctrlSent { get; set; } = new Control("0");
        #endregion

        public TokenEmptyForm(AtmForm atm) : base(atm)
        {
            InitializeComponent();
            try
            {
                panelButtons.Visible = true;
                pictureLoading.Visible = false;
                this.Total = MainForm.TokenLevel.Value;
                MainForm.TokenSentUI = this.ctrlSent;
                this.ctrlSent.TextChanged += new System.EventHandler(this.ctrlSent_TextChanged);

                labelTotal.Text = this.Total.ToString("N0");
                labelRemain.Text = this.Total.ToString("N0");

                // Completed is static, so this subscription outlives the form unless FormClosing
                // removes it.
                Token.Sending.Completed += SendingCompleted;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(),atm);
            }
        }


        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEmpty_Click(object sender, EventArgs e)
        {
            try
            {
                if (AtmDialog.YesNo(this.MultiLanguage.GetMessageDefault(31, MessageType.M)) == DialogResult.Yes)
                {
                    // The new Sending takes the current level as its book value and is stored in
                    // MainForm.Emptying; SendingCompleted ignores any other Sending.
                    MainForm.Emptying = new Token.Sending(MainForm.TokenLevel.Value);
                    MainForm.SendToken(0, TokenFor.EMPTYING);
                    ButtonsEnabled(false);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(),sender,e);
            }
        }


        /// <summary>
        /// 再試一次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRetry_Click(object sender, EventArgs e)
        {
            try
            {
                // Retry reuses MainForm.Emptying and PrevSent rather than creating a new Sending,
                // so the count carries on from earlier runs.
                MainForm.SendToken(0, TokenFor.EMPTYING);
                ButtonsEnabled(false);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(),sender,e);
            }
        }


        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                string tokenLevel = labelTokenLevel.Text;
                if (AtmDialog.YesNo(this.MultiLanguage.GetMessageDefault(33, MessageType.M, tokenLevel)) != DialogResult.Yes) return;

                Token.Sending sending = MainForm.Emptying;
                // The emptied amount booked is what was actually dispensed; the level is then set
                // to zero regardless.
                MainForm.Staff.Setting.Empty(sending.Sent);
                MainForm.TokenLevel.SetLevel(0);
                MainForm.CheckLevel(false);
                // A nonzero Difference raises an EH_DIFFERENCE monitor event whose text carries
                // both the book value and the dispensed count.
                if (sending.Difference != 0)
                {
                    string msg = string.Format("Book Value={0},Dispensed={1}", sending.Total, sending.Sent);
                    new ATM.Monitor.Event(Monitor.Event.Type.EH_DIFFERENCE, msg, 0);
                }
                Close();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(),sender,e);
            }
        }


        /// <summary>
        /// 此次已清空量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlSent_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // ctrlSent must hold an unsigned integer string; anything else throws and the
                // labels keep their last values.
                this.ThisSent = uint.Parse(this.ctrlSent.Text);

                uint totalSent = PrevSent + ThisSent;
                labelSent.Text = totalSent.ToString("N0");
                // The int casts let remaining go negative when more comes out than was booked:
                // Total 100, PrevSent 90 and ThisSent 15 shows -5.
                labelRemain.Text = ((int)Total - (int)totalSent).ToString("N0");
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// 發幣結束
        /// </summary>
        private void SendingCompleted(Token.Sending sending)
        {
            try
            {
                // The buttons come back for any completed sending, even one that is not this
                // form's emptying run.
                ButtonsEnabled(true);

                if (sending != MainForm.Emptying)
                {
                    return;
                }
                // Folding ThisSent into Sent and copying it to PrevSent keeps counts cumulative:
                // with Sent at 0 and ThisSent 40, PrevSent becomes 40, so a retry reporting 10
                // shows 50 sent.
                sending.Sent += this.ThisSent;
                sending.End();
                this.PrevSent = sending.Sent;
                ((MCU)MainForm.IO).CheckComponent();
                // After the component check refreshes the IO state, a set HOPPER_APPLU_COMM flag
                // in MainForm.ErrorIO is shown with its stored message.
                MCU.ErrorCode hopperErr = MCU.ErrorCode.HOPPER_APPLU_COMM;
                if (MainForm.ErrorIO.HasFlag(hopperErr))
                {
                    AtmDialog.Show(MainForm.MessageOf[hopperErr], MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// 設定按鈕的啟用或顯示
        /// </summary>
        /// <param name="enabled"></param>
        private void ButtonsEnabled(bool enabled)
        {
            try
            {
                // Back and Empty stay disabled in both states, so once emptying starts only Retry
                // and OK remain; the button panel and the loading picture swap visibility.
                btnBack.Enabled = false; // 離開功能
                btnEmpty.Enabled = false; // 清空
                btnRetry.Enabled = enabled; // 重試
                btnOK.Enabled = enabled; // 確定
                panelButtons.Visible = enabled;
                pictureLoading.Visible = !enabled;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        private void TokenEmptyForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Detaching from the static event stops a closed form from receiving completions.
                Token.Sending.Completed -= SendingCompleted;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
    }
}
