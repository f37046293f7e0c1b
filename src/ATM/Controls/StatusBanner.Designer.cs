namespace ATM
{
    partial class StatusBanner
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 組件設計工具產生的程式碼

        /// <summary> 
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBanner));
            this.pictureServer = new System.Windows.Forms.PictureBox();
            this.pictureToken = new System.Windows.Forms.PictureBox();
            this.pictureCash = new System.Windows.Forms.PictureBox();
            this.pictureSensor = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.pictureSensorError = new System.Windows.Forms.PictureBox();
            this.pictureCashError = new System.Windows.Forms.PictureBox();
            this.pictureTokenError = new System.Windows.Forms.PictureBox();
            this.pictureServerError = new System.Windows.Forms.PictureBox();
            this.pictureSensorOK = new System.Windows.Forms.PictureBox();
            this.pictureCashOK = new System.Windows.Forms.PictureBox();
            this.pictureTokenOK = new System.Windows.Forms.PictureBox();
            this.pictureServerOK = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureToken)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCash)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensorError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCashError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTokenError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureServerError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensorOK)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCashOK)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTokenOK)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureServerOK)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureServer
            // 
            this.pictureServer.Image = ((System.Drawing.Image)(resources.GetObject("pictureServer.Image")));
            this.pictureServer.Location = new System.Drawing.Point(1510, 8);
            this.pictureServer.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureServer.Name = "pictureServer";
            this.pictureServer.Padding = new System.Windows.Forms.Padding(17, 0, 17, 0);
            this.pictureServer.Size = new System.Drawing.Size(80, 80);
            this.pictureServer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureServer.TabIndex = 4;
            this.pictureServer.TabStop = false;
            // 
            // pictureToken
            // 
            this.pictureToken.Image = ((System.Drawing.Image)(resources.GetObject("pictureToken.Image")));
            this.pictureToken.Location = new System.Drawing.Point(1610, 8);
            this.pictureToken.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureToken.Name = "pictureToken";
            this.pictureToken.Size = new System.Drawing.Size(80, 80);
            this.pictureToken.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureToken.TabIndex = 5;
            this.pictureToken.TabStop = false;
            // 
            // pictureCash
            // 
            this.pictureCash.Image = ((System.Drawing.Image)(resources.GetObject("pictureCash.Image")));
            this.pictureCash.Location = new System.Drawing.Point(1710, 8);
            this.pictureCash.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureCash.Name = "pictureCash";
            this.pictureCash.Size = new System.Drawing.Size(80, 80);
            this.pictureCash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureCash.TabIndex = 6;
            this.pictureCash.TabStop = false;
            // 
            // pictureSensor
            // 
            this.pictureSensor.ErrorImage = null;
            this.pictureSensor.Image = ((System.Drawing.Image)(resources.GetObject("pictureSensor.Image")));
            this.pictureSensor.InitialImage = null;
            this.pictureSensor.Location = new System.Drawing.Point(1810, 8);
            this.pictureSensor.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureSensor.Name = "pictureSensor";
            this.pictureSensor.Size = new System.Drawing.Size(80, 80);
            this.pictureSensor.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureSensor.TabIndex = 7;
            this.pictureSensor.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("微軟正黑體", 36F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(23, 18);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(123, 61);
            this.labelTitle.TabIndex = 8;
            this.labelTitle.Text = "頁面";
            // 
            // pictureSensorError
            // 
            this.pictureSensorError.ErrorImage = null;
            this.pictureSensorError.Image = ((System.Drawing.Image)(resources.GetObject("pictureSensorError.Image")));
            this.pictureSensorError.InitialImage = null;
            this.pictureSensorError.Location = new System.Drawing.Point(870, 8);
            this.pictureSensorError.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureSensorError.Name = "pictureSensorError";
            this.pictureSensorError.Size = new System.Drawing.Size(80, 80);
            this.pictureSensorError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureSensorError.TabIndex = 7;
            this.pictureSensorError.TabStop = false;
            this.pictureSensorError.Visible = false;
            // 
            // pictureCashError
            // 
            this.pictureCashError.Image = ((System.Drawing.Image)(resources.GetObject("pictureCashError.Image")));
            this.pictureCashError.Location = new System.Drawing.Point(770, 8);
            this.pictureCashError.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureCashError.Name = "pictureCashError";
            this.pictureCashError.Size = new System.Drawing.Size(80, 80);
            this.pictureCashError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureCashError.TabIndex = 6;
            this.pictureCashError.TabStop = false;
            this.pictureCashError.Visible = false;
            // 
            // pictureTokenError
            // 
            this.pictureTokenError.Image = ((System.Drawing.Image)(resources.GetObject("pictureTokenError.Image")));
            this.pictureTokenError.Location = new System.Drawing.Point(670, 8);
            this.pictureTokenError.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureTokenError.Name = "pictureTokenError";
            this.pictureTokenError.Size = new System.Drawing.Size(80, 80);
            this.pictureTokenError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureTokenError.TabIndex = 5;
            this.pictureTokenError.TabStop = false;
            this.pictureTokenError.Visible = false;
            // 
            // pictureServerError
            // 
            this.pictureServerError.Image = ((System.Drawing.Image)(resources.GetObject("pictureServerError.Image")));
            this.pictureServerError.Location = new System.Drawing.Point(570, 8);
            this.pictureServerError.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureServerError.Name = "pictureServerError";
            this.pictureServerError.Padding = new System.Windows.Forms.Padding(17, 0, 17, 0);
            this.pictureServerError.Size = new System.Drawing.Size(80, 80);
            this.pictureServerError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureServerError.TabIndex = 4;
            this.pictureServerError.TabStop = false;
            this.pictureServerError.Visible = false;
            // 
            // pictureSensorOK
            // 
            this.pictureSensorOK.ErrorImage = null;
            this.pictureSensorOK.Image = ((System.Drawing.Image)(resources.GetObject("pictureSensorOK.Image")));
            this.pictureSensorOK.InitialImage = null;
            this.pictureSensorOK.Location = new System.Drawing.Point(1349, 8);
            this.pictureSensorOK.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureSensorOK.Name = "pictureSensorOK";
            this.pictureSensorOK.Size = new System.Drawing.Size(80, 80);
            this.pictureSensorOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureSensorOK.TabIndex = 7;
            this.pictureSensorOK.TabStop = false;
            this.pictureSensorOK.Visible = false;
            // 
            // pictureCashOK
            // 
            this.pictureCashOK.Image = ((System.Drawing.Image)(resources.GetObject("pictureCashOK.Image")));
            this.pictureCashOK.Location = new System.Drawing.Point(1249, 8);
            this.pictureCashOK.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureCashOK.Name = "pictureCashOK";
            this.pictureCashOK.Size = new System.Drawing.Size(80, 80);
            this.pictureCashOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureCashOK.TabIndex = 6;
            this.pictureCashOK.TabStop = false;
            this.pictureCashOK.Visible = false;
            // 
            // pictureTokenOK
            // 
            this.pictureTokenOK.Image = ((System.Drawing.Image)(resources.GetObject("pictureTokenOK.Image")));
            this.pictureTokenOK.Location = new System.Drawing.Point(1149, 8);
            this.pictureTokenOK.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureTokenOK.Name = "pictureTokenOK";
            this.pictureTokenOK.Size = new System.Drawing.Size(80, 80);
            this.pictureTokenOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureTokenOK.TabIndex = 5;
            this.pictureTokenOK.TabStop = false;
            this.pictureTokenOK.Visible = false;
            // 
            // pictureServerOK
            // 
            this.pictureServerOK.Image = ((System.Drawing.Image)(resources.GetObject("pictureServerOK.Image")));
            this.pictureServerOK.Location = new System.Drawing.Point(1049, 8);
            this.pictureServerOK.Margin = new System.Windows.Forms.Padding(10, 20, 10, 20);
            this.pictureServerOK.Name = "pictureServerOK";
            this.pictureServerOK.Padding = new System.Windows.Forms.Padding(17, 0, 17, 0);
            this.pictureServerOK.Size = new System.Drawing.Size(80, 80);
            this.pictureServerOK.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureServerOK.TabIndex = 4;
            this.pictureServerOK.TabStop = false;
            this.pictureServerOK.Visible = false;
            // 
            // StatusBanner
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(14)))), ((int)(((byte)(110)))), ((int)(((byte)(184)))));
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pictureServerOK);
            this.Controls.Add(this.pictureServerError);
            this.Controls.Add(this.pictureServer);
            this.Controls.Add(this.pictureTokenOK);
            this.Controls.Add(this.pictureTokenError);
            this.Controls.Add(this.pictureCashOK);
            this.Controls.Add(this.pictureCashError);
            this.Controls.Add(this.pictureSensorOK);
            this.Controls.Add(this.pictureToken);
            this.Controls.Add(this.pictureSensorError);
            this.Controls.Add(this.pictureCash);
            this.Controls.Add(this.pictureSensor);
            this.Font = new System.Drawing.Font("微軟正黑體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Margin = new System.Windows.Forms.Padding(20, 10, 20, 10);
            this.Name = "StatusBanner";
            this.Padding = new System.Windows.Forms.Padding(20, 0, 20, 0);
            this.Size = new System.Drawing.Size(1920, 100);
            ((System.ComponentModel.ISupportInitialize)(this.pictureServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureToken)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCash)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensorError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCashError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTokenError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureServerError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureSensorOK)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCashOK)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureTokenOK)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureServerOK)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureServer;
        private System.Windows.Forms.PictureBox pictureToken;
        private System.Windows.Forms.PictureBox pictureCash;
        private System.Windows.Forms.PictureBox pictureSensor;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.PictureBox pictureSensorError;
        private System.Windows.Forms.PictureBox pictureCashError;
        private System.Windows.Forms.PictureBox pictureTokenError;
        private System.Windows.Forms.PictureBox pictureServerError;
        private System.Windows.Forms.PictureBox pictureSensorOK;
        private System.Windows.Forms.PictureBox pictureCashOK;
        private System.Windows.Forms.PictureBox pictureTokenOK;
        private System.Windows.Forms.PictureBox pictureServerOK;
    }
}
