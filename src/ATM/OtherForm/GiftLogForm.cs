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
                LogDataView.ColumnHeadersDefaultCellStyle.Font = new Font("微軟正黑體", 16);
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { }); }
        }
        private void GetGiftLog()
        {
            try
            {
                var replyData = MainForm.GetGiftLog(10);
                if (replyData.success)
                {
                    LogDataView.Rows.Clear();
                    foreach (Newtonsoft.Json.Linq.JObject w in (Newtonsoft.Json.Linq.JArray)replyData.data["winners"])
                    {
                        try
                        {
                            var cs = w?["card_serno"].ToString() ?? "";
                            if (cs.Length == 16)
                            {
                                cs = cs.TrimStart('0');
                            }
                            LogDataView.Rows.Add(cs, w?["serial_number"].ToString(), w?["gift_number"].ToString(), w?["gift_title"].ToString(), (w?["confirm_at"] ?? w?["created_at"]).ToString());
                        }
                        catch
                        {
                            LogDataView.Rows.Add("", "", "", "Failed", "");
                        }
                    }
                }
                else
                {
                    LogDataView.Rows.Add("", "", "", "Failed", "");
                }
            }
            catch (Exception ex) { CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { }); }
        }
    }
}
