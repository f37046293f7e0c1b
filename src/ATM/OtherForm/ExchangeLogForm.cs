using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 兌換紀錄：本營業日已上傳 (Order) 與待上傳 (TEMP) 的訂單
    /// </summary>
    public class ExchangeLogForm : AtmThemeForm
    {
        private DataGridView LogDataView;

        public ExchangeLogForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "Exchange Log";
                LogDataView = Add(new DataGridView
                {
                    AllowUserToAddRows = false,
                    ReadOnly = true,
                    RowHeadersVisible = false,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                }, null, 20, 120, ClientSize.Width - 40, ClientSize.Height - 220);
                foreach (string column in new[] { "Time", "Sale Number", "Card", "Cash", "Token", "Sent", "Unsent", "Uploaded" })
                    LogDataView.Columns.Add(column, column);
                LoadLog();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        private void LoadLog()
        {
            try
            {
                // Directory.GetFiles throws when a folder is missing, which ends loading with no
                // rows.
                List<string> files = new List<string>(Directory.GetFiles(MainForm.Upload.Order.GetFolderOfToday()));
                // Files before this index come from the Order folder and are marked "Y". TEMP
                // files follow and are marked "N". With 3 Order and 2 TEMP files, indexes 0-2 are
                // Y and 3-4 are N.
                int uploaded = files.Count;
                files.AddRange(Directory.GetFiles(MainForm.Upload.TEMP.GetFolderOfToday()));
                for (int i = 0; i < files.Count; i++)
                {
                    Order order = Order.Parse(File.ReadAllText(files[i]));
                    // Unparsable files are skipped. The Y/N split stays correct because i indexes
                    // files, not rows.
                    if (order == null)
                        continue;
                    // Uses the sum of payment amounts when payments exist, so an empty list gives
                    // 0. Otherwise it falls back to order.cash.
                    long cash = order.payments?.Sum(p => (long)p.amount) ?? order.cash;
                    LogDataView.Rows.Add(Global.DisplayTime(order.created_at), order.sale_number, order.card_serno, cash, order.token, order.sent, order.unsent, i < uploaded ? "Y" : "N");
                }
                // Sorts on the Time column's cell values, newest first.
                LogDataView.Sort(LogDataView.Columns[0], System.ComponentModel.ListSortDirection.Descending);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
