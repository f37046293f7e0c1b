
/*
 * Prints text files, tallies received cash into ini counters, clears those counters, and exchanges
 * JSON status messages with a cashier endpoint. An incoming cashier message with action "501"
 * makes StatusReport take a snapshot from the EOD ini and monitor flags, serialize it, and pass it
 * to SendToCashier. CashCount and ResetCount write the same StatisticsIni, EODini and ShiftIni
 * keys that StatusReport later reads. Each method catches its own exceptions and passes them, with
 * its input, to CatchException, so none of them throws to its caller.
 */
using IpSocket;

using Log;

using MultiLanguage;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using io.api;
using System;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ATM
{
    public partial class AtmForm : Form
    {
        /// <summary>
        /// The print route is chosen by WinPosPrinter.TargetEOD; a target other than these two
        /// cases does nothing.
        /// </summary>
        public void PrintTxtFile(string file)
        {
            try
            {
                switch (WinPosPrinter.TargetEOD)
                {
                    case WinPosPrinter.Target.SERIAL_PORT:
                        if (WinPosPrinter.Enabled)
                        {
                            // Paper is checked before the port is opened, and the port is opened
                            // only when it is not already open.
                            Printer.CheckPaper();
                            if (!Printer.Port.IsOpen) Printer.Open();
                            // The file is sent line by line with WriteLine, so the port writes
                            // each line ending, not the file's own.
                            foreach (var line in File.ReadAllLines(file))
                                Printer.Port.WriteLine(line);
                            Printer.CutPaper();
                            // Blocks the calling thread for 100 ms after the cut and before the
                            // port is closed.
                            Task.Delay(100).Wait();
                            Printer.Close();

                            FetchLight(-1);
                        }
                        break;
                    case WinPosPrinter.Target.LOCAL_SERVER:
                        // When the socket is not connected, nothing is printed and no message is
                        // shown.
                        if ( LocalServerSyncSocket.Connected == true )
                        {
                            dynamic json = new JObject();
                            json.action = ServerAction.Print;
                            json.data = new JObject();
                            // The whole file goes to the server as one print_content string in a
                            // single request.
                            json.data.print_content = File.ReadAllText( file );
                            Reply local_reply = QueryServer(json);
                            // Only a reply with success false shows message 18; the print is not
                            // retried.
                            if (local_reply.success == false)
                                OtherForm.AtmDialog.Show(MultiLanguage.GetMessageDefault( 18, MessageType.M ), MessageBoxButtons.OK);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), file);
            }
        }

        /// <summary>
        /// cash is one denomination's value, so the totals grow by that amount and the
        /// denomination's own key grows by one. For example, CashCount(100) adds 100 to BILLS TOTAL
        /// and adds 1 to BILLS key "100" in both the EOD and shift ini files.
        /// </summary>
        private void CashCount(int cash, string type = "BILLS")
        {
            try
            {
                StatisticsIni.AddInteger("CASH", "RECEIVED", cash);
                EODini.AddInteger("GENERAL", "TOTAL_AMOUNT", cash);
                EODini.AddInteger(type, "TOTAL", cash);
                EODini.AddInteger(type, cash.ToString(), 1);
                ShiftIni.AddInteger("GENERAL", "TOTAL_AMOUNT", cash);
                ShiftIni.AddInteger(type, "TOTAL", cash);
                ShiftIni.AddInteger(type, cash.ToString(), 1);

                // Harvest gets the same amount and type as the ini counters.
                Harvest.AddCash(cash, type);

                // The level counters count items, not money; a type other than "BILLS" or "COINS"
                // still updates the ini files but neither level.
                if (type == "BILLS") BillLevel++;
                else if (type == "COINS") CoinLevel++;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), cash);
            }
        }

        /// <summary>
        /// How much is cleared depends on which ini object is passed: EODini also loses the order
        /// number and EH_DIFFERENCE; EODini and ShiftIni lose the general total and token counters;
        /// any ini loses its bill and coin counts.
        /// </summary>
        public void ResetCount(clsIni ini)
        {
            try
            {
                // The check is by reference, so a different clsIni holding the same file does not
                // match.
                if (ini == EODini)
                {
                    ini.WriteInteger("ORDER", "DAY_ORDER_NUMBER", 0);

                    ini.WriteInteger("TOKENS", "EH_DIFFERENCE", 0);
                }

                if (ini == ShiftIni || ini == EODini)
                {
                    ini.WriteInteger("GENERAL", "TOTAL_AMOUNT", 0);

                    ini.WriteInteger("TOKENS", TokenFor.EXCHANGE.ToString(), 0);
                    ini.WriteInteger("TOKENS", TokenFor.PICK_UP.ToString(), 0);
                    ini.WriteInteger("TOKENS", TokenFor.GAME.ToString(), 0);
                    ini.WriteInteger("TOKENS", TokenFor.EMPTYING.ToString(), 0);
                    ini.WriteInteger("TOKENS", TokenFor.MAKEUP.ToString(), 0);
                    ini.WriteInteger("TOKENS", "TOPUP", 0);
                    ini.WriteInteger("TOKENS", "ADD", 0);
                    ini.WriteInteger("TOKENS", "MINUS", 0);
                }

                // The -1 default means a missing key reads as non-positive and is not created;
                // only positive values are written back as 0.
                if (ini.ReadInteger("BILLS", "TOTAL", -1) > 0)
                    ini.WriteInteger("BILLS", "TOTAL", 0);

                if (ini.ReadInteger("COINS", "TOTAL", -1) > 0)
                    ini.WriteInteger("COINS", "TOTAL", 0);

                // Keys are zeroed only for values in Denominations; other denomination keys stay
                // as they are.
                foreach (var denomination in Denominations)
                {
                    if (ini.ReadInteger("BILLS", denomination.ToString(), -1) > 0)
                        ini.WriteInteger("BILLS", denomination.ToString(), 0);

                    if (ini.ReadInteger("COINS", denomination.ToString(), -1) > 0)
                        ini.WriteInteger("COINS", denomination.ToString(), 0);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), ini);
            }
        }

        public void StatusReport()
        {
            try
            {
                // Each flag is 0 or 1 so the report carries plain integers.
                int flag_paused = 0,
                    flag_local_connetion = 0,
                    flag_cash_level = 0,
                    flag_token_level = 0,
                    flag_cash_empty = 0,
                    flag_token_empty = 0, flag_print = 0;

                // With no Web object, the page is reported as Unknown.
                int web_page = (int)(Web?.CurrentPage ?? WebUI.Page.Unknown);

                if (Paused) flag_paused = 1;
                if (Monitor.LocalServer.Triggered) flag_local_connetion = 1;
                if (Monitor.NoteLevel.Triggered || Monitor.NoteIN.Triggered) flag_cash_level = 1;
                // The coin monitors set cash_empty, while the note monitors set cash_level.
                if (Monitor.CoinLevel.Triggered || Monitor.CoinIN.Triggered) flag_cash_empty = 1;
                if (Monitor.TokenLevel.Triggered) flag_token_level = 1;
                // token_empty comes from the sensor icon status, set whenever that status is not
                // Normal.
                if (Monitor.SensorIcon.StatusNow != ATM.Monitor.Status.Normal) flag_token_empty = 1;
                if (Monitor.Printer.Triggered || Monitor.Paper.Triggered) flag_print = 1;

                // status report
                dynamic json = new
                {
                    action = "501",
                    client_uuid = UUID,
                    data = new
                    {
                        cashier_id = CashierID,
                        cash_count = new
                        {
                            accountday = AccountDay.ToString(Global.DateFormat),
                            shift = Shift?.ID ?? "",
                            total = EODini.ReadInteger("GENERAL", "TOTAL_AMOUNT", 0),
                            bill = GetCashData(EODini, "BILLS"),
                            coin = GetCashData(EODini, "COINS")
                        },
                        abnormal = new
                        {
                            paused = flag_paused,
                            local_connetion = flag_local_connetion,
                            cash_level = flag_cash_level,
                            cash_empty = flag_cash_empty,
                            token_level = flag_token_level,
                            token_empty = flag_token_empty,
                            print = flag_print,
                        },
                        message = JArray.FromObject( Pause.MessageList ),
                        web_page,
                        token_level = TokenLevel.Value,
                        token_max = TokenLevel.Max,
                        token_min = TokenLevel.Min
                    }
                };

                // The report's totals come from EODini, and shift is an empty string when there is
                // no Shift.
                var json_string = JsonConvert.SerializeObject(json);
                SendToCashier(json_string);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Every message is logged with a timestamp before it is parsed, so a message that fails to
        /// parse is still in the log.
        /// </summary>
        private void ProcessCashierMessage(string message)
        {
            try
            {
                var logger = string.Format("Reveive From Cashier({0}):\r\n", DateTime.Now.ToString("HH:mm:ss.ffff"));
                Log.Write(logger + message);

                dynamic jsonObj = JObject.Parse(message);

                // Only action "501" gets a response; any other action is logged and ignored.
                switch ((string)jsonObj.action)
                {
                    case "501":
                        StatusReport();
                        break;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), message);
            }
        }

        /// <summary>
        /// msg must be a JSON object string, or the parse throws and nothing is sent.
        /// </summary>
        private void SendToCashier(string msg)
        {
            try
            {
                dynamic jsonObj = JObject.Parse(msg);
                jsonObj.client_uuid = UUID;

                // Creates data when it is absent so that cashier_id can be set on it.
                if (jsonObj.data == null)
                    jsonObj.data = new JObject();

                jsonObj.data.cashier_id = CashierID;

                var logger = string.Format("Send To Cashier({0}):\r\n",DateTime.Now.ToString("HH:mm:ss.ffff"));
                // The parsed object, with client_uuid and cashier_id filled in, is logged with its
                // action as the second argument.
                Log.Write(logger + jsonObj, jsonObj?.action.ToString());

                // The msg string passed in is what is sent to CashierIP.
                CashierSocket.Send(msg, CashierIP);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), msg);
            }
        }

        /// <summary>
        /// If GetBig5Width throws, the width falls back to the string's character count.
        /// </summary>
        private int Big5Width(string text)
        {
            var width = text.Length;
            try
            {
                width = Global.GetBig5Width(text);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), text);
            }
            return width;
        }
    }
}
