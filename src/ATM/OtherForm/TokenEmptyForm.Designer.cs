namespace ATM.OtherForm
{
    partial class TokenEmptyForm
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TokenEmptyForm));
            this.btnEmpty = new System.Windows.Forms.Button();
            this.btnRetry = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.labelSeparatorLine = new System.Windows.Forms.Label();
            this.labelEmptyHopper = new System.Windows.Forms.Label();
            this.labelRemain = new System.Windows.Forms.Label();
            this.labelRemainingTokens = new System.Windows.Forms.Label();
            this.labelSent = new System.Windows.Forms.Label();
            this.labelDispensedTokens = new System.Windows.Forms.Label();
            this.labelTotal = new System.Windows.Forms.Label();
            this.labelTokenLevel = new System.Windows.Forms.Label();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.pictureLoading = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusBanner
            // 
            this.StatusBanner.Title = "TokenEmptyForm";
            // 
            // btnEmpty
            // 
            resources.ApplyResources(this.btnEmpty, "btnEmpty");
            this.btnEmpty.Name = "btnEmpty";
            this.btnEmpty.UseVisualStyleBackColor = true;
            this.btnEmpty.Click += new System.EventHandler(this.btnEmpty_Click);
            // 
            // btnRetry
            // 
            resources.ApplyResources(this.btnRetry, "btnRetry");
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.UseVisualStyleBackColor = true;
            this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labelSeparatorLine
            // 
            this.labelSeparatorLine.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelSeparatorLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelSeparatorLine, "labelSeparatorLine");
            this.labelSeparatorLine.Name = "labelSeparatorLine";
            // 
            // labelEmptyHopper
            // 
            resources.ApplyResources(this.labelEmptyHopper, "labelEmptyHopper");
            this.labelEmptyHopper.Name = "labelEmptyHopper";
            this.labelEmptyHopper.Tag = "message";
            // 
            // labelRemain
            // 
            resources.ApplyResources(this.labelRemain, "labelRemain");
            this.labelRemain.Name = "labelRemain";
            this.labelRemain.Tag = "message";
            // 
            // labelRemainingTokens
            // 
            resources.ApplyResources(this.labelRemainingTokens, "labelRemainingTokens");
            this.labelRemainingTokens.Name = "labelRemainingTokens";
            this.labelRemainingTokens.Tag = "message";
            // 
            // labelSent
            // 
            resources.ApplyResources(this.labelSent, "labelSent");
            this.labelSent.Name = "labelSent";
            this.labelSent.Tag = "message";
            // 
            // labelDispensedTokens
            // 
            resources.ApplyResources(this.labelDispensedTokens, "labelDispensedTokens");
            this.labelDispensedTokens.Name = "labelDispensedTokens";
            this.labelDispensedTokens.Tag = "message";
            // 
            // labelTotal
            // 
            resources.ApplyResources(this.labelTotal, "labelTotal");
            this.labelTotal.Name = "labelTotal";
            this.labelTotal.Tag = "message";
            // 
            // labelTokenLevel
            // 
            resources.ApplyResources(this.labelTokenLevel, "labelTokenLevel");
            this.labelTokenLevel.Name = "labelTokenLevel";
            this.labelTokenLevel.Tag = "message";
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnEmpty);
            this.panelButtons.Controls.Add(this.btnRetry);
            this.panelButtons.Controls.Add(this.btnOK);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // pictureLoading
            // 
            resources.ApplyResources(this.pictureLoading, "pictureLoading");
            this.pictureLoading.Image = global::ATM.Properties.Resources.loading4;
            this.pictureLoading.Name = "pictureLoading";
            this.pictureLoading.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Firebrick;
            this.label1.Name = "label1";
            this.label1.Tag = "message";
            // 
            // TokenEmptyForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureLoading);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.labelSeparatorLine);
            this.Controls.Add(this.labelEmptyHopper);
            this.Controls.Add(this.labelRemain);
            this.Controls.Add(this.labelRemainingTokens);
            this.Controls.Add(this.labelSent);
            this.Controls.Add(this.labelDispensedTokens);
            this.Controls.Add(this.labelTotal);
            this.Controls.Add(this.labelTokenLevel);
            this.Name = "TokenEmptyForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TokenEmptyForm_FormClosing);
            this.Controls.SetChildIndex(this.btnShutDown, 0);
            this.Controls.SetChildIndex(this.labelTokenLevel, 0);
            this.Controls.SetChildIndex(this.labelTotal, 0);
            this.Controls.SetChildIndex(this.labelDispensedTokens, 0);
            this.Controls.SetChildIndex(this.labelSent, 0);
            this.Controls.SetChildIndex(this.labelRemainingTokens, 0);
            this.Controls.SetChildIndex(this.labelRemain, 0);
            this.Controls.SetChildIndex(this.labelEmptyHopper, 0);
            this.Controls.SetChildIndex(this.labelSeparatorLine, 0);
            this.Controls.SetChildIndex(this.panelButtons, 0);
            this.Controls.SetChildIndex(this.pictureLoading, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.btnCloseATM, 0);
            this.Controls.SetChildIndex(this.btnRestartATM, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.StatusBanner, 0);
            this.panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button btnEmpty;
        private System.Windows.Forms.Button btnRetry;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label labelSeparatorLine;
        private System.Windows.Forms.Label labelEmptyHopper;
        private System.Windows.Forms.Label labelRemain;
        private System.Windows.Forms.Label labelRemainingTokens;
        private System.Windows.Forms.Label labelSent;
        private System.Windows.Forms.Label labelDispensedTokens;
        private System.Windows.Forms.Label labelTotal;
        private System.Windows.Forms.Label labelTokenLevel;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.PictureBox pictureLoading;
        private System.Windows.Forms.Label label1;
    }
}
