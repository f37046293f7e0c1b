/*
 * Tracks one awarded gift, held as a JSON record, from arrival to payout and archiving. A
 * constructor or Load puts the record in an unsent log file and reads any token count into a
 * Sending tracker. Send then either starts a token payout or prints a gift ticket, and moves the
 * record file to the normal or error log. Token payouts keep their own token log file:
 * SaveTokenLog writes it, TokenOutEnd finishes it, and TokenMakeUp resumes a partial payout from
 * it. The form and the five logs are static, so every instance shares them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ATM;
using static ATM.WinPosPrinter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Token
{
    public class Gift
    {
        public bool Sent { get; protected set; }
        public string FilePath { get; protected set; }
        /// <summary>
        /// Set only by the AtmForm constructor; the JObject-only constructor and every later call
        /// depend on it already being assigned.
        /// </summary>
        public static AtmForm MainForm { get; protected set; }
        public JObject Data { get; set; }
        public static Log Log { get; protected set; }
        public static Log UnsentLog { get; protected set; }
        public static Log ErrorLog { get; protected set; }
        public static Log TokenLog { get; protected set; }
        public static Log TokenUnsentLog { get; protected set; }
        /// <summary>
        /// Path of the token log file written for this gift's payout. SaveTokenLog reuses it so
        /// later writes update the same file instead of creating a new one.
        /// </summary>
        private string TokenFile { get; set; }
        private uint token { get; set; }
        /// <summary>
        /// Setting a token count replaces Sending with a fresh tracker for that many tokens. The
        /// current UI controls are copied at that moment, so controls assigned afterwards are not
        /// picked up by that tracker.
        /// </summary>
        public uint Token
        {
            get
            {
                return token;
            }
            set
            {
                token = value;
                this.Sending = new Sending(token)
                {
                    TotalUI = this.TotalUI,
                    SentUI = this.SentUI,
                    UnsentUI = this.UnsentUI,
                    StatusUI = this.StatusUI
                };
            }
        }
        public Sending Sending { get; set; }
        public Sending PrevSending { get; set; }
        public Control CashUI { get; set; }
        public Control TotalUI { get; set; }
        public Control SentUI { get; set; }
        public Control UnsentUI { get; set; }
        public Control StatusUI { get; set; }
        /// <summary>
        /// Must run before the JObject-only constructor, because only this one creates the shared
        /// logs. Each log is created once and then reused by every later instance.
        /// </summary>
        public Gift(AtmForm atm, JObject data)
        {
            try
            {
                MainForm = atm;
                this.Data = data;
                if (UnsentLog == null)
                {
                    UnsentLog = new Log(atm, "GiftUnsent", false);
                }
                if (Log == null)
                {
                    Log = new Log(atm, "GiftLog", true);
                }
                if (ErrorLog == null)
                {
                    ErrorLog = new Log(atm, "GiftError", true);
                }
                if (TokenUnsentLog == null)
                {
                    TokenUnsentLog = new Log(MainForm, "GiftTokenUnsent", false);
                }
                if (TokenLog == null)
                {
                    TokenLog = new Log(MainForm, "GiftToken", true);
                }
                // Only records with a gift_id are saved. FilePath stays null for other records, so
                // Send has no file to write to or move.
                if (this.Data.ContainsKey("gift_id"))
                {
                    this.FilePath = UnsentLog.Write(data.ToString());
                    CheckTokenOut();
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), atm, data);
            }
        }
        /// <summary>
        /// Uses the shared UnsentLog, which must already exist from an earlier AtmForm
        /// construction.
        /// </summary>
        public Gift(JObject data)
        {
            try
            {
                this.Data = data;
                if (this.Data.ContainsKey("gift_id"))
                {
                    this.FilePath = UnsentLog.Write(data.ToString());
                    CheckTokenOut();
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), data);
            }
        }
        public void CheckTokenOut()
        {
            try
            {
                if (!this.Data.ContainsKey("token"))
                {
                    return;
                }
                uint token = 0;
                // A missing token, a non-numeric one or a negative one leaves the count at 0. In
                // that case Token is not set and the gift is handled as a printed ticket.
                uint.TryParse(this.Data["token"].ToString(), out token);
                if (token > 0)
                {
                    this.Token = token;
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod());
            }
        }
        private void SaveTokenLog(string file = null)
        {
            try
            {
                // Nothing is logged for a payout of zero tokens.
                if (this.Sending.Total == 0)
                {
                    return;
                }
                dynamic token;
                // With no file, a new entry is built from the gift's identifying fields plus the
                // counts. With a file, the stored entry is reread and only its token, sent and
                // unsent counts are changed.
                if (file == null)
                {
                    token = new JObject();
                    token.raffle_id = this.Data?["raffle_id"];
                    token.gift_id = this.Data?["gift_id"];
                    token.serial_number = this.Data?["serial_number"];
                    token.device_gift_assign_id = this.Data?["device_gift_assign_id"];
                    token.assign_id = this.Data?["assign_id"];
                    token.token = this.Sending.Total;
                    token.sent = this.Sending.Sent;
                    token.unsent = this.Sending.Unsent;
                    token.shift_id = MainForm?.Shift.ID ?? "";
                    token.account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                    token.created_at = DateTime.Now.ToString(Global.TimeFormat);
                }
                else
                {
                    token = JObject.Parse(File.ReadAllText(file));
                    token.token = this.Sending.Total;
                    token.sent = this.Sending.Sent;
                    token.unsent = this.Sending.Unsent;
                }
                string text = JsonConvert.SerializeObject(token, Formatting.Indented);
                // Passing the existing file path updates that entry; the returned path is kept for
                // later updates.
                this.TokenFile = TokenUnsentLog.Write(text, filePath: file);
                // Once the payout has finished, the entry moves from the unsent token log to the
                // completed token log.
                if (Sending.Status == Sending.Step.Done)
                {
                    TokenLog.MoveFrom(this.TokenFile);
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), file);
            }
        }
        /// <summary>
        /// Merges the final gift details into the record, delivers the award, and archives the
        /// record file. Any exception leaves save false, so the file goes to ErrorLog instead of
        /// Log. Sent is set true even when the attempt fails.
        /// </summary>
        public Gift Send(JObject giftData)
        {
            bool save = false;
            try
            {
                this.Sent = true;
                // A zero baseline, so a later non-makeup TokenOutEnd does not mix in counts from
                // another payout.
                this.PrevSending = new Sending(0);
                this.Data.Merge(giftData);
                dynamic data = this.Data;
                int id = data.gift_id;
                int awarded = data.gift_level;
                if (id > 0 && awarded > 0)
                {
                    if (this.Token > 0)
                    {
                        // A token payout starts only when no card is inserted. Otherwise a token
                        // gift does nothing here beyond archiving.
                        if (MainForm.Card == MainForm.NoCard)
                        {
                            // The payout runs on a background task after a 2 second pause.
                            // SaveTokenLog runs right away, so it logs the counts from before any
                            // token is sent.
                            Task task = new Task(() =>
                            {
                                Task.Delay(2000).Wait();
                                MainForm.SendToken(this.Token, TokenFor.GAME);
                            });
                            task.Start();
                            SaveTokenLog();
                        }
                    }
                    else
                    {
                        // Gifts without tokens print a ticket with a fixed title, the award time
                        // split into a date and an HH:mm:ss time, then call FetchLight(-1).
                        var gift = new GiftFormat("金玉滿堂拍拍樂")
                        {
                            Gift = data.title,
                            SerialNumber = data.serial_number,
                            Device = MainForm.MachineSN,
                            CardNumber = data.card_number
                        };
                        DateTime awardDate = Global.TimeOf(data.created_at);
                        gift.AwardDate = awardDate.ToString(Global.DateDisplayFormat);
                        gift.Time = awardDate.ToString("HH:mm:ss");
                        MainForm.Printer.Print(gift);
                        MainForm.FetchLight(-1);
                    }
                }
                data.account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                // The record, now with the merged fields and account_day, is written over its
                // unsent file before the file is moved.
                if (this.Data != null) File.WriteAllText(this.FilePath, this.Data.ToString());
                save = true;
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), giftData);
            }
            // Runs separately, so the file is still moved to a log when the first block fails.
            try
            {
                if (save)
                {
                    this.FilePath = Log.MoveFrom(this.FilePath);
                }
                else
                {
                    this.FilePath = ErrorLog.MoveFrom(this.FilePath);
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), giftData);
            }
            return this;
        }
        /// <summary>
        /// Called when a payout stops: ends the tracker, updates the token log entry, then raises
        /// the static Completed callback.
        /// </summary>
        public Gift TokenOutEnd()
        {
            try
            {
                this.Sending.End();
                if (MainForm.TokenType == TokenFor.MAKEUP)
                {
                    // A makeup tracker counts only the resumed part, so earlier sends are added
                    // back. Example: token 10, 4 sent before, 6 resumed and all sent gives a new
                    // Sending(10) with Sent 10.
                    uint sent = this.Sending.Sent + this.PrevSending.Sent;
                    this.Sending = new Sending(this.Token)
                    {
                        Sent = sent
                    };
                    this.Sending.End();
                }
                SaveTokenLog(this.TokenFile);
                Sending.Completed?.Invoke(this.Sending);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod());
            }
            return this;
        }
        /// <summary>
        /// Resumes a partial payout from a saved token log entry. Only the unsent remainder is
        /// sent, with the MAKEUP type, so TokenOutEnd can recombine the counts.
        /// </summary>
        public Gift TokenMakeUp(string file)
        {
            try
            {
                this.TokenFile = file;
                dynamic token = JObject.Parse(File.ReadAllText(file));
                // This setter also creates a full-size Sending, which is replaced a few lines
                // below.
                this.Token = token.token;
                uint sent = token.sent;
                uint unsent = token.unsent;
                // PrevSending holds the whole total and what was already sent. Sending covers only
                // the unsent remainder.
                this.PrevSending = new Sending(this.Token)
                {
                    Sent = sent,
                    TotalUI = this.TotalUI,
                    SentUI = this.SentUI,
                    UnsentUI = this.UnsentUI,
                    StatusUI = this.StatusUI
                };
                this.Sending = new Sending(unsent)
                {
                    TotalUI = this.TotalUI,
                    SentUI = this.SentUI,
                    UnsentUI = this.UnsentUI,
                    StatusUI = this.StatusUI
                };
                MainForm.SendToken(unsent, TokenFor.MAKEUP);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), file);
            }
            return this;
        }
        /// <summary>
        /// Rebuilds a gift from an unsent record file. FilePath points at that same file, so a
        /// later Send archives it and no copy is left behind.
        /// </summary>
        public Gift Load(string unsent)
        {
            try
            {
                var data = JObject.Parse(File.ReadAllText(unsent));
                this.Data = data;
                this.FilePath = unsent;
                CheckTokenOut();
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodInfo.GetCurrentMethod(), unsent);
            }
            return this;
        }
    }
}
