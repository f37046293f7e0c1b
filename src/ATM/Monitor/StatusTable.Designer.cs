using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ATM.Monitor
{
    public class StatusTable : UserControlATM
    {
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中的任何資源清理。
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

        #region Windows Form 設計工具產生的程式碼

        /// <summary> 
        /// 此為設計工具支援所需的方法 - 不要使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.StatusDataView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.StatusDataView)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusDataView
            // 
            this.StatusDataView.AllowUserToAddRows = false;
            this.StatusDataView.AllowUserToDeleteRows = false;
            this.StatusDataView.AllowUserToResizeColumns = false;
            this.StatusDataView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.LightGray;
            this.StatusDataView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.StatusDataView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.StatusDataView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.StatusDataView.ColumnHeadersVisible = false;
            this.StatusDataView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.StatusDataView.Location = new System.Drawing.Point(0, 0);
            this.StatusDataView.Name = "StatusDataView";
            this.StatusDataView.ReadOnly = true;
            this.StatusDataView.RowHeadersVisible = false;
            this.StatusDataView.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("微軟正黑體", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.StatusDataView.RowTemplate.Height = 24;
            this.StatusDataView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.StatusDataView.Size = new System.Drawing.Size(350, 500);
            this.StatusDataView.TabIndex = 65;
            // 
            // StatusTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.StatusDataView);
            this.Font = new System.Drawing.Font("微軟正黑體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "StatusTable";
            this.Size = new System.Drawing.Size(353, 503);
            ((System.ComponentModel.ISupportInitialize)(this.StatusDataView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DataGridView StatusDataView;
        bool TableBusy { get; set; }
        DataTable Table { get; set; }
        string[] Column = new string[2] { "監測項目", "狀態訊息" };
        public StatusTable()
        {
            InitializeComponent();
            BuildTable();
        }
        public void BuildTable()
        {
            try
            {
                Table = new DataTable();
                foreach (string column in Column) Table.Columns.Add(column);
                StatusDataView.DataSource = Table;
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); ; }

        }

        public void RefreshTable(StatusMonitor monitor, Alarm alarmChanged = null)
        {
            try
            {
                if (TableBusy) return;
                TableBusy = true;
                Table.Rows.Clear();
                foreach (Alarm item in monitor.AlarmList) // add row
                {
                    DataRow row = Table.NewRow();
                    row[Column[0]] = item.Name;
                    row[Column[1]] = item.Message;
                    Table.Rows.Add(row);
                }
                for (int i = 0; i < monitor.AlarmList.Count; i++)
                {
                    string trigger = "正常";
                    if (monitor.AlarmList[i].Triggered) trigger = "異常";
                    Table.Rows[i][Column[0]] = monitor.AlarmList[i].Name; ;
                    Table.Rows[i][Column[1]] = trigger;
                    if (monitor.AlarmList[i].isWorking)
                    {
                        if (monitor.AlarmList[i].Triggered) StatusDataView.Rows[i].DefaultCellStyle.BackColor = Color.Red; //異常-紅底
                        else StatusDataView.Rows[i].DefaultCellStyle.BackColor = Color.LightGreen;
                    }
                }
                if (StatusDataView.Visible) StatusDataView.ClearSelection();
                TableBusy = false;
            }
            catch (Exception ex) { TableBusy = false; CatchException(ex, MethodBase.GetCurrentMethod(), monitor); }
        }
    }
}
