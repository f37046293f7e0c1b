/*
 * Runs the operator settings screen: it shows token, bill and coin levels, a hardware status table
 * and promo controls, and opens modal maintenance forms from its buttons. The monitor's
 * alarm-changed event and RefreshUI both call RefreshStatusTable, which fills a single hidden row
 * keyed by column name and then transposes it into the two-column grid the operator sees. Open
 * records the modal form's type in TypeOfDialog while it is shown, and RefreshUI checks this
 * through HasDialog to leave the level labels alone until Open rebinds the token label afterwards.
 * The bill and coin empty handlers harvest cash, zero the level, clear its alarm and restart
 * service if the level had been full.
 */
using ATM.Monitor;
using io.api;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    public partial class SettingHome : AtmThemeForm
    {
        /// <summary>
        /// Type of dialog window that user can't do anywhere before closing it
        /// </summary>
        public Type TypeOfDialog { get; protected set; }

        /// <summary>
        /// True only between the start of Open and the modal form closing, so RefreshUI can tell a
        /// dialog is up.
        /// </summary>
        public bool HasDialog { get => TypeOfDialog != null; }

        public string GameOrder { get; set; }

        public SettingHome(AtmForm atm) : base(atm)
        {
            InitializeComponent();

            try
            {
                // Prefixes the resource title with the machine serial number; Open uses the same
                // prefix for dialog titles.
                Text = MainForm.MachineSN + " " + Text;

                btnCloseATM.Show();
                btnRestartATM.Show();

                // The handler's second parameter is optional, so RefreshStatusTable fits the
                // delegate and can also be called with just the monitor.
                MainForm.Monitor.OnAlarmChanged += new Monitor.StatusMonitor.AlarmChanged(RefreshStatusTable);

                // Exactly one of these two buttons is shown; the designer wires both to
                // btnNextShift_Click, so they run the same shift form.
                btnNextShift.Visible = MainForm.MultipleShifts;
                btnExecuteEOD.Visible = !MainForm.MultipleShifts;
                btnGiftLog.Visible = Config.Game.ForExchange == true || Config.Game.ForExtraToken == true;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        public override void RefreshUI()
        {
            try
            {
                // The whole refresh is wrapped so InvokeIfRequired can run it on the form's thread
                // when called from elsewhere.
                Action action = () =>
                {
                    // While a modal form is open the level objects keep whatever ControlUI they
                    // have; after the dialog closes Open rebinds only the token label, and the
                    // bill and coin labels are rebound on the next refresh.
                    if (!HasDialog)
                    {
                        MainForm.TokenLevel.ControlUI = labelTokenLevel;
                        MainForm.TokenLevel.RefreshUI();

                        MainForm.BillLevel.ControlUI = labelBillLevel;
                        MainForm.BillLevel.RefreshUI();

                        MainForm.CoinLevel.ControlUI = labelCoinLevel;
                        MainForm.CoinLevel.RefreshUI();
                    }
                    PromoUI();

                    RefreshStatusTable(MainForm.Monitor);

                    // Emptying is offered only when there is something above zero to empty.
                    btnEmptyBill.Enabled = MainForm.BillLevel > 0;
                    btnEmptyCoin.Enabled = MainForm.CoinLevel > 0;
                    btnServiceStart.Visible = MainForm.OutOfService;
                    btnServiceStop.Visible = !MainForm.OutOfService;

                    labelAccountDay.Text = MainForm.AccountDay.ToString(Global.DateDisplayFormat);

                    base.RefreshUI();
                };

                InvokeIfRequired(action);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// 展示指定的資料表
        /// </summary>
        /// <param name="original">此為作業用資料表</param>
        /// <param name="vertical">顯示用資料表</param>
        public static void ShowVerticalDataGrid(DataGridView original, DataGridView vertical)
        {
            // 轉換為垂直顯示格式
            new Action(() =>
            {
                // The working grid stays hidden; only the transposed copy is shown.
                original.Hide();
                vertical.Rows.Clear();

                // Each original column becomes one display row. With the two display columns, row
                // k is [header text of column k, value of original row 0 at column k], so 27
                // original columns give 27 rows.
                foreach (DataGridViewColumn oCol in original.Columns)
                {
                    DataGridViewRow vRow = new DataGridViewRow();

                    foreach (DataGridViewColumn vCol in vertical.Columns)
                    {
                        // Display column 0 holds the item name; display column n (n ≥ 1) reads
                        // original row n−1.
                        if (vCol.Index < 1)
                            vRow.Cells.Add(new DataGridViewTextBoxCell { Value = oCol.HeaderText });

                        else
                        {
                            // Cloning keeps the cell style, such as a red or white background set
                            // by RefreshStatusTable; the value is copied separately afterwards.
                            DataGridViewTextBoxCell c = (DataGridViewTextBoxCell)original.Rows[vCol.Index - 1].Cells[oCol.Index].Clone();
                            c.Value = original.Rows[vCol.Index - 1].Cells[oCol.Index].Value;
                            vRow.Cells.Add(c);
                        }
                    }

                    vertical.Rows.Add(vRow);
                }
            }).Invoke();
        }

        public void RefreshStatusTable(StatusMonitor monitor, Alarm alarmChanged = null)
        {
            // Update original grid
            new Action(() =>
            {
                // Rebuilds exactly one data row each time, so the transposed view reads row 0
                // only.
                dataGridViewOriginal.Rows.Clear();
                dataGridViewOriginal.Rows.Add();
                DataGridViewRow row = dataGridViewOriginal.Rows[0];

                foreach (Alarm alarm in monitor.AlarmList)
                {
                    // Every alarm's Name must match a column name in the working grid or the cell
                    // lookup throws. Background colour is changed only for alarms that are
                    // working; others keep their default style.
                    row.Cells[alarm.Name].Value = alarm.Message;
                    if (alarm.isWorking)
                    {
                        if (alarm.Triggered)
                            row.Cells[alarm.Name].Style.BackColor = Color.Red;
                        else
                            row.Cells[alarm.Name].Style.BackColor = Color.White;
                    }
                }
                // Version cells are written after the alarm loop and overwrite anything an alarm
                // put in the same column.
                dataGridViewOriginal.Rows[0].Cells["AtmVersion"].Value = Version.ATM;
                dataGridViewOriginal.Rows[0].Cells["WebVersion"].Value = Version.WEB;
                dataGridViewOriginal.Rows[0].Cells["IoVersion"].Value = Version.IO_BOARD;
                dataGridViewOriginal.Rows[0].Cells["IoProduct"].Value = Version.IO_PRODUCT;
                dataGridViewOriginal.Rows[0].Cells["BillAcceptorVersion"].Value = Version.BILL_ACCEPTOR;
                // Yields null when MainForm, IO or CoinIN is null, and the cell then shows
                // DISABLED below.
                dataGridViewOriginal.Rows[0].Cells["CoinAcceptorType"].Value = ((UCA)MainForm?.IO?.CoinIN)?.Protocal;
                dataGridViewOriginal.Rows[0].Cells["Cabinet"].Value = Version.Cabinet;
                dataGridViewOriginal.Rows[0].Cells["TokenType"].Value = Version.TokenType;

                if (MainForm.IO.Product != ProductType.Standard)
                    dataGridViewOriginal.Rows[0].Cells["IoProduct"].Style.BackColor = Color.Red;

                // Any cell still empty is labelled DISABLED with a white background, overriding
                // earlier red; for example, a triggered working alarm with an empty message
                // appears as a white DISABLED cell.
                foreach (DataGridViewTextBoxCell cell in row.Cells)
                    if (cell.Value == null || cell.Value.ToString().Length == 0)
                    {
                        cell.Value = "DISABLED";
                        cell.Style.BackColor = Color.White;
                    }

                // 展示數據
                ShowVerticalDataGrid(dataGridViewOriginal, dataGridViewVertical);
            }).Invoke();
        }

        /// <summary>
        /// 閃爍指定的欄位
        /// </summary>
        /// <param name="cell">cell in datagridview</param>
        /// <param name="prevColor">prev backcolor</param>
        /// <param name="newColor">new backcolor</param>
        private void Blink(DataGridViewCell cell, Color prevColor, Color newColor)
        {
            // Runs the blink loop off the form's thread so the 200 ms pauses happen between
            // marshalled steps.
            Task task = new Task(() =>
            {
                // Nine steps (i = 0..8): colours go new, prev, new, prev, … and end on newColor.
                // With Red/White from btnServiceStart the cell ends White after about 1.8 s.
                int total = 8;
                for (int i = 0; i <= total; i++)
                {
                    InvokeIfRequired(new Action(() =>
                    {
                        if (i == 0)
                        {
                            // All controls are disabled for the duration of the blink and
                            // re-enabled on the last step.
                            foreach (Control control in Controls)
                                control.Enabled = false;

                            cell.Style.BackColor = newColor;
                        }
                        else if (i % 2 == 1)
                            cell.Style.BackColor = prevColor;
                        else
                            cell.Style.BackColor = newColor;

                        if (i == total)
                        {
                            foreach (Control control in Controls)
                                control.Enabled = true;
                        }

                        // Lets pending paint messages run so each colour change is drawn before
                        // the pause.
                        Application.DoEvents();

                        Task.Delay(200).Wait();
                    }));
                }

                // Re-enables the controls once more after the loop finishes.
                InvokeIfRequired(new Action(() =>
                {
                    foreach (Control control in Controls)
                        control.Enabled = true;
                }));
            });

            task.Start();
        }

        private void PromoUI()
        {
            try
            {
                Action action = () =>
                {
                    // The panel's own visibility follows Promo.Visible, while its children follow
                    // Promo.Enabled: every child shows when enabled, except the enable button,
                    // which shows only when disabled.
                    panelPromo.Visible = Token.Promo.Visible;
                    bool promo = Token.Promo.Enabled;
                    foreach (Control control in panelPromo.Controls)
                    {
                        control.Visible = promo;
                        if (control == btnPromoEnable) control.Visible = !promo;
                    }
                    // The promo label stays visible regardless of the enabled state.
                    labelPromo.Visible = true;

                    string countdown = Token.Promo.Countdown.ToString();
                    // A zero countdown maps to the "None" item; when the selection changes,
                    // comboPromoCountDown_SelectedValueChanged parses it back into the same
                    // countdown.
                    if (countdown == "0") countdown = "None";
                    comboPromoCountdown.SelectedItem = countdown;

                    // Disabling is blocked while a promo is incoming, matching the check in
                    // btnPromoDisable_Click.
                    if (MainForm.Promo.Incoming)
                        btnPromoDisable.Enabled = false;
                    else
                        btnPromoDisable.Enabled = true;
                };

                InvokeIfRequired(action);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns true and shows message 22 when a promo is incoming, so callers abort. If the
        /// check throws, it returns false and callers go on.
        /// </summary>
        private bool CheckPromoIncoming()
        {
            try
            {
                bool incoming = MainForm.Promo.Incoming;
                if (incoming)
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(22, MessageType.M), MessageBoxButtons.OK);
                return incoming;
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }

            return false;
        }

        public void Open(AtmThemeForm form, object button = null)
        {
            try
            {
                // Set before ShowDialog so HasDialog is true for the whole time the modal form is
                // open.
                TypeOfDialog = form.GetType();

                // Dropped so the modal form can appear above this screen, then restored once the
                // form closes.
                TopMost = false;
                // Only an exact Button sender supplies a title; other senders, including null,
                // leave the form's own title.
                if (button?.GetType() == typeof(Button))
                    form.Text = MainForm.MachineSN + " " + ((Button)button).Text;
                form.ShowDialog();

                // Points the token level back at this screen's label and repaints it after the
                // dialog.
                MainForm.TokenLevel.ControlUI = labelTokenLevel;
                MainForm.TokenLevel.RefreshUI();
                TopMost = true;

                TypeOfDialog = null;
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnAddToken_Click(object sender, EventArgs e)
        {
            try { Open(new TokenAddForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnEmptyToken_Click(object sender, EventArgs e)
        {
            try { Open(new TokenEmptyForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnExchangeLog_Click(object sender, EventArgs e)
        {
            try { Open(new ExchangeLogForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnGiftLog_Click(object sender, EventArgs e)
        {
            try { Open(new GiftLogForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnTokenJam_Click(object sender, EventArgs e)
        {
            try { Open(new TokenMakeupForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnNextShift_Click(object sender, EventArgs e)
        {
            try
            {
                // Shift and end-of-day are refused while a promo is incoming.
                if (CheckPromoIncoming()) return;

                Open(new ShiftForm(MainForm), sender);
                // Refreshes so the account day and levels reflect any change the shift form made.
                RefreshUI();
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnEmptyBill_Click(object sender, EventArgs e)
        {
            try
            {
                // Message 36 is formatted with the button text, its line breaks are stripped and a
                // blank line is placed after each "?"; for example "Empty bills?\nProceed" becomes
                // "Empty bills?\r\n\r\nProceed".
                DialogResult result = AtmDialog.YesNo(MultiLanguage.GetMessageDefault(36, MessageType.M, btnEmptyBill.Text).Replace("\r", "").Replace("\n", "").Replace("?", "?\r\n\r\n"));
                if (result == DialogResult.Yes)
                {
                    new Harvest(Harvest.Cash.Bills).Execute();

                    // Read before SetLevel(0), which would otherwise clear the full state and lose
                    // the reason service had stopped.
                    bool wasFull = MainForm.BillLevel.Full;
                    MainForm.BillLevel.SetLevel(0);
                    // Clears the note-level alarm so the status table stops showing it.
                    MainForm.Monitor.NoteLevel.Trigger(false);

                    if (wasFull)
                        MainForm.StartService();

                    RefreshUI();
                }
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnEmptyCoin_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as emptying bills, using message 37, the coin level and the coin
                // alarm.
                DialogResult result = AtmDialog.YesNo(MultiLanguage.GetMessageDefault(37, MessageType.M, btnEmptyCoin.Text).Replace("\r", "").Replace("\n", "").Replace("?", "?\r\n\r\n"));
                if (result == DialogResult.Yes)
                {
                    new Harvest(Harvest.Cash.Coins).Execute();

                    bool wasFull = MainForm.CoinLevel.Full;
                    MainForm.CoinLevel.SetLevel(0);
                    MainForm.Monitor.CoinLevel.Trigger(false);

                    if (wasFull)
                        MainForm.StartService();

                    RefreshUI();
                }
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnEodHistory_Click(object sender, EventArgs e)
        {
            try { Open(new EodHistoryForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnServiceStop_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult result = AtmDialog.YesNo(MultiLanguage.GetMessageDefault(92, MessageType.M, btnServiceStop.Text));
                // Declining the confirmation, or a machine already out of service, leaves
                // everything unchanged.
                if (result != DialogResult.Yes) return;

                if (MainForm.OutOfService) return;

                // The flag is set before CallOutOfService runs.
                MainForm.OutOfService = true;
                MainForm.CallOutOfService();

                RefreshUI();
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnServiceStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Service does not restart while CheckUnsentOrder reports false.
                if (!MainForm.CheckUnsentOrder())
                    return;

                // A missing pause form is treated the same as a visible one: message 21 is shown
                // and service stays stopped.
                if (MainForm?.PauseForm?.Visible ?? true)
                {
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(21, MessageType.M), MessageBoxButtons.OK);
                    return;
                }

                MainForm.OutOfService = false;
                MainForm.StartService();
                RefreshUI();

                // Row 0, cell 1 is the status value of the first original column (Service), which
                // blinks red and white to draw attention.
                DataGridViewCell cell = dataGridViewVertical.Rows[0].Cells[1];
                Blink(cell, Color.Red, Color.White);
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnMachineInfo_Click(object sender, EventArgs e)
        {
            try { Open(new MachineInfoForm(MainForm), sender); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnCoinAcceptor_Click(object sender, EventArgs e)
        {
            try
            {
                // The equipment form opens only after the password dialog returns OK. That dialog
                // is shown directly, not through Open, so HasDialog stays false while it is up.
                PasswordForm form = new PasswordForm(MainForm.Staff);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                    Open(new EquipmentForm(MainForm), sender);
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnPromoEnable_Click(object sender, EventArgs e)
        {
            try
            {
                // Enabling has no incoming-promo check; only disabling does.
                Token.Promo.Enabled = true;
                PromoUI();
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void btnPromoDisable_Click(object sender, EventArgs e)
        {
            try
            {
                if (CheckPromoIncoming()) return;

                Token.Promo.Enabled = false;
                PromoUI();
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void SettingHome_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Acts only when the screen is hidden: an incoming promo switches devices to the
                // promo page, otherwise the web UI returns home if CheckUnsentOrder passes and the
                // machine is not paused.
                if (Visible == false)
                {
                    if (MainForm.Promo.Incoming)
                        MainForm.DeviceOnOff(WebUI.Page.Promo);
                    else if (MainForm.CheckUnsentOrder() && !MainForm.Paused)
                        MainForm.Web?.Redirect(WebUI.Page.Home);
                }
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void comboPromoCountDown_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Items are compared in lower case, so "None" maps to zero. Any other text goes
                // through int.Parse; text that is not a number throws, the handler catches it, and
                // the countdown stays unchanged.
                string result = (sender as ComboBox).SelectedItem.ToString().ToLower();

                if (result == "none")
                    Token.Promo.Countdown = 0;
                else
                    Token.Promo.Countdown = int.Parse(result);
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }

        private void dataGridViewVertical_SelectionChanged(object sender, EventArgs e)
        {
            // Clears every selection at once so the status grid never shows a highlighted cell.
            try { dataGridViewVertical.ClearSelection(); }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod()); }
        }
    }
}
