namespace ATM.OtherForm
{
    partial class GiftLogForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GiftLogForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.LogDataView = new System.Windows.Forms.DataGridView();
            this.ColumnCardSerno = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnSerialNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnGiftNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnGiftTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnConfirmedAt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.LogDataView)).BeginInit();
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
            this.StatusBanner.Title = "Raffle History";
            // 
            // btnRestartATM
            // 
            resources.ApplyResources(this.btnRestartATM, "btnRestartATM");
            // 
            // LogDataView
            // 
            this.LogDataView.AllowUserToAddRows = false;
            this.LogDataView.AllowUserToDeleteRows = false;
            this.LogDataView.AllowUserToResizeColumns = false;
            this.LogDataView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Empty;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("微軟正黑體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LogDataView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.LogDataView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.Silver;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微軟正黑體", 12F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.LogDataView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.LogDataView, "LogDataView");
            this.LogDataView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.LogDataView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCardSerno,
            this.ColumnSerialNumber,
            this.ColumnGiftNumber,
            this.ColumnGiftTitle,
            this.ColumnConfirmedAt});
            this.LogDataView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.LogDataView.EnableHeadersVisualStyles = false;
            this.LogDataView.Name = "LogDataView";
            this.LogDataView.RowHeadersVisible = false;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("微軟正黑體", 12F);
            this.LogDataView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.LogDataView.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.LogDataView.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LogDataView.RowTemplate.Height = 50;
            this.LogDataView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // ColumnCardSerno
            // 
            resources.ApplyResources(this.ColumnCardSerno, "ColumnCardSerno");
            this.ColumnCardSerno.Name = "ColumnCardSerno";
            // 
            // ColumnSerialNumber
            // 
            resources.ApplyResources(this.ColumnSerialNumber, "ColumnSerialNumber");
            this.ColumnSerialNumber.Name = "ColumnSerialNumber";
            // 
            // ColumnGiftNumber
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColumnGiftNumber.DefaultCellStyle = dataGridViewCellStyle4;
            this.ColumnGiftNumber.FillWeight = 60F;
            resources.ApplyResources(this.ColumnGiftNumber, "ColumnGiftNumber");
            this.ColumnGiftNumber.Name = "ColumnGiftNumber";
            // 
            // ColumnGiftTitle
            // 
            resources.ApplyResources(this.ColumnGiftTitle, "ColumnGiftTitle");
            this.ColumnGiftTitle.Name = "ColumnGiftTitle";
            // 
            // ColumnConfirmedAt
            // 
            dataGridViewCellStyle5.Format = "F";
            dataGridViewCellStyle5.NullValue = null;
            this.ColumnConfirmedAt.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.ColumnConfirmedAt, "ColumnConfirmedAt");
            this.ColumnConfirmedAt.Name = "ColumnConfirmedAt";
            // 
            // GiftLogForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LogDataView);
            this.Name = "GiftLogForm";
            this.Controls.SetChildIndex(this.btnShutDown, 0);
            this.Controls.SetChildIndex(this.btnCloseATM, 0);
            this.Controls.SetChildIndex(this.btnRestartATM, 0);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.StatusBanner, 0);
            this.Controls.SetChildIndex(this.LogDataView, 0);
            ((System.ComponentModel.ISupportInitialize)(this.LogDataView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.DataGridView LogDataView;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCardSerno;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnSerialNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnGiftNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnGiftTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnConfirmedAt;

        #endregion
    }
}
