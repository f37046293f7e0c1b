/*
 * Fills a read-only grid with raffle winners fetched by MainForm.GetGiftLog(10), one row per entry
 * in the reply's "winners" array. The constructor builds the designer layout, then enlarges the
 * header font, then loads the rows. Exceptions at each level go to CatchException with the current
 * method and its arguments.
 */
using System;
using System.Drawing;

namespace ATM.OtherForm
{
    public partial class GiftLogForm : AtmThemeForm
    {
        public GiftLogForm(AtmForm atm) : base(atm)
        {
            InitializeComponent();
            try
            {
                TableViewSetting();
                GetGiftLog();
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { atm }); }
        }
        private void TableViewSetting()
        {
            try
            {
                // Replaces the 12pt header font set in the designer with 16pt.
                LogDataView.ColumnHeadersDefaultCellStyle.Font = new Font("微軟正黑體", 16);
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { }); }
        }
        private void GetGiftLog()
        {
            try
            {
                var reply = MainForm.GetGiftLog(10);
                if (reply.success)
                {
                    LogDataView.Rows.Clear();
                    foreach (Newtonsoft.Json.Linq.JObject winner in (Newtonsoft.Json.Linq.JArray)reply.data["winners"])
                    {
                        try
                        {
                            var card = winner?["card_serno"].ToString() ?? "";
                            // Only a 16-character card loses its leading zeros, so
                            // "0000001234567890" shows as "1234567890"; other lengths stay
                            // unchanged.
                            if (card.Length == 16)
                            {
                                card = card.TrimStart('0');
                            }
                            // The date column falls back to created_at when the winner has no
                            // confirm_at key.
                            LogDataView.Rows.Add(card, winner?["serial_number"].ToString(), winner?["gift_number"].ToString(), winner?["gift_title"].ToString(), (winner?["confirm_at"] ?? winner?["created_at"]).ToString());
                        }
                        catch
                        {
                            // An entry whose fields fail to read becomes a "Failed" row, and the
                            // loop continues.
                            LogDataView.Rows.Add("", "", "", "Failed", "");
                        }
                    }
                }
                else
                {
                    // The "Failed" text lands in the gift title column.
                    LogDataView.Rows.Add("", "", "", "Failed", "");
                }
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { }); }
        }
    }
}
