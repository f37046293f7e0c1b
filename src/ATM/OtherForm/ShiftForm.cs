/*
 * Runs the shift-change screen. The constructor adapts the controls to single- or multi-shift mode
 * and fills them from MainForm's account day, shift and token level, plus two printed report
 * files. The next-shift and end-of-day buttons each confirm with the operator, call
 * MainForm.NextShift and then rerun ShowInfo, so the labels, reports and button states follow the
 * new shift.
 */
using System;
using System.IO;
using System.Windows.Forms;
using io.api;
using Newtonsoft.Json.Linq;

namespace ATM.OtherForm
{
    public partial class ShiftForm : AtmThemeForm
    {
        public ShiftForm(AtmForm atm) : base(atm)
        {
            InitializeComponent();
            // LoadParameters must run before ShowInfo: it hides btnNextShift in single-shift mode,
            // and ShowInfo only shows it again when MultipleShifts is set.
            LoadParameters();
            ShowInfo();
        }
        #region 初始化各項參數
        private void LoadParameters()
        {
            try
            {
                // In single-shift mode the first tab page, the shift data, is removed and the
                // next-shift button hidden; the Count check keeps the last remaining tab from
                // being removed.
                if (!MainForm.MultipleShifts)
                {
                    if (tabControl1.TabPages.Count > 1)
                    {
                        tabControl1.TabPages.RemoveAt(0);
                    }
                    btnNextShift.Hide();
                }
                // The cast assumes MainForm.IO is an MCU; any other type throws into the catch and
                // CheckOut is skipped.
                TokenOUT tokenOUT = ((MCU)MainForm.IO).TokenOUT;
                tokenOUT.CheckOut();
            }
            catch(Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        /// <summary>
        /// 顯示資訊
        /// </summary>
        private void ShowInfo()
        {
            try
            {
                // 第一區塊
                labelAccountDay.Text = MainForm.AccountDay.ToString(Global.DateDisplayFormat);
                labelShiftTitle.Text = MainForm.Shift.Title;
                labelTokenLevel.Text = MainForm.TokenLevel.ToString();

                // 第二區塊
                txtShiftInfo.Text = File.ReadAllText(MainForm.SavePrintFile(MainForm.ShiftIni));

                // 第三區塊
                txtEodInfo.Text = File.ReadAllText(MainForm.SavePrintFile(MainForm.EODini));
                // At the last shift the button is hidden; otherwise it is shown only in
                // multi-shift mode, and in single-shift mode it keeps the hidden state set by
                // LoadParameters.
                if (MainForm.Shift == MainForm.GetLastShift())
                {
                    btnNextShift.Hide();    
                }
                else if (MainForm.MultipleShifts)
                {
                    btnNextShift.Show();
                }
                // End of day is allowed only when the next account day is at most tomorrow: with
                // today the 10th, a next account day of the 11th enables the button and the 12th
                // disables it.
                btnEOD.Enabled = (MainForm.GetNextAccountDay() <= DateTime.Today.AddDays(1));
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #endregion
        #region 交班
        /// <summary>
        /// 交班作業
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNextShift_Click(object sender, EventArgs e)
        {
            try
            {
                string lastShiftID;
                try
                {
                    // The id of the last entry in shifts.data decides which shift counts as the
                    // final one; a missing file, bad JSON or empty array is logged and the fixed
                    // ID "3" is used so the flow continues.
                    string shiftJson = System.IO.File.ReadAllText(MainForm.ShiftListTxt);
                    JObject obj = JObject.Parse(shiftJson);
                    JArray shifts = (JArray)obj["shifts"]["data"];
                    lastShiftID = (shifts[shifts.Count - 1]["id"]).ToString();
                }
                catch (Exception ex)
                {
                    CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
                    lastShiftID = "3";
                }

                bool isLastShift = (MainForm.Shift.ID == lastShiftID);
                // Leaving the last shift needs an extra confirmation; answering No returns without
                // changing the shift.
                if (isLastShift && AtmDialog.YesNo(this.MultiLanguage.GetMessageDefault(28, MessageType.M)) == DialogResult.No)
                {
                    return;
                }

                if (AtmDialog.YesNo(this.MultiLanguage.GetMessageDefault(29, MessageType.M, MainForm.GetNextShift().Title)) == DialogResult.Yes)
                {
                    // isLastShift is passed through, so moving past the last shift takes the same
                    // NextShift(true) path as btnEOD_Click.
                    MainForm.NextShift(isLastShift);
                }
                // Runs whether or not the shift changed, so the screen always reflects MainForm's
                // current state.
                ShowInfo();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #endregion

        #region 結帳
        /// <summary>
        /// 結帳
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEOD_Click(object sender, EventArgs e)
        {
            try
            {
                // When staff config requires empty boxes, each store whose level is above zero
                // adds its SettingForm emptying-button caption to a checklist; a non-empty list is
                // shown and end of day is refused.
                if (Config.Staff.EmptyBoxesAtEOD == true)
                {
                    string message = "";
                    {
                        if (MainForm.TokenLevel > 0)
                        {
                            message += "- " + MainForm.SettingForm.btnEmptyToken.Text + "\r\n";
                        }
                        if (MainForm.BillLevel > 0)
                        {
                            message += "- " + MainForm.SettingForm.btnEmptyBill.Text + "\r\n";
                        }
                        if (MainForm.CoinLevel > 0)
                        {
                            message += "- " + MainForm.SettingForm.btnEmptyCoin.Text + "\r\n\r\n";
                        }
                    }
                    if (message.Length > 0)
                    {
                        message = "Complete these Step(s) before executing EOD\r\n\r\n" + message;
                        AtmDialog.Show(message, MessageBoxButtons.OK);

                        return;
                    }
                }
                {
                    string accountDay = MainForm.AccountDay.ToString(Global.DateDisplayFormat);
                    if (AtmDialog.YesNo(this.MultiLanguage.GetMessageDefault(38, MessageType.M, accountDay)) == DialogResult.Yes)
                    {
                        MainForm.NextShift(true);
                    }
                }
                ShowInfo();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #endregion
    }
}
