/*
 * Tracks one cash promotion toward a target amount and persists it as JSON in Promo.txt under the
 * token folder, so Load can resume it and reopen the promo page after a restart. Add accumulates
 * each note and moves the status to Income, Completed or Error; reaching the target exactly books
 * one cash payment for the total. Avail books back each received note separately, and Cancel
 * closes a promotion that has received nothing. The static MainForm must be set before instances
 * are used, since most methods reach the web UI and exchange through it.
 */
using ATM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Token
{
    public class Promo
    {
        public enum Step
        {
            None,
            Start,          //準備中
            Income,         //收金中
            Completed,      //轉帳完成
            Availed,        //已取消
            Error,          //異常
        }
        public static AtmForm MainForm { get; set; }
        public Step Status { get; set; } = Step.Start;
        public uint Target { get; set; }
        public uint CashAccumulation { get; set; }
        public List<uint> CashIncoming { get; set; } = new List<uint>();
        /// <summary>
        /// String views of private DateTime fields so they round-trip through the JSON file; the
        /// setters parse the stored text back.
        /// </summary>
        public string AccountingDate { get { return accounting.ToString(Global.DateFormat); } set { accounting = DateTime.Parse(value); } }
        public string StartTime { get { return start.ToString(Global.TimeFormat); } set { start = DateTime.Parse(value); } }
        public string EndTime { get { return end.ToString(Global.TimeFormat); } set { end = DateTime.Parse(value); } }
        public bool ShowCompletedAmount { get; set; } = false;
        public static uint AvailSent { get; set; } = 0;

        /// <summary>
        /// Read from the static MainForm when the instance is created, so MainForm must be set
        /// first or the date falls back to DateTime.MinValue.
        /// </summary>
        private DateTime accounting = MainForm?.AccountDay ?? DateTime.MinValue;
        private DateTime start = DateTime.Now;
        private DateTime end = DateTime.MaxValue;
        private static string Path { get; set; } = AtmForm.TokenFolder + "\\Promo.txt";

        internal bool Starting => (Status > Step.None) && (Status < Step.Completed);
        internal bool Incoming => Status == Step.Income;
        internal bool Finished => Status == Step.Completed || Status == Step.Availed;
        /// <summary>
        /// True exactly for the state Cancel produces: Completed with no cash received.
        /// </summary>
        internal bool Canceled => Status == Step.Completed && CashAccumulation == 0 && CashIncoming.Count == 0;
        internal bool Error => Status == Step.Error;

        /// <summary>
        /// 網頁顯示的促銷狀態：收金中或異常時為 Status，其餘為 0
        /// </summary>
        public int CalculateWebStatus()
        {
            return Incoming || Error ? (int)Status : 0;
        }

        public Promo(uint target)
        {
            Target = target;
            // CashAccumulation is still zero here, so only a target of 0 starts as Completed; Load
            // relies on this for its empty default.
            if (Target <= CashAccumulation) Status = Step.Completed;
        }

        public static Promo Load()
        {
            Promo promo = new Promo(0);
            try
            {
                if (File.Exists(Path))
                {
                    Promo tmp = JsonConvert.DeserializeObject<Promo>(File.ReadAllText(Path));
                    if (tmp != null) promo = tmp;
                    // A promotion left collecting or in error sends the screen back to the promo
                    // page.
                    if (promo.Incoming || promo.Error) MainForm.Web.Redirect(WebUI.Page.Promo);
                }
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return promo;
        }

        public Promo Save()
        {
            try
            {
                string text = JObject.FromObject(this).ToString();
                File.WriteAllText(Path, text);
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }

        public Promo Add(uint cash)
        {
            try
            {
                CashAccumulation += cash;
                CashIncoming.Add(cash);

                // Example with target 300 and 100 notes: 100 and 200 give Income, the third note
                // makes 300 and completes; a 500 note instead overshoots and gives Error.
                if (Target > CashAccumulation)
                {
                    Status = Step.Income;
                }
                else if (Target == CashAccumulation)
                {
                    end = DateTime.Now;
                    Status = Step.Completed;
                    new Task(() => MainForm.DeviceOnOff(WebUI.Page.Unknown)).Start();
                    Payment payment = new Payment
                    {
                        payment_type_id = Pay.Cash,
                        amount = CashAccumulation
                    };
                    // One payment for the whole accumulated amount, not one per note.
                    MainForm.Exchange.Add(payment, MainForm.Card, this);
                }
                else
                {
                    Status = Step.Error;
                }

                // Saved on every note so a restart resumes with the current amount and status.
                Save();

                var json = new { action = AtmAction.PromoAmount, data = new { amount = CashAccumulation } };
                MainForm.Web.Send(JsonConvert.SerializeObject(json));
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod(), cash);
            }
            return this;
        }

        public Promo Avail()
        {
            try
            {
                // Only a promotion still collecting can be availed; any other status leaves it
                // unchanged.
                if (!Incoming) return this;

                Status = Step.Availed;
                // Saved before the payments are queued, so the Availed status is on disk even if
                // booking them throws.
                Save();

                // One payment per received note, so notes of 100 and 100 book two payments of 100.
                foreach (uint cash in CashIncoming)
                {
                    Payment payment = new Payment
                    {
                        payment_type_id = Pay.Cash,
                        amount = cash
                    };
                    MainForm.Exchange.Add(payment, MainForm.Card, this);
                }
                // AvailSendingCompleted unsubscribes itself, so AvailSent is reset once after the
                // exchange reports all sendings ended.
                MainForm.Exchange.AllEnd += new Exchange.EndEvent(AvailSendingCompleted);
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }

        public bool Cancel()
        {
            bool cancel = false;
            try
            {
                if (CashAccumulation == 0 && CashIncoming.Count == 0)
                {
                    // Target 0 with status Completed makes Canceled true, which TimeoutCheck uses
                    // to leave the promo page.
                    Target = 0;
                    Status = Step.Completed;
                    Save();
                    cancel = true;
                }
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return cancel;
        }

        private void AvailSendingCompleted(Sending sending)
        {
            try
            {
                MainForm.Exchange.AllEnd -= AvailSendingCompleted;
                AvailSent = 0;
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void SendingCompleted(Sending sending)
        {
            try
            {
                // Runs on a separate task because it blocks for several seconds.
                Task task = new Task(() =>
                {
                    WebUI web = MainForm.Web;
                    // Removes itself from the static callback so one completed sending triggers
                    // this only once.
                    Sending.Completed -= SendingCompleted;
                    // Waits 3 s before going home, then polls ShowCompletedAmount once a second
                    // for at most 10 s before showing the sent amount anyway, so the message
                    // appears at most about 13 s after completion.
                    Task.Delay(3000).Wait();
                    web.Redirect(web.HomePage);
                    int delay = 10;
                    while (!ShowCompletedAmount && (delay-- > 0)) Task.Delay(1000).Wait();
                    web.ShowTokenSent(CashAccumulation, sending.Sent, true);
                });
                task.Start();
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod(), sending);
            }
        }

        /// <summary>
        /// Note values checked by Acceptable and Deactivate; both lists are static and shared.
        /// </summary>
        public static List<uint> NotesAcceptable { get; set; } = new List<uint> { 100 };
        public static List<uint> NotesDeactivate { get; set; } = new List<uint> { 500, 1000 };
        public static bool Acceptable(uint note) { return NotesAcceptable.Contains(note); }
        public static bool Deactivate(uint note) { return NotesDeactivate.Contains(note); }
        /// <summary>
        /// Backed by Config.Promo entries, so reads and writes go to the configuration, not to this
        /// class.
        /// </summary>
        public static bool Visible { get { return Config.Promo.Visible.Get(); } set { Config.Promo.Visible.Set(value); } }
        public static bool Enabled { get { return Config.Promo.Enabled.Get(); } set { Config.Promo.Enabled.Set(value); } }
        public static int Countdown { get { return Config.Promo.Countdown.Get(); } set { Config.Promo.Countdown.Set(value); } }
    }

    public static class PromoExtension
    {
        public static void TimeoutCheck(this Promo promo)
        {
            try
            {
                WebUI web = Promo.MainForm.Web;
                if ((web == null) || (promo == null)) return;
                // Only a canceled promotion still on the promo page is sent home; otherwise
                // nothing happens.
                if (promo.Canceled && (web.CurrentPage == WebUI.Page.Promo))
                {
                    web.Redirect(WebUI.Page.Home);
                    Promo.MainForm.Monitor.NoteIN.Trigger(false, "");  //Retry
                }
            }
            catch (Exception e)
            {
                AtmForm.NewException?.Invoke(e, MethodBase.GetCurrentMethod(), promo);
            }
        }

    }
}
