/*
 * Owns the ATM's named alarms and routes their changes. Selected alarms feed four AlarmIcon groups
 * whose status changes surface as OnIconChanged, every alarm in AlarmList forwards its changes
 * through OnAlarmChanged, and three pause lists group alarms that CheckList evaluates. Remove
 * detaches an alarm from every group, and failures in any handler are passed to CatchNewException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ATM.Monitor
{
    public class StatusMonitor
    {
        /// <summary>
        /// 監測器事件
        /// </summary>
        public delegate void NewException(Exception ex, MethodBase method, params object[] args);
        /// <summary>
        /// 監測器事件
        /// </summary>
        /// <param name="monitor"></param>
        public delegate void AlarmChanged(StatusMonitor monitor, Alarm alarm);
        /// <summary>
        /// 監測器事件
        /// </summary>
        public delegate void IconChanged();

        AtmForm MainForm { get; set; }
        /// <summary>
        /// Receives every exception caught in this class, with the method and its arguments.
        /// </summary>
        public event NewException CatchNewException;
        /// <summary>
        /// Each icon combines only the alarms added to it in the constructor; the other alarms
        /// appear in AlarmList alone.
        /// </summary>
        public AlarmIcon ServerIcon = new AlarmIcon();
        public AlarmIcon TokenIcon = new AlarmIcon();
        public AlarmIcon CashIcon = new AlarmIcon();
        public AlarmIcon SensorIcon = new AlarmIcon();
        /// <summary>
        /// The order here is the row order of the status table, since RefreshTable walks this list
        /// by index.
        /// </summary>
        public List<Alarm> AlarmList = new List<Alarm>();
        /// <summary>
        /// Groups checked with CheckList; membership is set in the constructor and trimmed by
        /// Remove.
        /// </summary>
        public List<Alarm> PauseServiceList = new List<Alarm>();
        public List<Alarm> PauseCardList = new List<Alarm>();
        public List<Alarm> PauseTokenSaleList = new List<Alarm>();

        //---------- Window ----------
        public Alarm Service = new Alarm("Service");
        //---------- Network ----------
        public Alarm LocalServer = new Alarm("LocalServer");
        //---------- Payout ----------
        public Alarm TokenIN = new Alarm("TokenAcceptor");
        //---------- Hopper ----------
        public Alarm TokenOUT = new Alarm("Hopper");
        public Alarm TokenLevel = new Alarm("TokenLevel");
        //---------- BillAcceptor ----------
        public Alarm NoteIN = new Alarm("BillAcceptor");
        //---------- CoinAcceptor ----------
        public Alarm CoinIN = new Alarm("CoinAcceptor");
        //---------- Collector ----------
        public Alarm NoteLevel = new Alarm("BillLevel");
        public Alarm CoinLevel = new Alarm("CoinLevel");
        //---------- Sensor ----------
        public Alarm IO = new Alarm("IO");
        public Alarm UPPER_DOOR = new Alarm("UpperDoor");
        public Alarm BILL_DOOR = new Alarm("BillDoor");
        public Alarm COIN_TOKEN_BOXES = new Alarm("CoinTokenBoxes");
        public Alarm SERVICE_BUTTON = new Alarm("ServiceButton");
        public Alarm LOWER_DOOR = new Alarm("LowerDoor");
        //---------- Peripheral ----------
        public Alarm Printer = new Alarm("Printer");
        public Alarm Paper = new Alarm("Paper");
        public Alarm CardReader = new Alarm("CardReader");
        public Alarm Camera = new Alarm("Camera");
        //---------- Constructor ----------

        public StatusMonitor(AtmForm atm)
        {
            try
            {
                MainForm = atm;
                #region IconInit
                // Icons subscribe to their alarms before AlarmList does, so on each change an icon
                // has updated its status before OnAlarmChanged is raised for the same alarm.
                ServerIcon.Add(LocalServer);
                ServerIcon.OnChanged += Icon_OnChanged;

                TokenIcon.Add(TokenOUT);
                TokenIcon.Add(TokenLevel);
                TokenIcon.OnChanged += Icon_OnChanged;

                CashIcon.Add(NoteIN);
                CashIcon.Add(NoteLevel);
                CashIcon.OnChanged += Icon_OnChanged;

                SensorIcon.Add(IO);
                SensorIcon.Add(UPPER_DOOR);
                SensorIcon.Add(BILL_DOOR);
                SensorIcon.Add(COIN_TOKEN_BOXES);
                SensorIcon.Add(SERVICE_BUTTON);
                SensorIcon.Add(LOWER_DOOR);
                SensorIcon.OnChanged += Icon_OnChanged;
                #endregion
                //---------- Add ----------
                AlarmList.Add(Service);
                AlarmList.Add(LocalServer);
                AlarmList.Add(TokenIN);
                AlarmList.Add(TokenOUT);
                AlarmList.Add(NoteIN);
                AlarmList.Add(CoinIN);
                AlarmList.Add(NoteLevel);
                AlarmList.Add(CoinLevel);
                AlarmList.Add(TokenLevel);
                AlarmList.Add(IO);
                AlarmList.Add(UPPER_DOOR);
                AlarmList.Add(BILL_DOOR);
                AlarmList.Add(COIN_TOKEN_BOXES);
                AlarmList.Add(SERVICE_BUTTON);
                AlarmList.Add(LOWER_DOOR);
                AlarmList.Add(Printer);
                AlarmList.Add(Paper);
                AlarmList.Add(CardReader);
                AlarmList.Add(Camera);
                // Each alarm is subscribed once here, after all adds.
                foreach (Alarm item in AlarmList) item.OnChanged += Alarm_OnChanged;

                // CoinLevel takes part in the pause checks although no icon contains it.
                PauseServiceList.Add(NoteLevel);
                PauseServiceList.Add(CoinLevel);
                PauseServiceList.Add(IO);

                PauseCardList.Add(CardReader);
                PauseCardList.Add(LocalServer);

                PauseTokenSaleList.Add(TokenOUT);

            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
        /// <summary>
        /// Detaches the alarm from every icon, AlarmList and each pause list, skipping groups that
        /// lack it, and returns the monitor for chaining.
        /// </summary>
        public StatusMonitor Remove(Alarm alarm)
        {
            try
            {
                ServerIcon.Remove(alarm);
                TokenIcon.Remove(alarm);
                CashIcon.Remove(alarm);
                SensorIcon.Remove(alarm);
                if (AlarmList.Contains(alarm))
                {
                    alarm.OnChanged -= Alarm_OnChanged;
                    AlarmList.Remove(alarm);
                }
                if (PauseServiceList.Contains(alarm)) PauseServiceList.Remove(alarm);
                if (PauseCardList.Contains(alarm)) PauseCardList.Remove(alarm);
                if (PauseTokenSaleList.Contains(alarm)) PauseTokenSaleList.Remove(alarm);
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), alarm); }
            return this;
        }

        public event AlarmChanged OnAlarmChanged;
        private void Alarm_OnChanged(Alarm alarm)
        {
            try { OnAlarmChanged?.Invoke(this, alarm); }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), alarm);
            }
        }

        public event IconChanged OnIconChanged;
        /// <summary>
        /// The icon and status are not passed on; subscribers read the icons' StatusNow themselves.
        /// </summary>
        private void Icon_OnChanged(AlarmIcon icon, Status status)
        {
            try { OnIconChanged?.Invoke(); }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), icon, status);
            }
        }

        /// <summary>
        /// An item fails when triggered or never reported (Counter 0), so a freshly built alarm,
        /// which starts triggered, makes the list Abnormal; an empty list gives Normal, and Unknown
        /// is returned only when the scan throws.
        /// </summary>
        public Status CheckList(List<Alarm> list)
        {
            Status ret = Status.Unknown;
            try
            {
                Status statusUpdate = Status.Normal;
                foreach (Alarm item in list)
                {
                    if (item.Triggered || !item.isWorking)
                    {
                        statusUpdate = Status.Abnormal;
                        break;
                    }
                }
                ret = statusUpdate;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), list);
            }
            return ret;
        }

        /// <summary>
        /// If a subscriber itself throws, the error is shown in a message box so it is not lost.
        /// </summary>
        private void CatchException(Exception ex, MethodBase method, params object[] args)
        {
            try { CatchNewException?.Invoke(ex, method, args); }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "CatchException");
            }
        }
    }
}
