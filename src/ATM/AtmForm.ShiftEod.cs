/*
 * Loads card levels, staff and shifts from the server, caching each successful reply in a text
 * file and reading that file back when a query fails. It keeps the current shift and accounting
 * day in ini files and builds shift and end-of-day reports. NextShift refreshes the shift list,
 * reports the ShiftIni counters and today's token logs through Shift.Temp, prints, resets the
 * counters, then either moves to the next shift or runs EOD. EOD reports the EODini counters,
 * prints and resets them, moves the accounting day forward and goes back to the first shift.
 * CashierInitialize must run first, because it creates the ini objects, the cache paths and the
 * cashier socket that the other methods use.
 */
using System;
using System.Windows.Forms;
using io.api;
using System.Threading.Tasks;
using AForge.Video.DirectShow;
using System.Collections.Generic;
using IpSocket;
using System.IO;
using Log;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MultiLanguage;
using ATM.OtherForm;
using ATM.Properties;
using System.Timers;

namespace ATM
{
    /// <summary>
    /// 代幣機主程式
    /// </summary>
    public partial class AtmForm : Form
    {
        /// <summary>
        /// A successful reply is cached before it is parsed, so the fallback branch reads the same
        /// "card_levels" layout from the file. If an exception is thrown, it goes to CatchException
        /// and the method returns whatever list had been built by then, which is empty if the
        /// failure came before deserialization.
        /// </summary>
        public List<MemberCard.Levels> QueryCardLevelList()
        {
            var cardLevelList = new List<MemberCard.Levels>();
            try
            {
                var msg = new { action = ServerAction.CardLevelList };
                var reply = QueryServer(JsonConvert.SerializeObject(msg));
                if (reply.success)
                {
                    File.WriteAllText(CardLevelListTxt, reply.ToString(true));
                    cardLevelList = JsonConvert.DeserializeObject<List<MemberCard.Levels>>(reply.data["card_levels"].ToString());
                }
                else
                {
                    reply = Reply.Parse(File.ReadAllText(CardLevelListTxt));
                    cardLevelList = JsonConvert.DeserializeObject<List<MemberCard.Levels>>(reply.data["card_levels"].ToString());
                }

                CardLevelList = cardLevelList;
                // List.Find returns the first level whose Protect is true, or null when no level
                // has it set.
                NoCard.Level = cardLevelList.Find((MemberCard.Levels level) => { return level.Protect; });

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return cardLevelList;
        }

        /// <summary>
        /// Sends a request that carries only the action "524". The reply is ignored and any
        /// exception only reaches CatchException.
        /// </summary>
        public void UnlockCard()
        {
            try
            {
                //再次解卡
                dynamic reply = new JObject();
                reply.action = "524";
                QueryServer(reply);
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }



        /// <summary>
        /// Created and opened in CashierInitialize. Incoming datagrams are passed to
        /// ProcessCashierMessage.
        /// </summary>
        IpSocket.UdpSocket CashierSocket { get; set; }
        public string CashierIP
        {
            get
            {
                return Config.Cashier.IP.Get();
            }
            set
            {
                Config.Cashier.IP.Set(value);
            }
        }

        public Staff Staff { get; set; }
        public List<Staff> StaffList { get; set; }
        public string StaffListTxt { get; set; }

        /// <summary>
        /// Config
        /// </summary>
        public bool MultipleShifts
        {
            get
            {
                return Config.Staff.MultipleShifts.Get();
            }
            set
            {
                Config.Staff.MultipleShifts.Set(value);
            }
        }

        /// <summary>
        /// DateTime.MinValue marks that the value has not yet been loaded from EODini.
        /// </summary>
        DateTime account { get; set; }
        public DateTime AccountDay
        {
            get
            {
                // The first read loads ORDER/ACCOUNT_DAY and falls back to today's date in
                // Global.DateFormat, so a missing key yields today without writing anything.
                if (account == DateTime.MinValue)
                {
                    var datetxt = EODini.ReadString("ORDER", "ACCOUNT_DAY", DateTime.Now.ToString(Global.DateFormat));
                    account = DateTime.Parse(datetxt);
                }
                return account;
            }
            internal set
            {
                // The setter updates the cached field and also writes the date back, so the
                // accounting day survives a restart.
                account = value;
                EODini.WriteString("ORDER", "ACCOUNT_DAY", value.ToString(Global.DateFormat));
            }
        }

        public Shift Shift { get; protected set; }

        public List<Shift> ShiftList { get; set; }
        public clsIni StatisticsIni { get; set; }
        public clsIni EODini { get; set; }
        public clsIni ShiftIni { get; set; }
        public string ShiftListTxt { get; set; }
        public string PrintTxt { get; set; }

        public int TokenODO
        {
            get
            {
                // Returns 0 both when the key is absent and when StatisticsIni is still null, for
                // example before CashierInitialize has run.
                return StatisticsIni?.ReadInteger("TOKENS", "DISPENSED", 0) ?? 0;
            }
        }

        public int CashODO
        {
            get
            {
                return StatisticsIni?.ReadInteger("CASH", "RECEIVED", 0) ?? 0;
            }
        }

        void CashierInitialize()
        {
            try
            {
                // All paths are built from the current working directory, so the Token folder must
                // sit under whatever directory the process starts in.
                var iniPath = Environment.CurrentDirectory + @"\Token\Statistics.ini";
                StatisticsIni = new clsIni(iniPath);

                iniPath = Environment.CurrentDirectory + @"\Token\EOD.ini";
                EODini = new clsIni(iniPath);

                iniPath = Environment.CurrentDirectory + @"\Token\Shift.ini";
                ShiftIni = new clsIni(iniPath);

                ShiftListTxt = Environment.CurrentDirectory + @"\Token\ShiftList.txt";
                StaffListTxt = Environment.CurrentDirectory + @"\Token\StaffList.txt";

                // Reads the configured value and passes it back through the setter, which calls
                // Config.Staff.MultipleShifts.Set with that same value.
                MultipleShifts = MultipleShifts;
                Token.Promo.MainForm = this;
                Harvest.Load(this);

                var sendPort = Config.Cashier.SendPort.Get();
                var listenPort = Config.Cashier.ListenPort.Get();
                CashierSocket = new UdpSocket(sendPort, listenPort);
                // The handler is attached before Open, so the socket has its handler in place from
                // the moment it opens.
                CashierSocket.NewMessage += ProcessCashierMessage;

                CashierSocket.Open();
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Returns {total, level:[{denomination: count}, ...]}. The -1 default separates a missing
        /// key from a real zero count, so zero counts are kept. Example: with Denominations 100 and
        /// 500 and a [BILLS] section holding TOTAL=600 and 100=1 but no 500 key, the result is
        /// total 600 with level [{"100":1}].
        /// </summary>
        public JObject GetCashData(clsIni iniFile, string type = "BILLS")
        {
            dynamic jsonData = new JObject();

            try
            {
                jsonData.total = iniFile.ReadInteger(type, "TOTAL", 0);
                var arr = new JArray();
                foreach (var d in Denominations)
                {
                    var key = d.ToString();
                    var value = iniFile.ReadInteger(type, key, -1);
                    var obj = new JObject();
                    if (value >= 0)
                    {
                        obj.Add(key, value);
                        arr.Add(obj);
                    }
                }

                jsonData.level = arr;
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod(), iniFile);
            }

            return jsonData;
        }

        /// <summary>
        /// Reads every file in today's log folder and keeps those whose shift_id matches, or all of
        /// them for "all". If Staff is null or one file fails to parse, the loop stops there and
        /// the entries gathered so far are returned.
        /// </summary>
        public JArray GetTokenData(string shift_id = "all")
        {
            var arr = new JArray();
            try
            {
                var folder = Staff.Setting.Log.GetFolderOfToday();
                foreach (var file in Directory.GetFiles(folder))
                {
                    var data = JsonConvert.DeserializeObject<Token.Setting.Data>(File.ReadAllText(file));
                    if (shift_id == "all" || shift_id == data.shift_id)
                    {
                        arr.Add(data.ToJObject());
                    }
                }
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod(), shift_id);
            }

            return arr;
        }

        public List<Staff> QueryStaffList()
        {
            var staffList = new List<Staff>();
            try
            {
                var message = JsonConvert.SerializeObject(new { action = ServerAction.StaffList });
                var reply = QueryServer(message);
                if (reply.success)
                {
                    File.WriteAllText(StaffListTxt, reply.ToString(true));
                    staffList = JsonConvert.DeserializeObject<List<Staff>>(reply.data["users"].ToString());
                }
                else
                {
                    reply = Reply.Parse(File.ReadAllText(StaffListTxt));
                    staffList = JsonConvert.DeserializeObject<List<Staff>>(reply.data["users"].ToString());
                }

                // Each staff object is given a back-reference to this form.
                staffList.ForEach((staff) =>
                {
                    staff.MainForm = this;
                });

                StaffList = staffList;
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return staffList;
        }

        /// <summary>
        /// Unlike the other queries, the whole reply text is cached and parsed, not a single data
        /// field. The null-conditional check sends a null reply to the file fallback.
        /// </summary>
        public List<Shift> QueryShiftList()
        {
            try
            {
                var msg = new { action = ServerAction.ShiftList };
                var reply = QueryServer(JsonConvert.SerializeObject(msg));
                if (reply?.success ?? false)
                {
                    File.WriteAllText(ShiftListTxt, reply.ToString(false));
                    ShiftList = Shift.ConvertToList(this, reply.ToString(false));
                }
                else
                {
                    var txt = File.ReadAllText(ShiftListTxt);
                    ShiftList = Shift.ConvertToList(this, txt);
                }

                // Restores the saved shift ID, which defaults to "1". If no shift in the list has
                // that ID, the first shift is used. With an empty list, a new shift named
                // "Default" is created with the saved ID, and that shift is not part of ShiftList.
                var shiftID = ShiftIni.ReadString("GENERAL", "ID", "1");
                Shift = ShiftList.Find((Shift x) => { return x.ID == shiftID; });
                if (Shift == null)
                {
                    if (ShiftList.Count > 0)
                        Shift = ShiftList[0];
                    else
                        Shift = new Shift(this, shiftID, "Default");
                }
                // Persists whichever shift was chosen, so the next start restores it.
                Shift.SaveConfig();

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return ShiftList;
        }

        /// <summary>
        /// Wraps around the list. Example: with three shifts and the current one at index 2, the
        /// result is index 0. If the current shift is not in the list (index -1), the current shift
        /// is returned unchanged.
        /// </summary>
        public Shift GetNextShift()
        {
            var nextShift = Shift;
            try
            {
                var index = ShiftList.IndexOf(Shift);
                if (index >= 0)
                {
                    if (index == ShiftList.Count - 1)
                        nextShift = ShiftList[0];
                    else
                        nextShift = ShiftList[index + 1];
                }
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return nextShift;
        }

        public Shift GetLastShift()
        {
            var lastShift = Shift;
            try
            {
                // On an empty list, the index -1 throws. The exception is caught and the current
                // Shift is returned.
                lastShift = ShiftList[ShiftList.Count - 1];
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return lastShift;
        }

        public void NextShift(bool doEOD = false)
        {
            try
            {
                // Refreshing first replaces Shift with a member of the new ShiftList, which the
                // IndexOf call below relies on.
                QueryShiftList();
                // The report is built from the ShiftIni counters and this shift's token logs
                // before ResetCount clears them. IO must be an MCU or the cast throws and nothing
                // further runs.
                var data = new
                {
                    action = ServerAction.ShiftReport,
                    data = new
                    {
                        accounting_date = AccountDay.ToString(Global.DateFormat),
                        shift_id = Shift.ID,
                        user_id = Staff.ID,
                        total_amount = ShiftIni.ReadInteger("GENERAL", "TOTAL_AMOUNT", 0),
                        bills = GetCashData(ShiftIni),
                        coins = GetCashData(ShiftIni, "COINS"),
                        tokens = GetTokenData(Shift.ID),
                        odo_token_out = ((MCU)IO).TokenOUT.TokenAccumulation,
                        odo_token = TokenODO,
                        odo_cash = CashODO,
                    }
                };
                Shift.Temp.Write(JsonConvert.SerializeObject(data));
                var printPath = SavePrintFile(ShiftIni);
                // A shift report is printed only in multiple-shift mode, while EOD always prints.
                if (MultipleShifts)
                    PrintTxtFile(printPath);

                var shiftIndex = ShiftList.IndexOf(Shift);
                // With doEOD the shift report is written to Shift.Temp but not uploaded here, and
                // the shift is not advanced. EOD then writes its own report and starts the upload.
                if (!doEOD)
                {
                    Shift.UploadStart();
                    // An index of -1 means the current shift is not in the list, such as the
                    // created "Default" shift. In that case message 15 is shown and the shift
                    // stays the same.
                    if (shiftIndex >= 0)
                    {
                        Shift = GetNextShift();
                        Shift.SaveConfig();
                        AtmDialog.Show(MultiLanguage.GetMessageDefault(14, MessageType.M), MessageBoxButtons.OK);
                    }
                    else
                        AtmDialog.Show(MultiLanguage.GetMessageDefault(15, MessageType.M), MessageBoxButtons.OK);
                }
                // Counters are reset on both paths, after the report data has already been
                // serialized.
                ResetCount(ShiftIni);

                // Blocks the calling thread for one second before EOD runs.
                Task.Delay(1000).Wait();

                if (doEOD)
                    EOD();

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        public DateTime GetNextAccountDay()
        {
            var nextAccountDay = DateTime.Today;
            try
            {
                // The accounting day never moves backwards. Example: if AccountDay is today, the
                // result is tomorrow; if it is three days ago, the result is today, skipping the
                // missed days.
                if (AccountDay >= DateTime.Today)
                    nextAccountDay = AccountDay.AddDays(1);
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return nextAccountDay;
        }

        public void EOD()
        {
            try
            {
                // Covers every shift, since GetTokenData is called with the default "all", and
                // takes its totals from EODini instead of ShiftIni.
                var data = new
                {
                    action = ServerAction.EodReport,
                    data = new
                    {
                        accounting_date = AccountDay.ToString(Global.DateFormat),
                        total_amount = EODini.ReadInteger("GENERAL", "TOTAL_AMOUNT", 0),
                        bills = GetCashData(EODini),
                        coins = GetCashData(EODini, "COINS"),
                        tokens = GetTokenData(),
                        odo_token_out = ((MCU)IO).TokenOUT.TokenAccumulation,
                        odo_token = TokenODO,
                        odo_cash = CashODO,
                    }
                };
                Shift.Temp.Write(JsonConvert.SerializeObject(data));
                Shift.UploadStart();

                var printPath = SavePrintFile(EODini);
                PrintTxtFile(printPath);

                // The report is uploaded and printed whatever the list holds. Counters, accounting
                // day and shift only change when shifts exist; otherwise message 16 is shown and
                // the counters are kept.
                if (ShiftList.Count > 0)
                {
                    ResetCount(EODini);
                    // The closed day is captured before AccountDay advances, so message 17 names
                    // the day that was just ended.
                    var txt = AccountDay.ToString(Global.DateDisplayFormat);
                    AccountDay = GetNextAccountDay();

                    Shift = ShiftList[0];
                    Shift.SaveConfig();
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(17, MessageType.M, txt), MessageBoxButtons.OK);
                }
                else
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(16, MessageType.M), MessageBoxButtons.OK);

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The absence of ORDER/ACCOUNT_DAY marks a first run. Setting AccountDay writes that key,
        /// so later calls return false. ShiftList must already be loaded, or the exception leaves
        /// first false.
        /// </summary>
        public bool InitializeEOD()
        {
            var first = false;
            try
            {
                if ((EODini?.ReadString("ORDER", "ACCOUNT_DAY", null)) == null)
                {
                    AccountDay = DateTime.Today;
                    ResetCount(EODini);
                    ResetCount(ShiftIni);
                    if (ShiftList.Count > 0)
                        Shift = ShiftList[0];
                    first = true;
                }

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return first;
        }
    }
}
