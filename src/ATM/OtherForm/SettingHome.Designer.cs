namespace ATM.OtherForm
{
    partial class SettingHome
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingHome));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnAddToken = new System.Windows.Forms.Button();
            this.btnEmptyToken = new System.Windows.Forms.Button();
            this.btnExchangeLog = new System.Windows.Forms.Button();
            this.btnGiftLog = new System.Windows.Forms.Button();
            this.btnTokenJam = new System.Windows.Forms.Button();
            this.btnEmptyBill = new System.Windows.Forms.Button();
            this.btnEmptyCoin = new System.Windows.Forms.Button();
            this.btnServiceStop = new System.Windows.Forms.Button();
            this.btnServiceStart = new System.Windows.Forms.Button();
            this.groupBoxAmount = new System.Windows.Forms.GroupBox();
            this.labelCoinLevel = new System.Windows.Forms.Label();
            this.labelHopper = new System.Windows.Forms.Label();
            this.labelNote = new System.Windows.Forms.Label();
            this.labelCoin = new System.Windows.Forms.Label();
            this.labelBillLevel = new System.Windows.Forms.Label();
            this.labelTokenLevel = new System.Windows.Forms.Label();
            this.btnNextShift = new System.Windows.Forms.Button();
            this.btnPromoEnable = new System.Windows.Forms.Button();
            this.labelPromoCountdown = new System.Windows.Forms.Label();
            this.comboPromoCountdown = new System.Windows.Forms.ComboBox();
            this.btnPromoDisable = new System.Windows.Forms.Button();
            this.dataGridViewOriginal = new System.Windows.Forms.DataGridView();
            this.dataGridViewVertical = new System.Windows.Forms.DataGridView();
            this.MonitoringItem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnEodHistory = new System.Windows.Forms.Button();
            this.btnMachineInfo = new System.Windows.Forms.Button();
            this.btnExecuteEOD = new System.Windows.Forms.Button();
            this.btnCoinAcceptor = new System.Windows.Forms.Button();
            this.labelAccountDay = new System.Windows.Forms.Label();
            this.labelAccountDate = new System.Windows.Forms.Label();
            this.panelPromo = new System.Windows.Forms.Panel();
            this.labelPromo = new System.Windows.Forms.Label();
            this.Service = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AtmVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WebVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LocalServer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IO = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IoVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IoProduct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpperDoor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LowerDoor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BillAcceptor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BillAcceptorVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BillLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BillDoor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CoinAcceptor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CoinAcceptorType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CoinLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CoinTokenBoxes = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokenAcceptor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Hopper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokenLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ServiceButton = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CardReader = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Camera = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Printer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Paper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Cabinet = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TokenType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBoxAmount.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOriginal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVertical)).BeginInit();
            this.panelPromo.SuspendLayout();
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
            this.StatusBanner.Title = Text;
            // 
            // btnRestartATM
            // 
            resources.ApplyResources(this.btnRestartATM, "btnRestartATM");
            // 
            // btnShutDown
            // 
            resources.ApplyResources(this.btnShutDown, "btnShutDown");
            // 
            // btnAddToken
            // 
            resources.ApplyResources(this.btnAddToken, "btnAddToken");
            this.btnAddToken.Name = "btnAddToken";
            this.btnAddToken.UseVisualStyleBackColor = true;
            this.btnAddToken.Click += new System.EventHandler(this.btnAddToken_Click);
            // 
            // btnEmptyToken
            // 
            resources.ApplyResources(this.btnEmptyToken, "btnEmptyToken");
            this.btnEmptyToken.Name = "btnEmptyToken";
            this.btnEmptyToken.UseVisualStyleBackColor = true;
            this.btnEmptyToken.Click += new System.EventHandler(this.btnEmptyToken_Click);
            // 
            // btnExchangeLog
            // 
            resources.ApplyResources(this.btnExchangeLog, "btnExchangeLog");
            this.btnExchangeLog.Name = "btnExchangeLog";
            this.btnExchangeLog.UseVisualStyleBackColor = true;
            this.btnExchangeLog.Click += new System.EventHandler(this.btnExchangeLog_Click);
            // 
            // btnGiftLog
            // 
            resources.ApplyResources(this.btnGiftLog, "btnGiftLog");
            this.btnGiftLog.Name = "btnGiftLog";
            this.btnGiftLog.UseVisualStyleBackColor = true;
            this.btnGiftLog.Click += new System.EventHandler(this.btnGiftLog_Click);
            // 
            // btnTokenJam
            // 
            resources.ApplyResources(this.btnTokenJam, "btnTokenJam");
            this.btnTokenJam.Name = "btnTokenJam";
            this.btnTokenJam.UseVisualStyleBackColor = true;
            this.btnTokenJam.Click += new System.EventHandler(this.btnTokenJam_Click);
            // 
            // btnEmptyBill
            // 
            resources.ApplyResources(this.btnEmptyBill, "btnEmptyBill");
            this.btnEmptyBill.Name = "btnEmptyBill";
            this.btnEmptyBill.UseVisualStyleBackColor = true;
            this.btnEmptyBill.Click += new System.EventHandler(this.btnEmptyBill_Click);
            // 
            // btnEmptyCoin
            // 
            resources.ApplyResources(this.btnEmptyCoin, "btnEmptyCoin");
            this.btnEmptyCoin.Name = "btnEmptyCoin";
            this.btnEmptyCoin.UseVisualStyleBackColor = true;
            this.btnEmptyCoin.Click += new System.EventHandler(this.btnEmptyCoin_Click);
            // 
            // btnServiceStop
            // 
            resources.ApplyResources(this.btnServiceStop, "btnServiceStop");
            this.btnServiceStop.Name = "btnServiceStop";
            this.btnServiceStop.UseVisualStyleBackColor = true;
            this.btnServiceStop.Click += new System.EventHandler(this.btnServiceStop_Click);
            // 
            // btnServiceStart
            // 
            resources.ApplyResources(this.btnServiceStart, "btnServiceStart");
            this.btnServiceStart.Name = "btnServiceStart";
            this.btnServiceStart.UseVisualStyleBackColor = true;
            this.btnServiceStart.Click += new System.EventHandler(this.btnServiceStart_Click);
            // 
            // groupBoxAmount
            // 
            resources.ApplyResources(this.groupBoxAmount, "groupBoxAmount");
            this.groupBoxAmount.Controls.Add(this.labelCoinLevel);
            this.groupBoxAmount.Controls.Add(this.labelHopper);
            this.groupBoxAmount.Controls.Add(this.labelNote);
            this.groupBoxAmount.Controls.Add(this.labelCoin);
            this.groupBoxAmount.Controls.Add(this.labelBillLevel);
            this.groupBoxAmount.Controls.Add(this.labelTokenLevel);
            this.groupBoxAmount.Name = "groupBoxAmount";
            this.groupBoxAmount.TabStop = false;
            // 
            // labelCoinLevel
            // 
            resources.ApplyResources(this.labelCoinLevel, "labelCoinLevel");
            this.labelCoinLevel.Name = "labelCoinLevel";
            this.labelCoinLevel.Tag = "message";
            // 
            // labelHopper
            // 
            resources.ApplyResources(this.labelHopper, "labelHopper");
            this.labelHopper.Name = "labelHopper";
            this.labelHopper.Tag = "message";
            // 
            // labelNote
            // 
            resources.ApplyResources(this.labelNote, "labelNote");
            this.labelNote.Name = "labelNote";
            this.labelNote.Tag = "message";
            // 
            // labelCoin
            // 
            resources.ApplyResources(this.labelCoin, "labelCoin");
            this.labelCoin.Name = "labelCoin";
            this.labelCoin.Tag = "message";
            // 
            // labelBillLevel
            // 
            resources.ApplyResources(this.labelBillLevel, "labelBillLevel");
            this.labelBillLevel.Name = "labelBillLevel";
            this.labelBillLevel.Tag = "message";
            // 
            // labelTokenLevel
            // 
            resources.ApplyResources(this.labelTokenLevel, "labelTokenLevel");
            this.labelTokenLevel.Name = "labelTokenLevel";
            this.labelTokenLevel.Tag = "message";
            // 
            // btnNextShift
            // 
            resources.ApplyResources(this.btnNextShift, "btnNextShift");
            this.btnNextShift.Name = "btnNextShift";
            this.btnNextShift.UseVisualStyleBackColor = true;
            this.btnNextShift.Click += new System.EventHandler(this.btnNextShift_Click);
            // 
            // btnPromoEnable
            // 
            resources.ApplyResources(this.btnPromoEnable, "btnPromoEnable");
            this.btnPromoEnable.Name = "btnPromoEnable";
            this.btnPromoEnable.UseVisualStyleBackColor = true;
            this.btnPromoEnable.Click += new System.EventHandler(this.btnPromoEnable_Click);
            // 
            // labelPromoCountdown
            // 
            resources.ApplyResources(this.labelPromoCountdown, "labelPromoCountdown");
            this.labelPromoCountdown.Name = "labelPromoCountdown";
            // 
            // comboPromoCountdown
            // 
            resources.ApplyResources(this.comboPromoCountdown, "comboPromoCountdown");
            this.comboPromoCountdown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPromoCountdown.FormattingEnabled = true;
            this.comboPromoCountdown.Items.AddRange(new object[] {
            resources.GetString("comboPromoCountdown.Items"),
            resources.GetString("comboPromoCountdown.Items1"),
            resources.GetString("comboPromoCountdown.Items2"),
            resources.GetString("comboPromoCountdown.Items3")});
            this.comboPromoCountdown.Name = "comboPromoCountdown";
            this.comboPromoCountdown.SelectedValueChanged += new System.EventHandler(this.comboPromoCountDown_SelectedValueChanged);
            // 
            // btnPromoDisable
            // 
            resources.ApplyResources(this.btnPromoDisable, "btnPromoDisable");
            this.btnPromoDisable.Name = "btnPromoDisable";
            this.btnPromoDisable.UseVisualStyleBackColor = true;
            this.btnPromoDisable.Click += new System.EventHandler(this.btnPromoDisable_Click);
            // 
            // dataGridViewOriginal
            // 
            resources.ApplyResources(this.dataGridViewOriginal, "dataGridViewOriginal");
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft JhengHei", 12F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewOriginal.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewOriginal.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewOriginal.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Service,
            this.AtmVersion,
            this.WebVersion,
            this.LocalServer,
            this.IO,
            this.IoVersion,
            this.IoProduct,
            this.UpperDoor,
            this.LowerDoor,
            this.BillAcceptor,
            this.BillAcceptorVersion,
            this.BillLevel,
            this.BillDoor,
            this.CoinAcceptor,
            this.CoinAcceptorType,
            this.CoinLevel,
            this.CoinTokenBoxes,
            this.TokenAcceptor,
            this.Hopper,
            this.TokenLevel,
            this.ServiceButton,
            this.CardReader,
            this.Camera,
            this.Printer,
            this.Paper,
            this.Cabinet,
            this.TokenType});
            this.dataGridViewOriginal.Name = "dataGridViewOriginal";
            this.dataGridViewOriginal.RowTemplate.Height = 24;
            // 
            // dataGridViewVertical
            // 
            resources.ApplyResources(this.dataGridViewVertical, "dataGridViewVertical");
            this.dataGridViewVertical.AllowUserToAddRows = false;
            this.dataGridViewVertical.AllowUserToDeleteRows = false;
            this.dataGridViewVertical.AllowUserToResizeColumns = false;
            this.dataGridViewVertical.AllowUserToResizeRows = false;
            this.dataGridViewVertical.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewVertical.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.dataGridViewVertical.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft JhengHei", 12F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.ButtonHighlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewVertical.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewVertical.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewVertical.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MonitoringItem,
            this.Status});
            this.dataGridViewVertical.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewVertical.MultiSelect = false;
            this.dataGridViewVertical.Name = "dataGridViewVertical";
            this.dataGridViewVertical.ReadOnly = true;
            this.dataGridViewVertical.RowHeadersVisible = false;
            this.dataGridViewVertical.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.dataGridViewVertical.RowTemplate.Height = 24;
            this.dataGridViewVertical.SelectionChanged += new System.EventHandler(this.dataGridViewVertical_SelectionChanged);
            // 
            // MonitoringItem
            // 
            this.MonitoringItem.FillWeight = 81.21828F;
            resources.ApplyResources(this.MonitoringItem, "MonitoringItem");
            this.MonitoringItem.Name = "MonitoringItem";
            this.MonitoringItem.ReadOnly = true;
            // 
            // Status
            // 
            this.Status.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(40, 0, 40, 0);
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.Status.DefaultCellStyle = dataGridViewCellStyle3;
            this.Status.FillWeight = 118.7817F;
            resources.ApplyResources(this.Status, "Status");
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            // 
            // btnEodHistory
            // 
            resources.ApplyResources(this.btnEodHistory, "btnEodHistory");
            this.btnEodHistory.Name = "btnEodHistory";
            this.btnEodHistory.UseVisualStyleBackColor = true;
            this.btnEodHistory.Click += new System.EventHandler(this.btnEodHistory_Click);
            // 
            // btnMachineInfo
            // 
            resources.ApplyResources(this.btnMachineInfo, "btnMachineInfo");
            this.btnMachineInfo.Name = "btnMachineInfo";
            this.btnMachineInfo.UseVisualStyleBackColor = true;
            this.btnMachineInfo.Click += new System.EventHandler(this.btnMachineInfo_Click);
            // 
            // btnExecuteEOD
            // 
            resources.ApplyResources(this.btnExecuteEOD, "btnExecuteEOD");
            this.btnExecuteEOD.Name = "btnExecuteEOD";
            this.btnExecuteEOD.UseVisualStyleBackColor = true;
            this.btnExecuteEOD.Click += new System.EventHandler(this.btnNextShift_Click);
            // 
            // btnCoinAcceptor
            // 
            resources.ApplyResources(this.btnCoinAcceptor, "btnCoinAcceptor");
            this.btnCoinAcceptor.Name = "btnCoinAcceptor";
            this.btnCoinAcceptor.UseVisualStyleBackColor = true;
            this.btnCoinAcceptor.Click += new System.EventHandler(this.btnCoinAcceptor_Click);
            // 
            // labelAccountDay
            // 
            resources.ApplyResources(this.labelAccountDay, "labelAccountDay");
            this.labelAccountDay.ForeColor = System.Drawing.Color.Black;
            this.labelAccountDay.Name = "labelAccountDay";
            // 
            // labelAccountDate
            // 
            resources.ApplyResources(this.labelAccountDate, "labelAccountDate");
            this.labelAccountDate.Name = "labelAccountDate";
            // 
            // panelPromo
            // 
            resources.ApplyResources(this.panelPromo, "panelPromo");
            this.panelPromo.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panelPromo.Controls.Add(this.btnPromoEnable);
            this.panelPromo.Controls.Add(this.labelPromo);
            this.panelPromo.Controls.Add(this.labelPromoCountdown);
            this.panelPromo.Controls.Add(this.btnPromoDisable);
            this.panelPromo.Controls.Add(this.comboPromoCountdown);
            this.panelPromo.Name = "panelPromo";
            // 
            // labelPromo
            // 
            resources.ApplyResources(this.labelPromo, "labelPromo");
            this.labelPromo.Name = "labelPromo";
            // 
            // Service
            // 
            resources.ApplyResources(this.Service, "Service");
            this.Service.Name = "Service";
            // 
            // AtmVersion
            // 
            resources.ApplyResources(this.AtmVersion, "AtmVersion");
            this.AtmVersion.Name = "AtmVersion";
            // 
            // WebVersion
            // 
            resources.ApplyResources(this.WebVersion, "WebVersion");
            this.WebVersion.Name = "WebVersion";
            // 
            // LocalServer
            // 
            resources.ApplyResources(this.LocalServer, "LocalServer");
            this.LocalServer.Name = "LocalServer";
            // 
            // IO
            // 
            resources.ApplyResources(this.IO, "IO");
            this.IO.Name = "IO";
            // 
            // IoVersion
            // 
            resources.ApplyResources(this.IoVersion, "IoVersion");
            this.IoVersion.Name = "IoVersion";
            // 
            // IoProduct
            // 
            resources.ApplyResources(this.IoProduct, "IoProduct");
            this.IoProduct.Name = "IoProduct";
            // 
            // UpperDoor
            // 
            resources.ApplyResources(this.UpperDoor, "UpperDoor");
            this.UpperDoor.Name = "UpperDoor";
            // 
            // LowerDoor
            // 
            resources.ApplyResources(this.LowerDoor, "LowerDoor");
            this.LowerDoor.Name = "LowerDoor";
            // 
            // BillAcceptor
            // 
            resources.ApplyResources(this.BillAcceptor, "BillAcceptor");
            this.BillAcceptor.Name = "BillAcceptor";
            // 
            // BillAcceptorVersion
            // 
            resources.ApplyResources(this.BillAcceptorVersion, "BillAcceptorVersion");
            this.BillAcceptorVersion.Name = "BillAcceptorVersion";
            // 
            // BillLevel
            // 
            resources.ApplyResources(this.BillLevel, "BillLevel");
            this.BillLevel.Name = "BillLevel";
            // 
            // BillDoor
            // 
            resources.ApplyResources(this.BillDoor, "BillDoor");
            this.BillDoor.Name = "BillDoor";
            // 
            // CoinAcceptor
            // 
            resources.ApplyResources(this.CoinAcceptor, "CoinAcceptor");
            this.CoinAcceptor.Name = "CoinAcceptor";
            // 
            // CoinAcceptorType
            // 
            resources.ApplyResources(this.CoinAcceptorType, "CoinAcceptorType");
            this.CoinAcceptorType.Name = "CoinAcceptorType";
            // 
            // CoinLevel
            // 
            resources.ApplyResources(this.CoinLevel, "CoinLevel");
            this.CoinLevel.Name = "CoinLevel";
            // 
            // CoinTokenBoxes
            // 
            resources.ApplyResources(this.CoinTokenBoxes, "CoinTokenBoxes");
            this.CoinTokenBoxes.Name = "CoinTokenBoxes";
            // 
            // TokenAcceptor
            // 
            resources.ApplyResources(this.TokenAcceptor, "TokenAcceptor");
            this.TokenAcceptor.Name = "TokenAcceptor";
            // 
            // Hopper
            // 
            resources.ApplyResources(this.Hopper, "Hopper");
            this.Hopper.Name = "Hopper";
            // 
            // TokenLevel
            // 
            resources.ApplyResources(this.TokenLevel, "TokenLevel");
            this.TokenLevel.Name = "TokenLevel";
            // 
            // ServiceButton
            // 
            resources.ApplyResources(this.ServiceButton, "ServiceButton");
            this.ServiceButton.Name = "ServiceButton";
            // 
            // CardReader
            // 
            resources.ApplyResources(this.CardReader, "CardReader");
            this.CardReader.Name = "CardReader";
            // 
            // Camera
            // 
            resources.ApplyResources(this.Camera, "Camera");
            this.Camera.Name = "Camera";
            // 
            // Printer
            // 
            resources.ApplyResources(this.Printer, "Printer");
            this.Printer.Name = "Printer";
            // 
            // Paper
            // 
            resources.ApplyResources(this.Paper, "Paper");
            this.Paper.Name = "Paper";
            // 
            // Cabinet
            // 
            resources.ApplyResources(this.Cabinet, "Cabinet");
            this.Cabinet.Name = "Cabinet";
            // 
            // TokenType
            // 
            resources.ApplyResources(this.TokenType, "TokenType");
            this.TokenType.Name = "TokenType";
            // 
            // SettingHome
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPromo);
            this.Controls.Add(this.labelAccountDay);
            this.Controls.Add(this.labelAccountDate);
            this.Controls.Add(this.dataGridViewVertical);
            this.Controls.Add(this.dataGridViewOriginal);
            this.Controls.Add(this.groupBoxAmount);
            this.Controls.Add(this.btnCoinAcceptor);
            this.Controls.Add(this.btnServiceStart);
            this.Controls.Add(this.btnServiceStop);
            this.Controls.Add(this.btnEmptyCoin);
            this.Controls.Add(this.btnEmptyBill);
            this.Controls.Add(this.btnMachineInfo);
            this.Controls.Add(this.btnEodHistory);
            this.Controls.Add(this.btnExecuteEOD);
            this.Controls.Add(this.btnNextShift);
            this.Controls.Add(this.btnTokenJam);
            this.Controls.Add(this.btnGiftLog);
            this.Controls.Add(this.btnExchangeLog);
            this.Controls.Add(this.btnEmptyToken);
            this.Controls.Add(this.btnAddToken);
            this.Name = "SettingHome";
            this.VisibleChanged += new System.EventHandler(this.SettingHome_VisibleChanged);
            this.Controls.SetChildIndex(this.btnShutDown, 0);
            this.Controls.SetChildIndex(this.btnAddToken, 0);
            this.Controls.SetChildIndex(this.btnEmptyToken, 0);
            this.Controls.SetChildIndex(this.btnExchangeLog, 0);
            this.Controls.SetChildIndex(this.btnGiftLog, 0);
            this.Controls.SetChildIndex(this.btnTokenJam, 0);
            this.Controls.SetChildIndex(this.btnNextShift, 0);
            this.Controls.SetChildIndex(this.btnExecuteEOD, 0);
            this.Controls.SetChildIndex(this.btnEodHistory, 0);
            this.Controls.SetChildIndex(this.btnMachineInfo, 0);
            this.Controls.SetChildIndex(this.btnEmptyBill, 0);
            this.Controls.SetChildIndex(this.btnEmptyCoin, 0);
            this.Controls.SetChildIndex(this.btnServiceStop, 0);
            this.Controls.SetChildIndex(this.btnServiceStart, 0);
            this.Controls.SetChildIndex(this.btnCoinAcceptor, 0);
            this.Controls.SetChildIndex(this.groupBoxAmount, 0);
            this.Controls.SetChildIndex(this.dataGridViewOriginal, 0);
            this.Controls.SetChildIndex(this.dataGridViewVertical, 0);
            this.Controls.SetChildIndex(this.labelAccountDate, 0);
            this.Controls.SetChildIndex(this.labelAccountDay, 0);
            this.Controls.SetChildIndex(this.panelPromo, 0);
            this.Controls.SetChildIndex(this.btnCloseATM, 0);
            this.Controls.SetChildIndex(this.btnRestartATM, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.StatusBanner, 0);
            this.groupBoxAmount.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewOriginal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVertical)).EndInit();
            this.panelPromo.ResumeLayout(false);
            this.panelPromo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Button btnAddToken;
        public System.Windows.Forms.Button btnEmptyToken;
        public System.Windows.Forms.Button btnExchangeLog;
        public System.Windows.Forms.Button btnGiftLog;
        public System.Windows.Forms.Button btnTokenJam;
        public System.Windows.Forms.Button btnEmptyBill;
        public System.Windows.Forms.Button btnEmptyCoin;
        public System.Windows.Forms.Button btnServiceStop;
        public System.Windows.Forms.Button btnServiceStart;
        private System.Windows.Forms.GroupBox groupBoxAmount;
        private System.Windows.Forms.Label labelCoinLevel;
        private System.Windows.Forms.Label labelBillLevel;
        private System.Windows.Forms.Label labelTokenLevel;
        private System.Windows.Forms.Label labelCoin;
        private System.Windows.Forms.Label labelNote;
        private System.Windows.Forms.Label labelHopper;
        public System.Windows.Forms.Button btnNextShift;
        public System.Windows.Forms.Button btnPromoDisable;
        public System.Windows.Forms.Button btnPromoEnable;
        private System.Windows.Forms.ComboBox comboPromoCountdown;
        private System.Windows.Forms.Label labelPromoCountdown;
        public System.Windows.Forms.Button btnEodHistory;
        public System.Windows.Forms.Button btnMachineInfo;
        private System.Windows.Forms.DataGridView dataGridViewVertical;
        internal System.Windows.Forms.DataGridView dataGridViewOriginal;
        public System.Windows.Forms.Button btnExecuteEOD;
        public System.Windows.Forms.Button btnCoinAcceptor;
        private System.Windows.Forms.Label labelAccountDay;
        private System.Windows.Forms.Label labelAccountDate;
        private System.Windows.Forms.Panel panelPromo;
        private System.Windows.Forms.Label labelPromo;
        private System.Windows.Forms.DataGridViewTextBoxColumn MonitoringItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.DataGridViewTextBoxColumn Service;
        private System.Windows.Forms.DataGridViewTextBoxColumn AtmVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn WebVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn LocalServer;
        private System.Windows.Forms.DataGridViewTextBoxColumn IO;
        private System.Windows.Forms.DataGridViewTextBoxColumn IoVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn IoProduct;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpperDoor;
        private System.Windows.Forms.DataGridViewTextBoxColumn LowerDoor;
        private System.Windows.Forms.DataGridViewTextBoxColumn BillAcceptor;
        private System.Windows.Forms.DataGridViewTextBoxColumn BillAcceptorVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn BillLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn BillDoor;
        private System.Windows.Forms.DataGridViewTextBoxColumn CoinAcceptor;
        private System.Windows.Forms.DataGridViewTextBoxColumn CoinAcceptorType;
        private System.Windows.Forms.DataGridViewTextBoxColumn CoinLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn CoinTokenBoxes;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokenAcceptor;
        private System.Windows.Forms.DataGridViewTextBoxColumn Hopper;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokenLevel;
        private System.Windows.Forms.DataGridViewTextBoxColumn ServiceButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn CardReader;
        private System.Windows.Forms.DataGridViewTextBoxColumn Camera;
        private System.Windows.Forms.DataGridViewTextBoxColumn Printer;
        private System.Windows.Forms.DataGridViewTextBoxColumn Paper;
        private System.Windows.Forms.DataGridViewTextBoxColumn Cabinet;
        private System.Windows.Forms.DataGridViewTextBoxColumn TokenType;
    }
}
