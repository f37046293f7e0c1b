/*
 * Tracks one monitored condition as a triggered flag, a report counter and a display message;
 * Trigger records each report and raises OnChanged on a state change or on the first report.
 */
using io.api;
using System;

namespace ATM.Monitor
{
    public class Alarm
    {
        /// <summary>
        /// 監測器事件
        /// </summary>
        public delegate void StatusChanged(Alarm alarm);

        public string Name { get; protected set; }
        public event StatusChanged OnChanged;
        public static int MessagePadding { get; set; }
        string message { get; set; }
        public string Message
        {
            get { return message; }
            // Uppercases and left-pads by MessagePadding spaces: with padding 2, "ok" is stored as
            // "  OK".
            set { message = value.ToUpper().PadLeft(value.Length + MessagePadding); }
        }
        public bool Triggered { get; protected set; }
        public int Counter { get; set; }
        public bool isWorking
        {
            get { return Counter > 0; }
        }
        public bool FirstDetected
        {
            get { return Counter == 1; }
        }

        public Alarm(string name = "")
        {
            Triggered = true;
            Name = name;
            Message = "NOT DETECTED";
        }
        /// <summary>
        /// 異常
        /// </summary>
        public bool Trigger(bool alarm = true, string message = "")
        {
            // Wraps to 9999 rather than overflowing, so FirstDetected holds only on the first
            // call.
            if (Counter == int.MaxValue) { Counter = 9999; }
            else { Counter++; }
            // The message is kept while an alarm stays raised; an empty one becomes NORMAL when
            // clearing and NOT CONNECTED when raising.
            if (FirstDetected || Triggered == false || alarm == false)
            {
                if (message == null || message == "")
                    if (alarm == false) { Message = "NORMAL"; }
                    else { Message = "NOT CONNECTED"; }
                else { Message = message; }
            }
            if (Triggered == alarm)
            {
                // Alarms start triggered, so a first raising report still notifies although the
                // state did not change.
                if (FirstDetected) { OnChanged?.Invoke(this); }
            }
            else
            {
                Triggered = alarm;
                OnChanged?.Invoke(this);
            }
            return Triggered;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
