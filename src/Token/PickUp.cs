/*
 * Keeps a JSON record of one token pick-up for a member card, written through logs shared by all
 * instances. The constructor creates the two static logs on first use and writes the first record.
 * End finalises the Sending counters and rewrites the same file, which is moved to the sent log
 * once the sending reached Done. When the total is zero no record is written.
 */
using ATM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace Token
{
    public class PickUp
    {
        private AtmForm MainForm { get; set; }
        public MemberCard Card { get; protected set; }
        public Sending Sending { get; set; }
        public Sending.Step Status => Sending.Status;
        /// <summary>
        /// Static, so every PickUp writes into the same unsent and sent logs, created by the first
        /// instance.
        /// </summary>
        public static Log UnsentLog { get; protected set; }
        public static Log SentLog { get; protected set; }
        /// <summary>
        /// Path returned by the last UnsentLog.Write; stays null when the total was zero.
        /// </summary>
        public string CurrentFile { get; set; }

        public PickUp(AtmForm atm, MemberCard card, uint token)
        {
            MainForm = atm;
            try
            {
                Card = card;
                Sending = new Sending(token);
                if (UnsentLog == null) UnsentLog = new Log(atm, "PickUpUnsent", false);
                if (SentLog == null) SentLog = new Log(atm, "PickUp", true);
                SaveLog();
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod(), atm, card, token);
            }
        }

        public PickUp End()
        {
            try
            {
                Sending.End();
                // Must run after Sending.End so the record holds the final Done or Failed counters
                // and, on Done, is moved to the sent log.
                SaveLog(CurrentFile);
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }

        private void SaveLog(string file = null)
        {
            try
            {
                if (Sending.Total == 0) return;
                dynamic json = new JObject();
                // With a file, the earlier record is reloaded so only the counters change and the
                // shift, day and creation fields from the first write are kept.
                if (file != null) json = JObject.Parse(System.IO.File.ReadAllText(file));
                json.card_number = Card.Number;
                json.card_serno = Card.SerialNumber;
                json.last_code = Card.LastCode;
                json.prev_token = Card.Token;
                json.pick_up = Sending.Total;
                json.sent = Sending.Sent;
                json.unsent = Sending.Unsent;
                if (file == null) json.shift_id = MainForm?.Shift.ID ?? "";
                if (file == null) json.account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                if (file == null) json.created_at = DateTime.Now.ToString(Global.TimeFormat);
                string text = JsonConvert.SerializeObject(json, Formatting.Indented);
                CurrentFile = UnsentLog.Write(text, null, file);
                if (Status == Sending.Step.Done) SentLog.MoveFrom(CurrentFile);
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
