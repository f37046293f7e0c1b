/*
 * Signs staff in to the ATM either by an account and password typed with the on-screen keyboard or
 * by a member card. Both paths send a StaffLogin JSON request through MainForm.QueryServer. On
 * success they set UserLogged, preferring the matching entry from MainForm.QueryStaffList and
 * otherwise building a Staff from the reply's id, account and name. Failures are shown in the
 * message label through ShowError, and the OK button closes the form only when UserLogged is
 * non-null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    public partial class LoginForm : AtmThemeForm
    {
        /// <summary>
        /// Guards the password Login against re-entry: a call made while one is running returns at
        /// once without sending a request.
        /// </summary>
        public bool Busy { get; protected set; }
        public string User
        {
            get
            {
                return txtUser.Text;
            }
            set
            {
                // Invoke runs the assignment on the UI thread and blocks until it finishes, so
                // this setter needs the form's window handle to exist.
                Invoke(new Action(() => txtUser.Text = value));
            }
        }

        public string Password
        {
            get
            {
                return txtPassword.Text;
            }
            set
            {
                Invoke(new Action(() => txtPassword.Text = value));
            }
        }
        /// <summary>
        /// 被登入的員工
        /// </summary>
        public Staff UserLogged { get; set; }
        /// <summary>
        /// 會員卡
        /// </summary>
        public MemberCard Card { get; set; }
        public SettingHome SettingForm { get; set; }
        // 取得額外贈送的禮物
        public ExtraGiftForm ExtraGiftForm { get; set; }

        public LoginForm(AtmForm atm) : base(atm)
        {
            InitializeComponent();
            try
            {
                InitializeUI();
                btnCloseATM.Show();
                btnRestartATM.Show();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }
        private void InitializeUI()
        {
            try
            {
                labelMessage.Text = "";
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                Login();
                // Login reports failure through ShowError rather than by throwing, so a null
                // UserLogged here keeps the form open with the message visible.
                if (UserLogged != null)
                    Close();
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        private void LoginForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Starts with keystrokes going to the user box until the password box is clicked.
                Keyboard.Target = txtUser;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void Login()
        {
            // The flag is checked and set without locking, so it only stops re-entry on the same
            // thread.
            if (Busy)
                return;
            Busy = true;
            try
            {
                List<Staff> staffList = MainForm.QueryStaffList();
                dynamic data = new JObject();
                data.action = ServerAction.StaffLogin;
                data.data = new JObject();
                data.data.login_by = "1";
                data.data.account = User;

                // The password is hashed over its UTF-8 bytes and sent as hex: BitConverter turns
                // the 16 hash bytes into 47 characters such as "0A-1B-…", and removing the dashes
                // leaves 32 uppercase hex digits.
                MD5 md5 = MD5.Create();
                byte[] hash_md5 = md5.ComputeHash(Encoding.UTF8.GetBytes(Password));
                string password_md5 = BitConverter.ToString(hash_md5).Replace("-", "");
                data.data.password = password_md5;
                Reply result = MainForm.QueryServer(data);
                if (result.success)
                {
                    // Matches on the account text the user typed, using case-sensitive string
                    // equality.
                    Staff staffFound = staffList.Find(staff => staff.Account == User);
                    if (staffFound == null)
                    {
                        // If the reply lacks id, account or name, the JObject indexer returns null
                        // and ToString throws, so the catch below shows "Login Failed.".
                        UserLogged = new Staff()
                        {
                            MainForm = MainForm,
                            ID = result.data["id"].ToString(),
                            Account = result.data["account"].ToString(),
                            Name = result.data["name"].ToString()
                        };
                    }
                    else
                    {
                        UserLogged = staffFound;
                    }
                }
                else
                {
                    ShowError(result.message);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                ShowError("Login Failed.");
            }
            // Reached after the catch as well, so a failed attempt does not block the next one.
            Busy = false;
        }

        public void Login(MemberCard card)
        {
            // 網路版登入方式
            try
            {
                // Card is stored before the request and stays set even when the login fails.
                Card = card;
                dynamic data = new JObject();
                data.action = ServerAction.StaffLogin;
                data.data = new JObject();
                // The card request sends "2" here, and the password request sends "1", along with
                // the card's number, serial and last code instead of account and password.
                data.data.login_by = "2";
                data.data.card_type = "1";
                data.data.card_number = Card.Number;
                data.data.card_serno = Card.SerialNumber;
                data.data.last_code = Card.LastCode;
                Reply result = MainForm.QueryServer(data);
                // Unlike the password path, this matches staff by the account returned in the
                // reply.
                if (result.success)
                    UserLogged = MainForm.QueryStaffList().Find(staff => staff.Account == result.data["account"].ToString())
                        ?? new Staff() { MainForm = MainForm, ID = result.data["id"].ToString(), Account = result.data["account"].ToString(), Name = result.data["name"].ToString() };
                else
                    ShowError(result.message);
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), card);
            }
        }

        public void ShowError(string message)
        {
            try
            {
                // Show() comes first so the error is visible even if the form was hidden when a
                // card login failed.
                Show();
                Invoke(new Action(() => labelMessage.Text = message));
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), message);
            }
        }

        private void TextBox_Selected(object sender, EventArgs e)
        {
            try
            {
                // The cast yields null for a sender that is not a TextBox, although only the two
                // text boxes are wired to this handler.
                Keyboard.Target = sender as TextBox;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
