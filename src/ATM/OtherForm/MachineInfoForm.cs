/*
 * Shows and edits the main form's store name, UUID and machine serial number, along with the ATM
 * version. When a field's text box is clicked it becomes the on-screen keyboard's target, starting
 * with Store. Save writes the trimmed values back to the main form and closes.
 */
using System;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 機台資訊：店名、UUID、機台序號
    /// </summary>
    public class MachineInfoForm : AtmThemeForm
    {
        private TextBox txtStore, txtUUID, txtMachineSN;

        public MachineInfoForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "Machine Info";
                txtStore = AddField("Store", MainForm.Store, 130);
                txtUUID = AddField("UUID", MainForm.UUID, 180);
                txtMachineSN = AddField("Machine SN", MainForm.MachineSN, 230);
                Add(new Label(), "ATM " + Version.ATM, 40, 280, 600, 40);
                Add(new Button(), "Save", 820, 225, 150, 50).Click += btnSave_Click;
                VirtualKeyboard keyboard = Add(new VirtualKeyboard { Target = txtStore }, null, 40, 330, 640, 300);
                // Each lambda captures its own foreach variable, so clicking a box makes that box
                // the target.
                foreach (TextBox txt in new[] { txtStore, txtUUID, txtMachineSN })
                    txt.Click += (s, e) => keyboard.Target = txt;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        private TextBox AddField(string title, string value, int y)
        {
            Add(new Label(), title, 40, y, 200, 40);
            return Add(new TextBox(), value, 250, y, 550, 40);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Because values are trimmed, a field holding only spaces is saved as an empty
                // string.
                MainForm.Store = txtStore.Text.Trim();
                MainForm.UUID = txtUUID.Text.Trim();
                MainForm.MachineSN = txtMachineSN.Text.Trim();
                Close();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }
}
