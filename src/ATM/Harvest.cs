/*
 * Records the opening of the bill or coin box. Load must run first: it creates the three Token.Log
 * outputs, opens BillHarvest.ini and CoinHarvest.ini in the working directory's Token folder, and
 * seeds cash types and zero counts for the denominations the EOD ini lists. A Harvest built for a
 * cash type picks one of those ini files and fills its public snake_case properties from it.
 * Execute prints a report from that ini, writes the object to the temp log, copies the ini into
 * today's log folder, and finally resets the counts and stamps LAST_TIME, which the next Harvest
 * reads. AddCash adds deposits to the same files between harvests.
 */
using io.api;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public class Harvest : JsonFormat
    {
        /// <summary>
        /// Static state shared by every Harvest and set by Load; an instance built before Load
        /// finds these null.
        /// </summary>
        internal static AtmForm MainForm { get; set; }
        internal static clsIni BillIni { get; set; }
        internal static clsIni CoinIni { get; set; }
        /// <summary>
        /// The ini for this instance's cash type; counts are read from it, and LAST_TIME is written
        /// back to it.
        /// </summary>
        internal clsIni ExecutedIni { get; set; }
        internal static Token.Log Print { get; set; }
        internal static Token.Log Log { get; set; }
        internal static Token.Log Temp { get; set; }

        internal string LastTimeDisplay { get; set; } = "";
        internal string Title { get; set; } = "";
        internal string CashSection { get; set; } 

        /// <summary>
        /// These public properties carry the record's data; harvested_at and created_at always hold
        /// the same timestamp.
        /// </summary>
        public Cash harvest_type { get; set; }
        public string account_date { get; set; }
        public string shift_id { get; set; }
        public string last_harvested_at { get; set; }
        public string harvested_at { get; set; }
        public string created_by { get; set; }
        public string created_at { get; set; }
        public JObject cash { get; set; }

        private DateTime ExecuteTime { get; set; }
        private DateTime LastTime { get; set; }

        /// <summary>
        /// Underscore blank printed in place of values the report leaves empty.
        /// </summary>
        static internal string Dash = "__________";

        static internal string GENERAL { get; set; } = "GENERAL";
        static internal string TITLE { get; set; } = "TITLE";
        static internal string CASH_TYPE { get; set; } = "CASH_TYPE";
        static internal string LAST_TIME { get; set; } = "LAST_TIME";

        static internal string BILLS { get; set; } = "BILLS";
        static internal string COINS { get; set; } = "COINS";
        static internal string TOTAL { get; set; } = "TOTAL";

        static public void Load(AtmForm atm)
        {
            MainForm = atm;
            try
            {
                Print = new Token.Log(atm, "HarvestPrint", true);
                Log = new Token.Log(atm, "HarvestLog", true);
                Temp = new Token.Log(atm, "HarvestTemp", true);

                string billhpath = Environment.CurrentDirectory + "\\Token\\BillHarvest.ini";
                string coinhpath = Environment.CurrentDirectory + "\\Token\\CoinHarvest.ini";

                BillIni = new clsIni(billhpath);
                CoinIni = new clsIni(coinhpath);

                // Writing only when the key is empty keeps existing values; the CASH_TYPE markers
                // tell the two files apart.
                if (BillIni.ReadString(GENERAL, CASH_TYPE, string.Empty) == string.Empty)
                {
                    BillIni.WriteString(GENERAL, CASH_TYPE, BILLS);
                }

                if (CoinIni.ReadString(GENERAL, CASH_TYPE, string.Empty) == string.Empty)
                {
                    CoinIni.WriteString(GENERAL, CASH_TYPE, COINS);
                }

                // A denomination gets a zero entry only when the EOD ini lists it in the same
                // section, and existing counts are never overwritten, so repeated Load calls leave
                // counts intact.
                foreach (int denomination in MainForm.Denominations)
                {
                    clsIni eod = MainForm.EODini;
                    string key = denomination.ToString();

                    if (eod.ReadString(BILLS, key, string.Empty) != string.Empty)
                    {
                        if(BillIni.ReadString(BILLS, key, string.Empty) == string.Empty)
                        {
                            BillIni.WriteString(BILLS, key, "0");
                        }
                    }

                    if (eod.ReadString(COINS, key, string.Empty) != string.Empty)
                    {
                        if (CoinIni.ReadString(COINS, key, string.Empty) == string.Empty)
                        {
                            CoinIni.WriteString(COINS, key, "0");
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public Harvest(Cash type)
        {
            try
            {
                harvest_type = type;
                // BillIni is the fallback, so Cash.Default reads the bill file but leaves Title
                // empty and CashSection null.
                ExecutedIni = BillIni;
                if (type == Cash.Coins)
                {
                    Title = "硬幣開箱紀錄";
                    ExecutedIni = CoinIni;
                    CashSection = COINS;
                }
                else if (type == Cash.Bills)
                {
                    Title = "紙鈔開箱紀錄";
                    ExecutedIni = BillIni;
                    CashSection = BILLS;
                }
                account_date = MainForm.AccountDay.ToString(Global.DateFormat);
                shift_id = MainForm.Shift.ID;
                last_harvested_at = ExecutedIni.ReadString(GENERAL, LAST_TIME, "").Trim();
                // ExecuteTime is still default here, so harvested_at and created_at hold
                // DateTime.MinValue text until Execute overwrites them.
                harvested_at = ExecuteTime.ToString(Global.TimeFormat);
                created_by = MainForm.Staff.ID;
                created_at = harvested_at;
                cash = MainForm.GetCashData(ExecutedIni, CashSection);

                // Without a stored LAST_TIME, LastTimeDisplay stays empty and the previous-time
                // line prints blank.
                if(last_harvested_at.Length > 0)
                {
                    LastTime = Global.TimeOf(last_harvested_at);
                    LastTimeDisplay = LastTime.ToString(Global.TimeDisplayFormat);
                }
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public void Execute()
        {
            try
            {
                // SavePrint must run before the finally block resets counts, because it reads the
                // per-denomination counts and TOTAL still in the ini.
                ExecuteTime = DateTime.Now;
                string txt = SavePrint(ExecutedIni);

                MainForm.PrintTxtFile(txt);

                harvested_at = ExecuteTime.ToString(Global.TimeFormat);
                created_at = harvested_at;

                Temp.Write(ToString(true));

                //資料夾
                string pathH = ExecutedIni.FileName;
                string fname = System.IO.Path.GetFileName(pathH);
                // Inserts the timestamp before the extension, so "BillHarvest.ini" becomes
                // "BillHarvest" + time + ".ini". A name without ".ini" makes IndexOf return -1 and
                // Insert throw, and an existing target makes Copy throw; both are caught below.
                fname = fname.Insert(fname.IndexOf(".ini"), ExecuteTime.ToString(Log.TimeFormat));
                string pathL = Log.GetFolderOfToday() + "\\" + fname;
                System.IO.File.Copy(pathH, pathL);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            finally
            {
                // Runs even after a failure above, so counts are cleared and LAST_TIME advances
                // whether or not printing or the backup succeeded.
                MainForm.ResetCount(ExecutedIni);
                ExecutedIni.WriteString(GENERAL, LAST_TIME, ExecuteTime.ToString(Global.TimeFormat));
            }
        }

        public string TextOf(int code, MessageType type, params object[] para)
        {
            return MainForm.MultiLanguage.GetMessageDefault(code, type, para); 
        }

        /// <summary>
        /// Saving this Harvest's print file
        /// </summary>
        /// <param name="ini">The executed cash's ini file of this harvest</param>
        /// <returns>file.txt's path</returns>
        public string SavePrint(clsIni ini)
        {
            // Stays null if Print.Write throws, and that null is returned.
            string printfile = null;

            try
            {
                // The returned path is the file that every later section is appended to.
                printfile = Print.Write("", CashSection);

                string[] header = new string[2] {
                    Title.PadLeft(20),
                    " "
                };

                System.IO.File.AppendAllLines(printfile, header);

                Dictionary<string, string> memo = new Dictionary<string, string>()
                {
                    { TextOf(124, MessageType.U), MainForm.Store },
                    { TextOf(125, MessageType.U), MainForm.MachineSN },
                    { TextOf(126, MessageType.U), MainForm.AccountDay.ToString(Global.DateDisplayFormat) },
                    { TextOf(127, MessageType.U), Global.DayOfWeekIn(MainForm.MultiLanguage.cultureName, MainForm.AccountDay) },
                    { "上次開箱時間", LastTimeDisplay },
                    { "本次開箱時間", ExecuteTime.ToString(Global.TimeDisplayFormat) },
                };

                // Labels and values go to Align as the first and third lists, with note1 empty.
                List<string> key = memo.Keys.ToList();
                List<string> note1 = new List<string>();
                List<string> line2 = memo.Values.ToList();
                List<string> DateTerminal = new List<string>(MainForm.Align(key, note1, line2));
                    DateTerminal.Add(" ");

                Dictionary<int, int> denoCounts = new Dictionary<int, int>();

                // Each denomination is looked up in BILLS, then COINS, with -1 meaning absent, so
                // only keys present in the ini are listed; a zero count still prints.
                foreach (int deno in MainForm.Denominations)
                {
                    int c = ini?.ReadInteger(BILLS, deno.ToString(), -1) ?? -1;
                    if (c == -1)
                    {
                        c = ini?.ReadInteger(COINS, deno.ToString(), -1) ?? -1;
                    }

                    if(c >= 0)
                    {
                        Global.Set(denoCounts, deno, c);
                    } 
                }

                // "N0" uses the current culture's group separator, e.g. 1000 prints as "1,000" in
                // en-US; the third column is all Dash blanks, one per denomination.
                key = denoCounts.Keys.Select(x => x.ToString("N0")).ToList();
                note1 = denoCounts.Values.Select(x => x.ToString("N0")).ToList();
                line2 = Enumerable.Repeat(Dash, key.Count).ToList();

                // Header cells go in at index 0 after the data lists are built, so they head each
                // column.
                key.Insert(0, "面額");
                note1.Insert(0, "應計數量");
                line2.Insert(0, "實際數量");

                List<string> DenoTable = new List<string>(MainForm.Align(key, note1, line2));
                    DenoTable.Add(" ");

                key.Clear();
                note1.Clear();
                line2.Clear();

                // The upper-cased enum name selects the TOTAL section: Cash.Coins gives "COINS",
                // matching what AddCash writes, while Cash.Default gives "DEFAULT", a section
                // AddCash never writes.
                string Counted = harvest_type.ToString().ToUpper();
                int sumCounted = 0;
                {
                    key.Add("實際總額"); 
                    line2.Add(Dash);
                    key.Add("應計總額");
                    line2.Add((sumCounted = ini.ReadInteger(Counted, TOTAL, 0)).ToString("N0"));
                    key.Add("差額");
                    line2.Add(Dash);
                }

                List<string> SumTable = new List<string>(MainForm.Align(key, note1, line2));
                    SumTable.Add(" ");

                key.Clear();
                note1.Clear();
                line2.Clear();

                key.Add("開箱人員:");
                line2.Add(Dash);
                key.Add(" ");
                line2.Add(" ");
                key.Add("清點人員:");
                line2.Add(Dash);
                // With auto-login, the first signer line, line2[0], gets the logged-in staff name;
                // the second signer line stays blank.
                if (Config.Staff.AutoLogin == true)
                    line2[0] = MainForm.Staff.Name;


                List<string> idTable = new List<string>(MainForm.Align(key, note1, line2));
                idTable.Add(" ");

                // Tables are appended only after all are built, so an exception while building
                // leaves just the header in the file.
                System.IO.File.AppendAllLines(printfile, DateTerminal);
                System.IO.File.AppendAllLines(printfile, DenoTable);
                System.IO.File.AppendAllLines(printfile, SumTable);
                System.IO.File.AppendAllLines(printfile, idTable);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }

            return printfile;
        }

        internal static void AddCash(int cash, string type)
        {
            try
            {
                // Any type other than COINS goes to BillIni, but the section written is still the
                // type string itself.
                clsIni ini = BillIni;
                if(type == COINS)
                {
                    ini = CoinIni;
                }
                // TOTAL is given the amount and the key named after the amount is given 1, so
                // AddCash(100, BILLS) sends 100 to TOTAL and 1 to key "100".
                ini.AddInteger(type, TOTAL, cash);
                ini.AddInteger(type, cash.ToString(), 1);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }

        public enum Cash
        {
            Default = 0,
            Bills = 1,
            Coins = 2,
        }
    }
}
