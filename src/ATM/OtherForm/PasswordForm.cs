/*
 * Asks for the given staff member's password with an on-screen keyboard. It sets DialogResult to
 * OK only when the typed text, once hashed, matches Staff.Password. Cancel or Escape ends the
 * dialog with Cancel. A wrong entry clears the box, shows a message and keeps the form open.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 設備測試前的密碼確認 (登入員工的密碼)，正確時 DialogResult = OK
    /// </summary>
    public class PasswordForm : Form
    {
        private Staff Staff { get; set; }
        private TextBox txtPassword = new TextBox { UseSystemPasswordChar = true, Bounds = new Rectangle(20, 20, 400, 40) };
        private Label labelMessage = new Label { ForeColor = Color.DarkRed, Bounds = new Rectangle(20, 70, 640, 30) };

        public PasswordForm(Staff staff)
        {
            try
            {
                Staff = staff;
                Text = "Password";
                ClientSize = new Size(680, 420);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                TopMost = true;
                Font = new Font(Font.FontFamily, 14F);
                Button btnOK = new Button { Text = "OK", Bounds = new Rectangle(440, 15, 100, 50) };
                // Only Cancel carries a DialogResult; OK has none, so clicking OK ends the dialog
                // only when btnOK_Click sets OK. Enter triggers OK through AcceptButton, and
                // Escape triggers Cancel through CancelButton.
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(560, 15, 100, 50) };
                btnOK.Click += btnOK_Click;
                Controls.AddRange(new Control[] { txtPassword, labelMessage, btnOK, btnCancel, new VirtualKeyboard { Target = txtPassword, Location = new Point(20, 110) } });
                AcceptButton = btnOK;
                CancelButton = btnCancel;
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), staff);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // 員工名單的密碼為 MD5
                byte[] hash_md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(txtPassword.Text));
                // The hash becomes hex text without dashes and is compared ignoring case, so
                // stored hashes in upper or lower case both match. A null Staff or Password never
                // matches.
                if (string.Equals(BitConverter.ToString(hash_md5).Replace("-", ""), Staff?.Password, StringComparison.OrdinalIgnoreCase))
                {
                    DialogResult = DialogResult.OK;
                    return;
                }
                txtPassword.Text = "";
                labelMessage.Text = "Wrong password.";
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }
}
