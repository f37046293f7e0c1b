/*
 * Lists every *_EOD.txt report under Shift.PrintFolder, including its year subfolders, and shows
 * the selected report's text in a read-only monospace box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 結帳紀錄：列出 ShiftPrint 的結帳單，選取後顯示內容
    /// </summary>
    public class EodHistoryForm : AtmThemeForm
    {
        private ListBox listEod;
        private TextBox txtEod;

        public EodHistoryForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "EOD History";
                listEod = Add(new ListBox(), null, 20, 120, 300, ClientSize.Height - 220);
                txtEod = Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 12F) }, null, 340, 120, 600, ClientSize.Height - 220);
                // Each selection reads the file again from disk, so the text shown is current even
                // if the report was rewritten.
                listEod.SelectedIndexChanged += (s, e) => txtEod.Text = File.ReadAllText(((FileInfo)listEod.SelectedItem).FullName);
                // File names start with yyyyMMdd, so descending name order puts the newest account
                // day first. Selecting index 0 then loads that report through the handler above.
                if (Directory.Exists(Shift.PrintFolder))
                    listEod.Items.AddRange(new DirectoryInfo(Shift.PrintFolder).GetFiles("*_EOD.txt", SearchOption.AllDirectories).OrderByDescending(f => f.Name).ToArray());
                if (listEod.Items.Count > 0)
                    listEod.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }
    }
}
