/*
 * Builds shift entries from a server JSON reply, keeps the account day in the EOD ini, and uploads
 * queued log files in the background. Constructing a Shift stores the main form and recreates the
 * static Log, Temp and Error logs. Until one is built, UploadStart only returns the stored task.
 * ConvertToList turns the reply's data.shifts array into Shift objects. UploadStart sends each
 * file in the Temp folder through the main form's server query and then hands it to Log or Error
 * depending on the reply.
 */
using io.api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase;

namespace ATM
{
    public class Shift 
    {
        private DateTime accountDay { get; set; }
        public static string PrintFolder { get; set; } = Environment.CurrentDirectory + @"\Token\ShiftPrint\";

        public DateTime AccountDay
        {
            get
            {
                // MinValue means the value has not been loaded. The first read parses the ini
                // value, falling back to today's date formatted with Global.DateFormat, and caches
                // the result.
                if (accountDay == DateTime.MinValue)
                {
                    string shiftDay = EODini.ReadString("ORDER", "ACCOUNT_DAY", DateTime.Now.ToString(Global.DateFormat));
                    accountDay = DateTime.Parse(shiftDay);                    
                }
                return accountDay;
            }
            // The setter updates the cache and writes the value back in the same format the getter
            // parses.
            protected set
            {
                accountDay = value;
                EODini.WriteString("ORDER", "ACCOUNT_DAY", value.ToString(Global.DateFormat));
            }

        }
        public string ID { get; protected set; }
        public string Title { get; protected set; }
        

        private static AtmForm MainForm { get; set; }
        private clsIni EODini { get; set; }
        private clsIni ShiftIni { get; set; }

        public static Token.Log Log { get; set; }
        public static Token.Log Temp { get; set; }
        public static Token.Log Error { get; set; }

        public Shift(AtmForm atm, string id, string title)
        {
            try
            {
                // These statics are shared by all instances and each new Shift replaces them, so
                // the most recently constructed one decides which form and log folders UploadStart
                // uses.
                MainForm = atm;
                EODini = atm.EODini;
                ShiftIni = atm.ShiftIni;
                Log = new Token.Log(atm, "ShiftLog", true);
                Temp = new Token.Log(atm, "ShiftTemp", false);
                Error = new Token.Log(atm, "ShiftError", false);
                ID = id;
                Title = title;
            }
            catch (Exception ex)
            {
                atm?.CatchException(ex, MethodBase.GetCurrentMethod(), new object[] { atm, id, title });
            }
        }
        public void SaveConfig()
        {
            ShiftIni.WriteString("GENERAL", "ID", ID);
        }
        public static List<Shift> ConvertToList(AtmForm atm, string recStr)
        {
            List<Shift> shifts = new List<Shift>();
            try
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(recStr);

                // Entries are produced only when the data object has a shifts property; otherwise
                // the returned list is empty.
                if (((JObject)data["data"]).Property("shifts") != null)
                {
                    foreach (JObject shift in data["data"]["shifts"])
                    {
                        // If an element lacks id or title, the exception stops the loop, and the
                        // shifts collected so far are still returned.
                        shifts.Add(new Shift(atm, shift["id"].ToString(), shift["title"].ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                atm?.CatchException(ex, MethodBase.GetCurrentMethod(), new object[] { atm, recStr });
            }
            return shifts;
        }

        private static Task Uploading { get; set; }
        public static Task UploadStart()
        {
            try
            {
                if(MainForm == null)
                {
                    return Uploading;
                }
                Action newTask = () =>
                {
                    // The outer loop polls while Temp holds any file, waiting a second per pass
                    // and sending nothing while the local server socket is disconnected.
                    string[] logs = Directory.GetFiles(Temp.Folder, "*", SearchOption.AllDirectories);

                    while (logs.Length > 0)
                    {
                        // 放慢log上傳速度，避免跟主程式競爭socket傳輸資源
                        Task.Delay(1000).Wait();
                        if (MainForm.LocalServerSyncSocket.Connected)
                        {

                            foreach (string logFile in new List<string>(from time in logs orderby time select time))
                            {

                                Reply reply = MainForm.QueryServer(File.ReadAllText(logFile));
                                // An empty reply ends the whole upload at once, leaving this file
                                // and the rest in Temp for a later UploadStart call.
                                if (reply.Empty)
                                {
                                    return;
                                }
                                else if (reply.success)
                                {
                                    Log.MoveFrom(logFile);
                                }
                                else
                                {
                                    Error.MoveFrom(logFile);
                                }

                                // 放慢log上傳速度，避免跟主程式競爭socket傳輸資源
                                Task.Delay(1000).Wait();
                            }
                            // Rescanning picks up files added to Temp during this pass, and the
                            // loop ends only when a scan finds none.
                            logs = Directory.GetFiles(Temp.Folder, "*", SearchOption.AllDirectories);
                        }
                    }
                };
                // Global.RunOne gets the previous task together with the new work, and its
                // returned task is stored and handed back to every caller.
                Uploading = Global.RunOne(Uploading, newTask);
            }
            catch (Exception ex)
            {
                MainForm?.CatchException(ex, MethodBase.GetCurrentMethod());
            }
            return Uploading;
        }
    }
}
