/*
 * Lists today's pending order files from four log folders in a grid, and lets the operator resume
 * the selected one, either by replaying unfinished games or by reissuing tokens. The constructor
 * lets only one instance run at a time through the shared Using flag. It then builds and fills the
 * grid, selects the first row, and subscribes to the sending-completed and game-over events;
 * FormClosed unsubscribes and clears the flag. Selected holds the current row and its file path,
 * and every action reads the order from that path. SentData keeps rows finished during this
 * session so they can be put back after each LoadFiles rebuilds the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Token;
using MCU = io.api.MCU;
using io.api;

namespace ATM.OtherForm
{
    public class TokenMakeupForm : AtmThemeForm
    {
        /// <summary>
        /// Each member's ordinal is used directly as a cell index, so the order must match the
        /// column order in InitializeComponent: Games maps to ColumnUnfinishedGame and Time to
        /// ColumnCreatedAt.
        /// </summary>
        private enum Column
        {
            Action,
            Cash,
            SerialNumber,
            Token,
            Sent,
            Unsent,
            Games,
            Time,
            Path
        }
        /// <summary>
        /// Snapshot of a chosen grid row: the row object, its index when chosen and the order file
        /// path; the defaults (-1 and empty path) mean no valid choice.
        /// </summary>
        private class RowSelect
        {
            public DataGridViewRow Row { get; set; } = null;
            public int Index { get; set; } = -1;
            public string Order { get; set; } = "";
        }
        /// <summary>
        /// Stays null until SelectOrder finds a row in range, so an empty grid leaves it null.
        /// </summary>
        private RowSelect Selected { get; set; }
        /// <summary>
        /// Rows completed in this form's lifetime, kept sorted by Index so reinsertion runs in
        /// ascending order; for example indexes 3 and 1 insert as 1 then 3, so the first insert
        /// cannot shift the second row's target position.
        /// </summary>
        List<RowSelect> SentData { get; set; } = new List<RowSelect>();
        /// <summary>
        /// Shared by all instances: set by the constructor and cleared in FormClosed, so a second
        /// form opened while one is active shows a message and closes itself.
        /// </summary>
        static bool Using { get; set; }

        #region 初始化
        public TokenMakeupForm(AtmForm atm) : base(atm)
        {
            InitializeComponent();
            try
            {
                // Returning here skips the subscriptions, so the rejected instance registers no
                // handlers.
                if (Using)
                {
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(25, MessageType.M), MessageBoxButtons.OK);
                    Close();
                    return;
                }
                Using = true;
                TableViewSetting();
                LoadFiles();
                // On an empty grid this leaves Selected null and disables the send button.
                SelectOrder(0);//選取第一個
                Sending.Completed += TokenSending_Completed;
                Game.Over += GameOver;
                // The reverse-output panel is shown only for IO versions at or above ATM2_0.
                if (MainForm.IO.Version < MainForm.IO.ATM2_0)
                {
                    panelReverse.Hide();
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        /// <summary>
        /// 更新彩票發送數量
        /// </summary>
        /// <param name="sending"></param>
        void TokenSending_Completed(Sending sending)
        {
            try
            {
                // The row counts are updated and the row kept only when the game is over and the
                // sending reached Done; otherwise the grid is just reloaded.
                if (MainForm.NowGame.isOver && sending.Status == Sending.Step.Done)
                {
                    var selected = Selected.Row;
                    if (selected != null)
                    {
                        selected.Cells[(int)Column.Sent].Value = sending.Sent;
                        selected.Cells[(int)Column.Unsent].Value = sending.Unsent;
                    }
                    SentData.Add(Selected);
                    // Re-sorted after every add so the reinsertion loop below inserts at
                    // increasing indexes.
                    SentData = SentData.OrderBy(x => x.Index).ToList();//確保展開順序正確
                }

                // Component status is refreshed before the OutOfToken flag is read at the end of
                // the delegate.
                MainForm.IO.CheckComponent();//取得彩票出口是否還有剩彩
                // The grid and dialogs are touched through InvokeIfRequired, because the
                // completion event may be raised off the UI thread.
                InvokeIfRequired(() =>
                {
                    // LoadFiles clears every row, so the kept row objects are detached here and
                    // put back by the loop below.
                    LoadFiles();//檔案重新排序                
                    EnableUI(true);

                    foreach (var sent in SentData)
                    {
                        TokenDataView.Rows.Insert(sent.Index, sent.Row);
                    }
                    // If the row at this index is the reinserted Selected.Row, the same RowSelect
                    // is kept; otherwise a new one is built from whatever reloaded row now sits
                    // there.
                    SelectOrder(Selected.Index);
                    //顯示"彩票不足" 
                    TokenDataView.AutoResizeColumns();//調整儲存格寬度以符合內容
                    var errorCode = MCU.ErrorCode.OutOfToken;
                    // The out-of-token warning appears only after the grid is rebuilt and
                    // reselected.
                    if (MainForm.ErrorIO.HasFlag(errorCode))
                    {
                        AtmDialog.Show(MainForm.MessageOf[errorCode], MessageBoxButtons.OK);
                    }
                });
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(), sending);
            }
        }
        /// <summary>
        /// 表格設置
        /// </summary>
        private void TableViewSetting()
        {
            try
            {
                //設定表格標題字型大小
                TokenDataView.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("微軟正黑體", 16F);
                // The grid starts with no highlighted row until SelectOrder picks one.
                TokenDataView.ClearSelection();//進入畫面清除指標資料
                //讓每一欄都不能排序
                foreach (DataGridViewColumn column in TokenDataView.Columns)
                {
                    // Sorting is disabled because row positions double as the indexes stored in
                    // RowSelect and SentData.
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #endregion

        public void LoadFiles()
        {
            try
            {
                List<string> files = new List<string>();
                ////取回尚未發送的訂單(系統幫玩家)
                var folder = MainForm.Exchange.OrderLog.GetFolderOfToday();
                // A folder that does not exist for today is skipped rather than failing the whole
                // load.
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder));
                ////取回尚未發送的錯誤(系統幫玩家)
                folder = MainForm.Exchange.ErrorLog.GetFolderOfToday();
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder));
                ////取回尚未發送的無效領獎(系統不管玩家)
                folder = MainForm.Exchange.InvalidLog.GetFolderOfToday();
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder));
                ////取回尚未發送的彩票單(系統幫玩家)
                folder = Gift.TokenUnsentLog.GetFolderOfToday();
                if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder));
                //依時間排序
                files = files.OrderByDescending(x => Path.GetFileName(x)).ToList();
                TokenDataView.Rows.Clear();
                /* 給他看的訊息 */
                var resetMessage = this.MultiLanguage.GetMessageDefault(82, MessageType.M);//遊戲重置
                var reissueMessage = this.MultiLanguage.GetMessageDefault(83, MessageType.M);//補點數
                var payMessage = this.MultiLanguage.GetMessageDefault(84, MessageType.M);//投幣
                var pickupMessage = this.MultiLanguage.GetMessageDefault(85, MessageType.M);//領獎
                var giftMessage = this.MultiLanguage.GetMessageDefault(86, MessageType.M);//贈品
                var invalidMessage = this.MultiLanguage.GetMessageDefault(87, MessageType.M);//感應未確認
                var extendErrorMessage = this.MultiLanguage.GetMessageDefault(88, MessageType.M);//解析錯誤
                foreach (var order in files)
                {
                    // The row is added and given its path before parsing, so a file that fails to
                    // parse still appears, carrying the parse-error message, and can still be
                    // selected.
                    var rowIndex = TokenDataView.Rows.Add();
                    var row = TokenDataView.Rows[rowIndex];
                    row.Cells[(int)Column.Path].Value = order;
                    try
                    {
                        var content = File.ReadAllText(order);
                        var obj = JObject.Parse(content);
                        // A missing card_serno becomes an empty string; a 16-character serial
                        // loses its leading zeros, e.g. "0000001234567890" becomes "1234567890".
                        var card = $"{obj?["card_serno"] ?? ""}";
                        if (card.Length == 16)
                            card = card.TrimStart('0');
                        // Keys are tested in the order cash, pick_up, gift_id, confirmed, and the
                        // first match decides the row type; a file with none of them only gets
                        // Path and Time.
                        if (obj.ContainsKey("cash"))//投幣期間訂單
                        {
                            Order content_detail = Order.Parse(content);
                            var message = resetMessage;
                            // No card means a reset order, which also shows its remaining games;
                            // with a card, zero cash marks a point reissue and any other amount a
                            // coin payment.
                            if (card.Length > 0)
                            {
                                if (content_detail.cash == 0)
                                    message = reissueMessage;
                                else
                                    message = payMessage;
                            }
                            else
                            {
                                row.Cells[(int)Column.Games].Value = GamesToPlay(order);
                            }
                            row.Cells[(int)Column.Action].Value = message;
                            row.Cells[(int)Column.Cash].Value = content_detail.cash;
                            row.Cells[(int)Column.SerialNumber].Value = card;
                            row.Cells[(int)Column.Token].Value = content_detail.token;
                            row.Cells[(int)Column.Sent].Value = content_detail.sent;
                            row.Cells[(int)Column.Unsent].Value = content_detail.unsent;
                        }
                        else if (obj.ContainsKey("pick_up"))
                        {
                            row.Cells[(int)Column.Action].Value = pickupMessage;
                            row.Cells[(int)Column.SerialNumber].Value = card;
                            row.Cells[(int)Column.Token].Value = obj["pick_up"];
                            row.Cells[(int)Column.Sent].Value = obj["sent"];
                            row.Cells[(int)Column.Unsent].Value = obj["unsent"];
                        }
                        else if (obj.ContainsKey("gift_id"))
                        {
                            row.Cells[(int)Column.Action].Value = giftMessage;
                            row.Cells[(int)Column.SerialNumber].Value = obj["serial_number"];
                            row.Cells[(int)Column.Token].Value = obj["token"];
                            row.Cells[(int)Column.Sent].Value = obj["sent"];
                            row.Cells[(int)Column.Unsent].Value = obj["unsent"];
                        }
                        else if (obj.ContainsKey("confirmed"))
                        {
                            ExchangeInvalid content_detail = ExchangeInvalid.Parse(content);
                            row.Cells[(int)Column.Action].Value = invalidMessage;
                            row.Cells[(int)Column.Cash].Value = content_detail.payment_amount;
                        }
                        // Time is filled for every row type; if created_at is unusable and throws,
                        // the catch overwrites Action while the cells already set stay filled.
                        row.Cells[(int)Column.Time].Value = Global.DisplayTime(obj["created_at"]);
                    }
                    catch
                    {
                        row.Cells[(int)Column.Action].Value = extendErrorMessage;
                    }
                }
                TokenDataView.AutoResizeColumns();//調整儲存格寬度以符合內容
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #region 按鈕事件
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // File.Exists returns false for a null path, so this also covers having no
                // selection.
                if (!File.Exists(Selected?.Order))
                    return;
                var content = File.ReadAllText(Selected.Order);
                var obj = JObject.Parse(content);
                // A missing token field converts to 0, so such an order can pass the level check
                // and take neither branch below.
                var needtokens = Convert.ToUInt32(obj["token"]);

                var games = GamesToPlay(Selected.Order);
                // The operator is stopped when the configured token level is below what the order
                // needs; the message names that setting's column header.
                if (MainForm.TokenLevel < needtokens)
                {
                    var tokenLevelTitle = MainForm.SettingForm.dataGridViewOriginal.Columns["TokenLevel"].HeaderText;
                    AtmDialog.Show(this.MultiLanguage.GetMessageDefault(42, MessageType.M, tokenLevelTitle), MessageBoxButtons.OK);
                    return;
                }
                // Remaining games take priority over tokens; GamesToPlay returns -1 or 0 when
                // there is nothing to replay, which falls through to the token branch.
                if (games > 0)
                {
                    //要繼續遊戲嗎?以後還有要嗎?
                    if (AtmDialog.YesNo(MultiLanguage.GetMessageDefault(39, MessageType.M)) == DialogResult.Yes)
                    {
                        Hide();
                        MainForm.SettingForm.Hide();
                        //**判斷遊戲訂單**
                        MainForm.SettingForm.GameOrder = Selected.Order;
                        MainForm.GameMakeUp(Selected.Order);
                    }
                }
                else if (needtokens > 0)
                {
                    if (AtmDialog.YesNo(MultiLanguage.GetMessageDefault(40, MessageType.M)) == DialogResult.Yes)
                    {
                        // Controls stay disabled until TokenSending_Completed enables them again.
                        EnableUI(false);
                        MainForm.TokenMakeUp(Selected.Order, labelSent);
                    }
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        private void btnReverse_Click(object sender, EventArgs e)
        {
            try
            {
                MainForm.IO.reverseTokenOut();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        private void TokenDataView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                SelectOrder(e.RowIndex);//手動選擇訂單
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        private void TokenMakeupForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                Using = false;
                Sending.Completed -= TokenSending_Completed;
                Game.Over -= GameOver;
                // The service is started again only when unsent orders still remain after the form
                // closes.
                if (MainForm.CheckUnsentOrder())
                {
                    MainForm.StartService();
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
        #endregion
        /// <summary>
        /// 啟用/停用使用者介面
        /// </summary>
        /// <param name="enabled"></param>
        private void EnableUI(bool enabled)
        {
            // Also locks the grid, so the selection cannot change while tokens are being sent.
            try
            {
                btnSend.Enabled = enabled;
                btnBack.Enabled = enabled;
                btnReverse.Enabled = enabled;
                TokenDataView.Enabled = enabled;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(), enabled);
            }
        }
        private void SelectOrder(int index)
        {
            try
            {
                // An out-of-range index, such as -1 from a header click, keeps the current
                // selection but still refreshes the send button.
                if (index >= 0 && index < TokenDataView.Rows.Count)
                {
                    // Comparing row objects keeps the existing RowSelect, and its original Index,
                    // when the same row is chosen again.
                    if (!ReferenceEquals(TokenDataView.Rows[index], Selected?.Row))
                    {
                        Selected = new RowSelect
                        {
                            Index = index,
                            Order = TokenDataView[(int)Column.Path, index].Value.ToString(),
                            Row = TokenDataView.Rows[index],
                        };
                    }
                    TokenDataView.Rows[index].Selected = true;
                }
                btnSend.Enabled = File.Exists(Selected?.Order);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(), index);
            }
        }
        /// <summary>
        /// Returns -1 when the file has no game key, the order has a card serial, or anything
        /// throws; 0 when game is zero or less; otherwise game minus the gift logs of that account
        /// day sharing its sale_number, e.g. 5 games with 3 logs gives 2.
        /// </summary>
        int GamesToPlay(string orderPath)
        {
            int games = -1;
            try
            {
                var content = File.ReadAllText(orderPath);
                var obj = JObject.Parse(content);
                if (obj.ContainsKey("game"))
                {
                    var order = Order.Parse(content);
                    if (order.game <= 0)
                        return 0;
                    if (order.card_serno.Length > 0)
                        return games;
                    //把遊戲做完，很多次
                    List<string> files = new List<string>(Directory.GetFiles(Gift.Log.GetFolderOf(DateTime.Parse(order.account_day))));
                    var orders = files.FindAll(x =>
                    {
                        // Every log in the folder is read and parsed; a file without sale_number
                        // throws and makes the whole count fall back to -1.
                        return JObject.Parse(File.ReadAllText(x))["sale_number"].ToString() == order.sale_number;
                    });
                    games = order.game - orders.Count;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(), orderPath);
            }
            return games;
        }

        /// <summary>
        /// Runs when a replayed game ends: it brings the settings form back on top and, if a game
        /// order was recorded, resumes that order's token makeup before showing this form modally.
        /// </summary>
        private void GameOver(Game game)
        {
            try
            {
                var setting = MainForm.SettingForm;
                setting.InvokeIfRequired(() =>
                {
                    setting.Visible = true;
                    setting.TopMost = true;
                    if (setting.GameOrder != null)
                    {//有遊戲訂單
                        // Reuses the row selected before the game started, since this form was
                        // hidden during play.
                        Selected.Row.Selected = true;
                        btnSend.Enabled = File.Exists(Selected?.Order);
                        EnableUI(false);
                        MainForm.TokenMakeUp(Selected.Order, labelSent);
                    }
                    TopMost = true;
                    // ShowDialog blocks inside the invoked delegate until this form closes.
                    ShowDialog();//進入補點提示畫面
                });
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodInfo.GetCurrentMethod(), game);
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container before the base form cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView TokenDataView;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Label labelReissueToken;
        private System.Windows.Forms.Label labelSent;
        private System.Windows.Forms.Button btnReverse;
        private DataGridViewTextBoxColumn ColumnAction;
        private DataGridViewTextBoxColumn ColumnCash;
        private DataGridViewTextBoxColumn ColumnSerialNumber;
        private DataGridViewTextBoxColumn ColumnToken;
        private DataGridViewTextBoxColumn ColumnSent;
        private DataGridViewTextBoxColumn ColumnUnsent;
        private DataGridViewTextBoxColumn ColumnUnfinishedGame;
        private DataGridViewTextBoxColumn ColumnCreatedAt;
        private DataGridViewTextBoxColumn ColumnPath;
        private Panel panel1;
        private Label labelReverseWarning;
        private Label labelWarning;
        private Panel panelReverse;

        /// <summary>
        /// Designer layout: the columns are added in the same order as the Column enum, and
        /// ColumnPath gets a tiny fill weight so the file path stays in the grid while taking
        /// almost no width.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TokenMakeupForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            this.TokenDataView = new System.Windows.Forms.DataGridView();
            this.ColumnAction = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCash = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSerialNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnToken = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnUnsent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnUnfinishedGame = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCreatedAt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnSend = new System.Windows.Forms.Button();
            this.labelReissueToken = new System.Windows.Forms.Label();
            this.labelSent = new System.Windows.Forms.Label();
            this.btnReverse = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelReverseWarning = new System.Windows.Forms.Label();
            this.labelWarning = new System.Windows.Forms.Label();
            this.panelReverse = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.TokenDataView)).BeginInit();
            this.panel1.SuspendLayout();
            this.panelReverse.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            // 
            // btnCloseATM
            // 
            resources.ApplyResources(this.btnCloseATM, "btnCloseATM");
            // 
            // StatusBanner
            // 
            resources.ApplyResources(this.StatusBanner, "StatusBanner");
            this.StatusBanner.Title = "Resume Transaction";
            // 
            // btnRestartATM
            // 
            resources.ApplyResources(this.btnRestartATM, "btnRestartATM");
            // 
            // btnShutDown
            // 
            resources.ApplyResources(this.btnShutDown, "btnShutDown");
            // 
            // TokenDataView
            // 
            resources.ApplyResources(this.TokenDataView, "TokenDataView");
            this.TokenDataView.AllowUserToAddRows = false;
            this.TokenDataView.AllowUserToDeleteRows = false;
            this.TokenDataView.AllowUserToResizeColumns = false;
            this.TokenDataView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.TokenDataView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.TokenDataView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微軟正黑體", 12F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.TokenDataView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.TokenDataView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.TokenDataView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnAction,
            this.ColumnCash,
            this.ColumnSerialNumber,
            this.ColumnToken,
            this.ColumnSent,
            this.ColumnUnsent,
            this.ColumnUnfinishedGame,
            this.ColumnCreatedAt,
            this.ColumnPath});
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("微軟正黑體", 12F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.TokenDataView.DefaultCellStyle = dataGridViewCellStyle3;
            this.TokenDataView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.TokenDataView.EnableHeadersVisualStyles = false;
            this.TokenDataView.MultiSelect = false;
            this.TokenDataView.Name = "TokenDataView";
            this.TokenDataView.RowHeadersVisible = false;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.TokenDataView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.TokenDataView.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.TokenDataView.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.TokenDataView.RowTemplate.Height = 50;
            this.TokenDataView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TokenDataView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.TokenDataView_CellClick);
            // 
            // ColumnAction
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.ColumnAction.DefaultCellStyle = dataGridViewCellStyle5;
            this.ColumnAction.FillWeight = 130F;
            resources.ApplyResources(this.ColumnAction, "ColumnAction");
            this.ColumnAction.Name = "ColumnAction";
            // 
            // ColumnCash
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle6.Format = "N0";
            dataGridViewCellStyle6.NullValue = null;
            this.ColumnCash.DefaultCellStyle = dataGridViewCellStyle6;
            this.ColumnCash.FillWeight = 90F;
            resources.ApplyResources(this.ColumnCash, "ColumnCash");
            this.ColumnCash.Name = "ColumnCash";
            // 
            // ColumnSerialNumber
            // 
            this.ColumnSerialNumber.FillWeight = 150F;
            resources.ApplyResources(this.ColumnSerialNumber, "ColumnSerialNumber");
            this.ColumnSerialNumber.Name = "ColumnSerialNumber";
            // 
            // ColumnToken
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle7.Format = "N0";
            dataGridViewCellStyle7.NullValue = null;
            this.ColumnToken.DefaultCellStyle = dataGridViewCellStyle7;
            this.ColumnToken.FillWeight = 90F;
            resources.ApplyResources(this.ColumnToken, "ColumnToken");
            this.ColumnToken.Name = "ColumnToken";
            // 
            // ColumnSent
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle8.Format = "N0";
            dataGridViewCellStyle8.NullValue = null;
            this.ColumnSent.DefaultCellStyle = dataGridViewCellStyle8;
            this.ColumnSent.FillWeight = 90F;
            resources.ApplyResources(this.ColumnSent, "ColumnSent");
            this.ColumnSent.Name = "ColumnSent";
            // 
            // ColumnUnsent
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle9.Format = "N0";
            dataGridViewCellStyle9.NullValue = null;
            this.ColumnUnsent.DefaultCellStyle = dataGridViewCellStyle9;
            this.ColumnUnsent.FillWeight = 90F;
            resources.ApplyResources(this.ColumnUnsent, "ColumnUnsent");
            this.ColumnUnsent.Name = "ColumnUnsent";
            // 
            // ColumnUnfinishedGame
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle10.Format = "N0";
            dataGridViewCellStyle10.NullValue = "0";
            this.ColumnUnfinishedGame.DefaultCellStyle = dataGridViewCellStyle10;
            this.ColumnUnfinishedGame.FillWeight = 90F;
            resources.ApplyResources(this.ColumnUnfinishedGame, "ColumnUnfinishedGame");
            this.ColumnUnfinishedGame.Name = "ColumnUnfinishedGame";
            // 
            // ColumnCreatedAt
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle11.Format = "F";
            dataGridViewCellStyle11.NullValue = null;
            this.ColumnCreatedAt.DefaultCellStyle = dataGridViewCellStyle11;
            this.ColumnCreatedAt.FillWeight = 135F;
            resources.ApplyResources(this.ColumnCreatedAt, "ColumnCreatedAt");
            this.ColumnCreatedAt.Name = "ColumnCreatedAt";
            // 
            // ColumnPath
            // 
            this.ColumnPath.FillWeight = 0.07999379F;
            resources.ApplyResources(this.ColumnPath, "ColumnPath");
            this.ColumnPath.Name = "ColumnPath";
            // 
            // btnSend
            // 
            resources.ApplyResources(this.btnSend, "btnSend");
            this.btnSend.Name = "btnSend";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // labelReissueToken
            // 
            resources.ApplyResources(this.labelReissueToken, "labelReissueToken");
            this.labelReissueToken.Name = "labelReissueToken";
            // 
            // labelSent
            // 
            resources.ApplyResources(this.labelSent, "labelSent");
            this.labelSent.BackColor = System.Drawing.SystemColors.Window;
            this.labelSent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelSent.Name = "labelSent";
            // 
            // btnReverse
            // 
            resources.ApplyResources(this.btnReverse, "btnReverse");
            this.btnReverse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(39)))), ((int)(((byte)(45)))));
            this.btnReverse.ForeColor = System.Drawing.Color.White;
            this.btnReverse.Name = "btnReverse";
            this.btnReverse.UseVisualStyleBackColor = false;
            this.btnReverse.Click += new System.EventHandler(this.btnReverse_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.Controls.Add(this.labelSent);
            this.panel1.Name = "panel1";
            // 
            // labelReverseWarning
            // 
            resources.ApplyResources(this.labelReverseWarning, "labelReverseWarning");
            this.labelReverseWarning.ForeColor = System.Drawing.Color.Firebrick;
            this.labelReverseWarning.Name = "labelReverseWarning";
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.ForeColor = System.Drawing.Color.Firebrick;
            this.labelWarning.Name = "labelWarning";
            // 
            // panelReverse
            // 
            resources.ApplyResources(this.panelReverse, "panelReverse");
            this.panelReverse.Controls.Add(this.labelReverseWarning);
            this.panelReverse.Controls.Add(this.labelWarning);
            this.panelReverse.Controls.Add(this.btnReverse);
            this.panelReverse.Name = "panelReverse";
            // 
            // TokenMakeupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelReverse);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.labelReissueToken);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.TokenDataView);
            this.Name = "TokenMakeupForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TokenMakeupForm_FormClosed);
            this.Controls.SetChildIndex(this.btnShutDown, 0);
            this.Controls.SetChildIndex(this.btnCloseATM, 0);
            this.Controls.SetChildIndex(this.btnRestartATM, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.TokenDataView, 0);
            this.Controls.SetChildIndex(this.btnSend, 0);
            this.Controls.SetChildIndex(this.labelReissueToken, 0);
            this.Controls.SetChildIndex(this.StatusBanner, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.panelReverse, 0);
            ((System.ComponentModel.ISupportInitialize)(this.TokenDataView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panelReverse.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
