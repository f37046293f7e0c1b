namespace ATM.OtherForm
{
    partial class ShiftForm
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// clean up.
        /// </summary>
        /// <param name="disposing">if 托管 resource should dispose is true；otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShiftForm));
            this.labelAccountDate = new System.Windows.Forms.Label();
            this.labelShift = new System.Windows.Forms.Label();
            this.labelAccountDay = new System.Windows.Forms.Label();
            this.labelShiftTitle = new System.Windows.Forms.Label();
            this.btnNextShift = new System.Windows.Forms.Button();
            this.labelToken = new System.Windows.Forms.Label();
            this.labelTokenLevel = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageShiftData = new System.Windows.Forms.TabPage();
            this.txtShiftInfo = new System.Windows.Forms.TextBox();
            this.labelShiftTokenSetting = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtShiftCashInfo = new System.Windows.Forms.TextBox();
            this.tabPageEOD = new System.Windows.Forms.TabPage();
            this.txtEodInfo = new System.Windows.Forms.TextBox();
            this.labelEodTokenSetting = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtEodCashInfo = new System.Windows.Forms.TextBox();
            this.btnEOD = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPageShiftData.SuspendLayout();
            this.tabPageEOD.SuspendLayout();
            this.SuspendLayout();
            // 
            // StatusBanner
            // 
            this.StatusBanner.Title = "交班";
            // 
            // labelAccountDate
            // 
            resources.ApplyResources(this.labelAccountDate, "labelAccountDate");
            this.labelAccountDate.Name = "labelAccountDate";
            // 
            // labelShift
            // 
            resources.ApplyResources(this.labelShift, "labelShift");
            this.labelShift.Name = "labelShift";
            // 
            // labelAccountDay
            // 
            resources.ApplyResources(this.labelAccountDay, "labelAccountDay");
            this.labelAccountDay.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(14)))), ((int)(((byte)(110)))), ((int)(((byte)(184)))));
            this.labelAccountDay.Name = "labelAccountDay";
            // 
            // labelShiftTitle
            // 
            resources.ApplyResources(this.labelShiftTitle, "labelShiftTitle");
            this.labelShiftTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(14)))), ((int)(((byte)(110)))), ((int)(((byte)(184)))));
            this.labelShiftTitle.Name = "labelShiftTitle";
            // 
            // btnNextShift
            // 
            resources.ApplyResources(this.btnNextShift, "btnNextShift");
            this.btnNextShift.Name = "btnNextShift";
            this.btnNextShift.UseVisualStyleBackColor = true;
            this.btnNextShift.Click += new System.EventHandler(this.btnNextShift_Click);
            // 
            // labelToken
            // 
            resources.ApplyResources(this.labelToken, "labelToken");
            this.labelToken.Name = "labelToken";
            // 
            // labelTokenLevel
            // 
            resources.ApplyResources(this.labelTokenLevel, "labelTokenLevel");
            this.labelTokenLevel.Name = "labelTokenLevel";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageShiftData);
            this.tabControl1.Controls.Add(this.tabPageEOD);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPageShiftData
            // 
            resources.ApplyResources(this.tabPageShiftData, "tabPageShiftData");
            this.tabPageShiftData.Controls.Add(this.txtShiftInfo);
            this.tabPageShiftData.Controls.Add(this.labelShiftTokenSetting);
            this.tabPageShiftData.Controls.Add(this.label5);
            this.tabPageShiftData.Controls.Add(this.label4);
            this.tabPageShiftData.Controls.Add(this.txtShiftCashInfo);
            this.tabPageShiftData.Name = "tabPageShiftData";
            this.tabPageShiftData.UseVisualStyleBackColor = true;
            // 
            // txtShiftInfo
            // 
            resources.ApplyResources(this.txtShiftInfo, "txtShiftInfo");
            this.txtShiftInfo.Name = "txtShiftInfo";
            this.txtShiftInfo.ReadOnly = true;
            // 
            // labelShiftTokenSetting
            // 
            resources.ApplyResources(this.labelShiftTokenSetting, "labelShiftTokenSetting");
            this.labelShiftTokenSetting.Name = "labelShiftTokenSetting";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtShiftCashInfo
            // 
            resources.ApplyResources(this.txtShiftCashInfo, "txtShiftCashInfo");
            this.txtShiftCashInfo.Name = "txtShiftCashInfo";
            this.txtShiftCashInfo.ReadOnly = true;
            // 
            // tabPageEOD
            // 
            resources.ApplyResources(this.tabPageEOD, "tabPageEOD");
            this.tabPageEOD.Controls.Add(this.txtEodInfo);
            this.tabPageEOD.Controls.Add(this.labelEodTokenSetting);
            this.tabPageEOD.Controls.Add(this.label7);
            this.tabPageEOD.Controls.Add(this.label8);
            this.tabPageEOD.Controls.Add(this.txtEodCashInfo);
            this.tabPageEOD.Name = "tabPageEOD";
            this.tabPageEOD.UseVisualStyleBackColor = true;
            // 
            // txtEodInfo
            // 
            resources.ApplyResources(this.txtEodInfo, "txtEodInfo");
            this.txtEodInfo.Name = "txtEodInfo";
            this.txtEodInfo.ReadOnly = true;
            // 
            // labelEodTokenSetting
            // 
            resources.ApplyResources(this.labelEodTokenSetting, "labelEodTokenSetting");
            this.labelEodTokenSetting.Name = "labelEodTokenSetting";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // txtEodCashInfo
            // 
            resources.ApplyResources(this.txtEodCashInfo, "txtEodCashInfo");
            this.txtEodCashInfo.Name = "txtEodCashInfo";
            this.txtEodCashInfo.ReadOnly = true;
            // 
            // btnEOD
            // 
            resources.ApplyResources(this.btnEOD, "btnEOD");
            this.btnEOD.Name = "btnEOD";
            this.btnEOD.UseVisualStyleBackColor = true;
            this.btnEOD.Click += new System.EventHandler(this.btnEOD_Click);
            // 
            // ShiftForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnNextShift);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnEOD);
            this.Controls.Add(this.labelTokenLevel);
            this.Controls.Add(this.labelShiftTitle);
            this.Controls.Add(this.labelAccountDay);
            this.Controls.Add(this.labelToken);
            this.Controls.Add(this.labelShift);
            this.Controls.Add(this.labelAccountDate);
            this.Name = "ShiftForm";
            this.Controls.SetChildIndex(this.btnShutDown, 0);
            this.Controls.SetChildIndex(this.labelAccountDate, 0);
            this.Controls.SetChildIndex(this.labelShift, 0);
            this.Controls.SetChildIndex(this.labelToken, 0);
            this.Controls.SetChildIndex(this.labelAccountDay, 0);
            this.Controls.SetChildIndex(this.labelShiftTitle, 0);
            this.Controls.SetChildIndex(this.labelTokenLevel, 0);
            this.Controls.SetChildIndex(this.btnEOD, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.Controls.SetChildIndex(this.btnNextShift, 0);
            this.Controls.SetChildIndex(this.btnCloseATM, 0);
            this.Controls.SetChildIndex(this.btnRestartATM, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.StatusBanner, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabPageShiftData.ResumeLayout(false);
            this.tabPageShiftData.PerformLayout();
            this.tabPageEOD.ResumeLayout(false);
            this.tabPageEOD.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelAccountDate;
        private System.Windows.Forms.Label labelShift;
        private System.Windows.Forms.Label labelAccountDay;
        private System.Windows.Forms.Label labelShiftTitle;
        private System.Windows.Forms.Button btnNextShift;
        private System.Windows.Forms.Label labelToken;
        private System.Windows.Forms.Label labelTokenLevel;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageShiftData;
        private System.Windows.Forms.TabPage tabPageEOD;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtEodCashInfo;
        private System.Windows.Forms.Label labelEodTokenSetting;
        private System.Windows.Forms.TextBox txtShiftInfo;
        private System.Windows.Forms.TextBox txtEodInfo;
        private System.Windows.Forms.Button btnEOD;
        private System.Windows.Forms.Label labelShiftTokenSetting;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtShiftCashInfo;
    }
}
