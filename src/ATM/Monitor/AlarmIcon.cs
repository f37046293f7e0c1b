/*
 * Combines several alarms into one Normal, Abnormal or Unknown status, listening to each added
 * alarm and raising OnChanged only when the combined status changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ATM.Monitor
{
    public enum Status
    {
        Unknown = 0,
        Normal,
        Abnormal
    }
    public class AlarmIcon
    {
        /// <summary>
        /// 監測器事件
        /// </summary>
        public delegate void StatusChanged(AlarmIcon icon, Status status);

        public List<Alarm> AlarmList = new List<Alarm>();
        public Status StatusNow { get; set; }
        public event StatusChanged OnChanged;

        public AlarmIcon() { }

        public void Add(Alarm alarm)
        {
            AlarmList.Add(alarm);
            alarm.OnChanged += Alarm_OnChanged;
        }

        public void Remove(Alarm alarm)
        {
            // Unsubscribes only alarms that were added, so removing an unknown alarm does nothing.
            if (AlarmList.Contains(alarm))
            {
                alarm.OnChanged -= Alarm_OnChanged;
                AlarmList.Remove(alarm);
            }
        }

        /// <summary>
        /// A raised alarm makes the icon Abnormal at once; a cleared one starts a rescan where any
        /// triggered member gives Abnormal, all clear gives Normal and an empty list gives Unknown.
        /// </summary>
        private void Alarm_OnChanged(Alarm alarm)
        {
            Status statusOld = StatusNow;
            if (alarm.Triggered) { StatusNow = Status.Abnormal; }
            else
            {
                Status statusUpdate = Status.Unknown;
                foreach (Alarm item in AlarmList)
                {
                    if (item.Triggered)
                    {
                        statusUpdate = Status.Abnormal;
                        break;
                    }
                    statusUpdate = Status.Normal;
                }
                StatusNow = statusUpdate;
            }
            if (StatusNow != statusOld) OnChanged?.Invoke(this, StatusNow);
        }
    }
}
