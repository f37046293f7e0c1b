/*
 * Records machine events as JSON and uploads them. Switch and door alarm changes, hopper jams and
 * explicit Event(Type, ...) calls build Event objects that are queued and written by one drain
 * loop into the EventTemp log. A one-minute timer then uploads those files one at a time, moving
 * accepted ones to EventLog and rejected or unreadable ones to EventError. The Event(AtmForm)
 * constructor sets the shared static state (MainForm, logs, switch map, timer) and must run before
 * the other constructors, since they read MainForm.
 */
using io.api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace ATM.Monitor
{
    public class Event : JsonFormat
    {
        /// <summary>
        /// Shared by all instances and set only by the Event(AtmForm) constructor.
        /// </summary>
        internal static AtmForm MainForm { get; set; }
        public string title { get; set; }
        public Type event_type_id { get; set; }
        public int part_id { get; set; }
        public PartType part_type_id { get; set; }
        public string account_day { get; set; }
        /// <summary>
        /// Values are grouped by hundreds; PartTypeOf divides by 100, so HOPPER_JAM (2201) belongs
        /// to part type 22 and SW1 to SW8 to part type 0.
        /// </summary>
        public enum Type
        {
            NONE = 0,

            SW1 = 1,
            SW2 = 2,
            SW3 = 3,
            SW4 = 4,
            SW5 = 5,
            SW6 = 6,
            SW7 = 7,
            SW8 = 8,

            SMART_HOPPER_ERROR = 100,


            IO_RESET = 400,
            IO_MISSING = 401,
            IO_FIRMWARE = 402,
            IO_PRODUCT_TYPE = 403,
            IO_MEMERY = 404,
            IO_POWER = 405,
            IO_CLOCK = 406,


            HD_SOTRAGE_LOW = 600,

            BILL_ACCEPTOR_RESET = 1000,
            BILL_ACCEPTOR_ERROR = 1001,

            SCANNER_MISSING = 1200,
            SCANNER_CARD_TAG = 1201,
            INVALID_M1_CARD = 1202,

            WEB_MISSING = 1600,
            WEB_EXCEPTION = 1601,

            NDE_ERROR = 1700,

            NDR_ERROR = 1800,

            ATM_START = 1900,
            ATM_EXIT = 1901,
            ATM_SHUTDOWN = 1902,
            ATM_RESTART = 1903,
            ATM_NOT_ACTIVATED = 1904,
            ATM_EXCEPTION = 1905,

            HOPPER_SENSOR = 2200,
            HOPPER_JAM = 2201,
            HOPPER_TOKEN_LEAK = 2202,
            EH_DIFFERENCE = 2203,

            CAMERA_ERROR = 2300,
        }
        /// <summary>
        /// Maps each single-bit switch flag to its event type; filled in the Event(AtmForm)
        /// constructor and read by Event(Alarm).
        /// </summary>
        static Dictionary<io.api.ioComponent.Flag, Type> SwitchTypeOf { get; set; } = new Dictionary<ioComponent.Flag, Type>();
        public string remark { get; set; }
        public enum Level
        { OFF, ON }
        public Level level { get; set; }
        public int priority { get; set; }
        public string log_filename { get; set; }
        public string created_at { get; set; }
        /// <summary>
        /// Holds events written but not yet uploaded; the upload timer scans its folder.
        /// </summary>
        private static Token.Log Temp { get; set; }
        private static Queue<Event> LogQueue { get; set; } = new Queue<Event>();
        /// <summary>
        /// Receives files whose upload succeeded; Error, created on first use by MoveToError,
        /// receives rejected or unreadable ones.
        /// </summary>
        private static Token.Log Log { get; set; }
        private static Token.Log Error { get; set; }
        /// <summary>
        /// Current drain task; replaced in Enqueue and set to null by Dequeue, both under the
        /// LogQueue lock.
        /// </summary>
        private static Task QueueTask { get; set; }
        private static System.Timers.Timer UploadCountdown { get; set; }
        public Event()
        { }
        public Event(AtmForm atm)
        {
            try
            {
                MainForm = atm;
                MainForm.Monitor.UPPER_DOOR.OnChanged += Changed;
                MainForm.Monitor.LOWER_DOOR.OnChanged += Changed;
                MainForm.Monitor.BILL_DOOR.OnChanged += Changed;
                MainForm.Monitor.COIN_TOKEN_BOXES.OnChanged += Changed;
                MainForm.Monitor.SERVICE_BUTTON.OnChanged += Changed;
                MainForm.KeySwitch.OnChanged += Changed;
                Token.Sending.Completed += SendingCompleted;
                Temp = new Token.Log(atm, "EventTemp", true);
                Log = new Token.Log(atm, "EventLog", true);
                // For each flag that is exactly one bit 1 << i, the event type value is i - 7, so
                // bit 8 maps to SW1 and bit 15 to SW8.
                foreach (io.api.ioComponent.Flag flag in Enum.GetValues(typeof(ioComponent.Flag)))
                    for (int i = 0; i < 32; i++)
                        if (flag == (ioComponent.Flag)(1 << i))
                            Global.Set(SwitchTypeOf, flag, (Type)(i - 0x7));
                Global.Set(SwitchTypeOf, ioComponent.Flag.KEY_SW, Type.SW5);
                // Uploads pending files every 60 s; the handler stops and restarts the timer so
                // passes do not overlap.
                UploadCountdown = new System.Timers.Timer(60 * 1000);
                UploadCountdown.Elapsed += UploadCountdown_Elapsed;
                UploadCountdown.Start();
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), atm); }
        }

        /// <summary>
        /// Builds a switch event from an alarm but does not queue it; Changed does that.
        /// </summary>
        public Event(Alarm alarm)
        {
            try
            {
                // Throws if the alarm has no component flag or the flag no mapped type; the
                // exception is reported and the event is left partly filled.
                io.api.ioComponent.Flag flag = MainForm.ComponentOf[alarm];
                event_type_id = SwitchTypeOf[flag];
                part_type_id = PartType.SWITCH;
                part_id = Miteren.Part.ID_of[part_type_id];
                title = flag.ToString();
                account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                // ON means the switch alarm is now triggered, OFF that it cleared.
                level = alarm.Triggered ? Level.ON : Level.OFF;
                created_at = DateTime.Now.ToString(Global.TimeFormat);
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), alarm); }
        }

        /// <summary>
        /// Queues itself on construction, so new Event(type, remark) alone records the event.
        /// </summary>
        public Event(Type id, string remark = null, int priority = 0)
        {
            try
            {
                event_type_id = id;
                title = id.ToString();
                part_type_id = PartTypeOf(id);
                part_id = Miteren.Part.ID_of[part_type_id];
                account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                level = Level.ON;
                this.remark = remark;
                this.priority = priority;
                created_at = DateTime.Now.ToString(Global.TimeFormat);
                Enqueue(this);
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), id); }
        }

        private static void Changed(Alarm alarm)
        {
            try
            {
                // Skips the first report of each alarm so the startup reading of a door or switch
                // is not logged as a change.
                if (alarm.FirstDetected) return;
                Enqueue(new Event(alarm));
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), alarm); }
        }
        private static void Enqueue(Event data)
        {
            try
            {
                lock (LogQueue)
                {
                    LogQueue.Enqueue(data);
                    // Enqueue and Dequeue share this lock, so Dequeue cannot find the queue empty
                    // and clear QueueTask between this enqueue and the Global.RunOne call.
                    QueueTask = Global.RunOne(QueueTask, Dequeue);
                }
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), data); }
        }
        private static void Dequeue()
        {
            while (true)
            {
                try
                {
                    Event data;
                    lock (LogQueue)
                    {
                        // The task reference is cleared while the lock is still held, just before
                        // the loop exits.
                        if (LogQueue.Count == 0) { QueueTask = null; return; }
                        data = LogQueue.Dequeue();
                    }
                    // A failing write is reported and the loop moves on; the dequeued item is not
                    // put back.
                    string json = data.ToString(true);
                    Temp.Write(json, data.title);
                }
                catch (Exception ex)
                {
                    MainForm?.CatchException(ex, MethodBase.GetCurrentMethod());
                    continue;
                }
            }
        }
        public static PartType PartTypeOf(Type type)
        {
            // Example: HOPPER_JAM gives 2201 / 100 = 22 and SW3 gives 3 / 100 = 0; the enum cast
            // accepts any integer.
            return (PartType)(((int)type) / 100);
        }
        public static Type TypeOf(MCU.ErrorCode error)
        {
            switch (error)
            {
                case MCU.ErrorCode.POWER_ERROR: return Type.IO_POWER;
                case MCU.ErrorCode.MEMORY_ERROR: return Type.IO_MEMERY;
                case MCU.ErrorCode.cINITIAL: return Type.IO_CLOCK;
                case MCU.ErrorCode.FIRMWARE_ERROR: return Type.IO_FIRMWARE;
                case MCU.ErrorCode.HOPPER_SENSOR: return Type.HOPPER_SENSOR;
                case MCU.ErrorCode.HOPPER_TOKEN_LEAK: return Type.HOPPER_TOKEN_LEAK;
                // Error codes not listed here yield NONE.
                default:
                    return Type.NONE;
            }
        }
        public static void SendingCompleted(Token.Sending sending)
        {
            try
            {
                // The emptying dispense is ignored; any other dispense with units left unsent
                // records a HOPPER_JAM, for example with remark "Set Value=10,Dispensed=7".
                if (sending == MainForm.Emptying) return;
                if (sending.Unsent > 0)
                {
                    string remark = string.Format("Set Value={0},Dispensed={1}", sending.Total, sending.Sent);
                    new Event(Type.HOPPER_JAM, remark);
                }
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), sending); }
        }

        private void UploadCountdown_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Stopped during the upload pass so a slow pass is not re-entered by the next
                // tick.
                UploadCountdown.Stop();
                string[] files = System.IO.Directory.GetFiles(Temp.Folder, "*", System.IO.SearchOption.AllDirectories);
                while (files.Length > 0)
                {
                    // Picks the first path in sorted order.
                    List<string> list = files.OrderBy(time => time).ToList();
                    string file = list[0];
                    Reply reply = Upload(file);
                    // An empty reply ends the pass and leaves the file for the next tick;
                    // otherwise Upload has handed the file to Log or Error, so the folder is
                    // listed again.
                    if (reply.Empty) break;
                    files = System.IO.Directory.GetFiles(Temp.Folder, "*", System.IO.SearchOption.AllDirectories);
                }
                UploadCountdown.Start();
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), sender, e); }
        }

        public static Reply Upload(string file)
        {
            Reply reply = new Reply();
            try
            {
                List<Event> LostReport = new List<Event>();
                try
                {
                    // A file that cannot be read or parsed goes to the error log and is not sent.
                    Event data = JsonConvert.DeserializeObject<Event>(System.IO.File.ReadAllText(file));
                    LostReport.Add(data);
                }
                catch
                {
                    MoveToError(file);
                    return reply;
                }
                // Sends the single event as a one-item list through EventReport.
                reply = new Miteren.EventReport(LostReport).Query(5000);
                // An empty reply leaves the file in place for a later retry; success moves it to
                // Log, any other reply to Error.
                if (!reply.Empty)
                {
                    if (reply.success)
                        Log.MoveFrom(file);
                    else
                        MoveToError(file);
                }
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod()); }
            return reply;
        }
        public static void MoveToError(string file)
        {
            try
            {
                // The error log is created only when first needed.
                if (Error == null) Error = new Token.Log(MainForm, "EventError", true);
                Error.MoveFrom(file);
            }
            catch (Exception ex) { MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), file); }
        }
    }
}
