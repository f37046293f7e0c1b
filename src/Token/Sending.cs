/*
 * Counts tokens sent against a total, derives the unsent count and status from each update of
 * Sent, and mirrors the values into optional WinForms controls. A single static OutTimer with a 10
 * s interval is shared by all instances: Start arms it, each Sent update while still Doing
 * restarts it, End stops it, and a tick calls the static Timeout callback.
 */
using ATM;
using System;
using System.Windows.Forms;

namespace Token
{
    public class Sending
    {
        public delegate void CallBack(Sending sending = null);
        public static CallBack Completed = null;
        public static CallBack Timeout = null;
        public enum Step
        {
            Failed = -1,
            Ready,
            Doing,
            Done,
        }
        public uint Total { get; set; }
        /// <summary>
        /// Backing value set directly by the constructor so creation does not run Count, which
        /// would mark the sending Doing and restart the timer.
        /// </summary>
        private uint sent { get; set; } = 0;
        public uint Sent { get { return sent; } set { sent = value; Count(); } }
        public uint Unsent { get; set; } = 0;
        public int Difference { get; set; } = 0;
        public Step Status { get; set; }
        public Control TotalUI { get; set; }
        public Control SentUI { get; set; }
        public Control UnsentUI { get; set; }
        public Control StatusUI { get; set; }
        public static OutTimer OutTimer { get; set; }

        public Sending(uint total)
        {
            Total = total;
            sent = 0;
            Unsent = total;
            // A total of 0 is Done from the start; anything else starts Ready.
            if (Sent >= Total) Status = Step.Done;
            else Status = Step.Ready;
            RefreshUI();
        }

        public Sending Start()
        {
            Status = Step.Doing;
            if (Sending.OutTimer == null) Sending.OutTimer = new OutTimer { Interval = 10000 };
            Sending.OutTimer.Tick += OutTimer_Tick;
            Sending.OutTimer.Restart();
            return this;
        }
        public Sending End()
        {
            if (Sending.OutTimer != null)
            {
                Sending.OutTimer.Stop();
                Sending.OutTimer.Tick -= OutTimer_Tick;
            }
            if (Sent >= Total)
            {
                Status = Step.Done;
                Unsent = 0;
            }
            else
            {
                Status = Step.Failed;
            }
            RefreshUI();
            return this;
        }

        private Sending RefreshUI()
        {
            if (TotalUI != null) TotalUI.Text = Total.ToString();
            if (SentUI != null) SentUI.Text = Sent.ToString();
            if (UnsentUI != null) UnsentUI.Text = Unsent.ToString();
            if (StatusUI != null) StatusUI.Text = Status.ToString();
            return this;
        }

        private Sending Count()
        {
            // Example: Total 10, Sent 7 gives Difference -3 and Unsent 3; Sent 12 gives Difference
            // 2, and the unsigned subtraction wraps but the branch below sets Unsent to 0.
            Difference = (int)Sent - (int)Total;
            Unsent = (Total - Sent);
            Status = Step.Doing;
            if (Sent >= Total)
            {
                Status = Step.Done;
                Unsent = 0;
            }
            // Restarting on each update means Timeout fires only after 10 s with no new count.
            if (Status == Step.Doing) Sending.OutTimer?.Restart();
            RefreshUI();
            return this;
        }

        public void OutTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                // send timeout
                Sending.Timeout?.Invoke(this);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), sender, e);
            }
        }
    }

    public class OutTimer : Timer
    {
        /// <summary>
        /// Stop then Start makes the countdown begin again from the full interval.
        /// </summary>
        public OutTimer Restart()
        {
            try
            {
                this.Stop();
                this.Start();
            }
            catch (Exception e)
            {
                AtmForm.NewException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }
    }
}
