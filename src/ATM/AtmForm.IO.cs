using System;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using io.api;
using ATM.OtherForm;
using ATM.Monitor;
using static io.api.ioAction.Board;
using static io.api.ioAction.Coin;
using static io.api.ioAction.Bill;
using static io.api.ioAction.Token;
using static io.api.ioAction.Card;
using Newtonsoft.Json.Linq;

namespace ATM
{
    /// <summary>
    /// IO 訊息
    /// </summary>
    public partial class AtmForm : Form
    {
        /// <summary>
        /// Handles one JSON message from the IO board and dispatches it on its action code. Any
        /// exception is passed to CatchException together with the json, and the message is logged
        /// in finally.
        /// </summary>
        private void ShowIO(string json)
        {
            DateTime start = DateTime.Now;
            JsonReply reply = null;
            string msg = json;

            try
            {
                // If this yields null, reply.action throws and the catch handles it. The finally
                // block then logs the raw json without the header.
                reply = JsonConvert.DeserializeObject<JsonReply>(json);

                string io_api = GetIoAPI(reply.action);
                // The header is added before the switch so the log entry keeps it even when a case
                // throws.
                msg = $"Receive Form IO Board[{io_api}]({start.ToString("HH:mm:ss.ffff")}):\r\n" + msg;

                string d_command = reply.data["command"];

                switch (reply.action)
                {
                    case API001: // 電源回復
                        IO.turnOn(bItemControl.Item_IOBoard);
                        Monitor.IO.Trigger(false);
                        break;





                    case API000: // 初始化
                        IO.enable();

                        Version.IO_BOARD = reply.data["version"];
                        Version.IO_PRODUCT = reply.data["product"];

                        // Any product other than ATM2_0 raises a product-type event on every
                        // initialization.
                        if (IO.Product != ProductType.ATM2_0)
                            new ATM.Monitor.Event(ATM.Monitor.Event.Type.IO_PRODUCT_TYPE, d_command, 0);
                        break;
                    
                    
                    
                    
                    case API003: // 重置
                        new ATM.Monitor.Event(ATM.Monitor.Event.Type.IO_RESET, d_command, 0);

                        Monitor.IO.Trigger(true, MultiLanguage.GetMessageDefault(62, MessageType.M));

                        // The greeting is sent after the reset alarm is raised.
                        IO.Hello();
                        break;

                    case API098: // Monitoring
                        // The value is assigned here, not OR-ed in. Bits that API124 OR-ed in
                        // earlier are replaced by this report.
                        ErrorIO = Global.ToEnum<MCU.ErrorCode>(reply.data["error_code"]);

                        var ioErrors = new System.Collections.Generic.List<MCU.ErrorCode>() { MCU.ErrorCode.Cashbox_Badge, MCU.ErrorCode.IOPower_Off };
                        var doorErrors = new System.Collections.Generic.List<MCU.ErrorCode>() { MCU.ErrorCode.Door_Eject, MCU.ErrorCode.Door_Drop };

                        string message = "";
                        string message_sleep = "";

                        foreach (var error in ioErrors)
                            if (ErrorIO.HasFlag(error))
                                message += MessageOf[error] + "\r\n";

                        // A door error that is set goes into the sleep message. A door error that
                        // is clear has its text removed from the TokenOUT alarm, and the alarm
                        // turns off once no text is left.
                        foreach (var error in doorErrors)
                            if (ErrorIO.HasFlag(error))
                                message_sleep += MessageOf[error] + "\r\n";
                            else
                            {
                                // Door handle
                                ClearError(MessageOf[error]);
                                var alarm = Monitor.TokenOUT;
                                if (alarm.Message.Contains(MessageOf[error].ToUpper()))
                                {
                                    // The alarm text is stored in upper case, so the match uses
                                    // upper case too. The trims remove a trailing "\r\n":
                                    // "A\r\nB\r\n" becomes "A\r\nB".
                                    alarm.Message = alarm.Message.Replace(MessageOf[error].ToUpper(), "").Trim('\n').Trim('\r');
                                    if (alarm.Message.Length == 0)
                                        alarm.Trigger(false);
                                }
                            }

                        message = message.Trim('\n').Trim('\r');
                        message_sleep = message_sleep.Trim('\n').Trim('\r');
                        if (message.Length > 0)
                            Monitor.IO.Trigger(true, message);
                        if (message_sleep.Length > 0)
                            Monitor.TokenOUT.Trigger(true, message_sleep);

                        // A Printer_504b error starts a leak check on the token output.
                        if (ErrorIO.HasFlag(MCU.ErrorCode.Printer_504b))
                            IO.TokenOUT.CheckLeak();

                        // Picks out only the error bits that are set now and were not set in any
                        // earlier report, so each error raises its event once. For example, with
                        // OccurredIO 0101 and ErrorIO 0110, the XOR gives 0011, and masking with
                        // ~0101 leaves 0010.
                        var now = (OccurredIO ^ ErrorIO) & ~OccurredIO;
                        // OccurredIO keeps every bit reported so far. This must run after the line
                        // above, or nothing would ever count as new.
                        OccurredIO |= ErrorIO;
                        foreach (MCU.ErrorCode e in Enum.GetValues(typeof(MCU.ErrorCode)))
                        {
                            if (now.HasFlag(e))
                            {
                                var event_type = ATM.Monitor.Event.TypeOf(e);
                                if (event_type != ATM.Monitor.Event.Type.NONE)
                                    new ATM.Monitor.Event(event_type, d_command, 0);
                            }
                        }

                        foreach (Monitor.Alarm alarm in ComponentOf.Keys)
                        {
                            var flag = ComponentOf[alarm];
                            var flagName = flag.ToString().ToLower();
                            // The lower-cased flag name is the key in data. A missing or
                            // non-boolean value throws here, and the alarms after it in the loop
                            // are not updated.
                            var on_off = bool.Parse(reply.data[flagName]);

                            if (flagName.Contains("door"))
                                alarm.Trigger(on_off, on_off ? "OPENED" : "CLOSED");
                            else
                                alarm.Trigger(on_off, on_off ? "ON" : "OFF");
                        }
                        break;

                    case API009: // Timer
                        break;

                    case API096: // IO Busy
                        Monitor.IO.Trigger(true, MultiLanguage.GetMessageDefault(59, MessageType.M));
                        new ATM.Monitor.Event(ATM.Monitor.Event.Type.IO_POWER, d_command, 0);
                        // A busy board ends the current exchange.
                        Exchange.End();
                        break;
                    case API097: // IO Full
                        Monitor.IO.Trigger(true, "QUEUE FULL");
                        break;





                    case API100: // Coin In
                        Monitor.CoinIN.Trigger(false);
                        break;

                    case API110: // Coin Accepted
                        IO.recycleAnyCoin();
                        Web.Idle = WebUI.IdleStatus.Recounting;

                        // When parsing fails, total_coin is 0. EquipmentForm gets 0, and
                        // ReceiveCash(0) is still called after the alarm.
                        bool coinParsed = uint.TryParse(reply.data["value"], out uint total_coin);

                        if (SettingForm.TypeOfDialog == typeof(EquipmentForm))
                            EquipmentForm.CoinReceived?.Invoke(total_coin);
                        else
                        {
                            if (coinParsed)
                            {
                                CashCount((int)(total_coin), "COINS");
                                // A coin missing from the rate table is still counted and
                                // received. It only raises an alarm.
                                if (!Exchange.Rate.ContainsKey(total_coin))
                                    Monitor.CoinIN.Trigger(true, String.Format("Invalid Coin {0}", total_coin));
                            }
                            else
                                Monitor.CoinIN.Trigger(true, MultiLanguage.GetMessageDefault(57, MessageType.M));

                            ReceiveCash(total_coin);
                        }
                        break;





                    case API101: // Bill In
                        // While paused, the note is rejected before its value is read, so
                        // NoteAmount keeps its old value.
                        if (Paused)
                        {
                            Web.Idle = WebUI.IdleStatus.Recounting;
                            IO.rejectNoteIn();
                            break;
                        }

                        Web.Idle = WebUI.IdleStatus.Recounting;

                        // NoteAmount stays set until API102, API103 or API105 clears it. API102
                        // counts and receives this amount. A failed parse sets it to 0.
                        if (uint.TryParse(reply.data["value"], out NoteAmount))
                        {
                            if (!TurnOn[IO.NoteIN])
                                IO.rejectNoteIn();
                            else if ((Token.Promo.Enabled))
                            {
                                // While a promo is starting, the promo alone decides the note, and
                                // the rate table is not checked.
                                if (Promo.Starting) // Deposit & withdraw
                                {
                                    if (Token.Promo.Acceptable(NoteAmount))
                                        IO.acceptNoteIn();
                                    else
                                        IO.rejectNoteIn();
                                    break;
                                }
                                else if (Token.Promo.Deactivate(NoteAmount)) // Deposit & Sending
                                {
                                    IO.rejectNoteIn();
                                    break;
                                }
                            }
                            if (!Exchange.Rate.ContainsKey(NoteAmount))
                                IO.rejectNoteIn();
                            else
                            {
                                // Notes whose rate has Game > 0 need the local server socket to be
                                // connected.
                                if (!LocalServerSyncSocket.Connected && Exchange.Rate[NoteAmount].Game > 0)
                                    IO.rejectNoteIn();
                                else
                                {
                                    IO.acceptNoteIn();
                                    // After one note is accepted on CashToCard, or for a Game
                                    // note, intake is disabled so that note ends the input.
                                    if (Web?.CurrentPage == WebUI.Page.CashToCard)
                                        IO.disableNoteIn();
                                    if (Exchange.Rate[NoteAmount].Game > 0)
                                        IO.disableNoteIn();
                                }
                            }
                        }
                        else
                            Monitor.NoteIN.Trigger(true, MultiLanguage.GetMessageDefault(56, MessageType.M));
                        break;

                    case API102: // Bill Accepted
                        CashCount((int)NoteAmount, "BILLS");
                        ReceiveCash(NoteAmount);
                        NoteAmount = 0;
                        Monitor.NoteIN.Trigger(false);
                        break;
                    case API103: // Bill Rejected
                        NoteAmount = 0;
                        Monitor.NoteIN.Trigger(false);
                        break;
                    case API104: // Bill Holding
                        Token.PromoExtension.TimeoutCheck(Promo);
                        Monitor.NoteIN.Trigger(false);
                        break;
                    case API106: // Escrow Position
                        if (IO.Product == ProductType.ATM2_0)
                            IO.NoteIN.CheckVersion();
                        Monitor.NoteIN.Trigger(false);
                        break;
                    case API105: // Bill Connection
                        NoteAmount = 0;
                        Token.PromoExtension.TimeoutCheck(Promo);
                        Monitor.NoteIN.Trigger(false);
                        break;
                    case API107: // Bill Reset
                        IO.NoteIN.CheckVersion();
                        // During initialization only the version is checked. No event is raised
                        // and the devices are not switched.
                        if (Initializing)
                            break;
                        new ATM.Monitor.Event(ATM.Monitor.Event.Type.BILL_ACCEPTOR_RESET, d_command, 0);
                        if (Paused)
                            break;
                        DeviceOnOff(Web.CurrentPage);
                        break;
                    case API108: // Bill Error
                        new ATM.Monitor.Event(ATM.Monitor.Event.Type.BILL_ACCEPTOR_ERROR, d_command, 0);
                        string the_msg = reply.data["message"];
                        the_msg = Global.SeparateBy(the_msg, ' ');
                        Monitor.NoteIN.Trigger(true, the_msg);
                        break;
                    case API109: // Bill VER
                        Version.BILL_ACCEPTOR = reply.data["firmware"];
                        if (IO.Product == ProductType.ATM2_0)
                            SettingForm.RefreshUI();
                        break;





                    case API120: // Token In
                        Web.Idle = WebUI.IdleStatus.Recounting;
                        if (!StringToBool(reply.data["repeat"]))
                            ReceiveToken();
                        break;

                    case API121: // Checking Token
                        Web.Idle = WebUI.IdleStatus.Recounting;
                        Monitor.TokenIN.Trigger(true, MultiLanguage.GetMessageDefault(54, MessageType.M));
                        break;

                    case API124: // Token Out Finish
                        uint target = uint.Parse(reply.data["value"]);

                        bool done = bool.Parse(reply.data["completed"]);

                        // Token-out errors are merged into ErrorIO, and they stay there until the
                        // next API098 overwrites it.
                        if (IO.Version >= IO.ATM2_0)
                        {
                            var _err = Global.ToEnum<MCU.ErrorCode>(reply.data["error_code"]);

                            ErrorIO |= _err;
                            string message_token = MessageOf[MCU.ErrorCode.Printer_Sensor];

                            if (_err.HasFlag(MCU.ErrorCode.Printer_Sensor))
                            {
                                Monitor.TokenOUT.Trigger(true, message_token);
                                new ATM.Monitor.Event(ATM.Monitor.Event.Type.HOPPER_SENSOR, d_command, 0);
                                CallAttendant(message_token);
                            }
                            else
                                ClearError(message_token);
                        }

                        // Unfinished output is resumed with the target count from the report.
                        if (done)
                            IO.checkTokenOut();
                        else
                        {
                            Monitor.TokenOUT.Trigger(false);
                            TokenOutput(target);
                        }
                        break;

                    case API125: // Bill Emptied
                        uint emptied = uint.Parse(reply.data["token_out"]);
                        uint token_remain = uint.Parse(reply.data["token_out_remain"]);

                        // Counts and alarms are updated only while a sending is in progress.
                        // Tokens left over outside the emptying sending are reported as JAM.
                        if (CurrentSending?.Status == Token.Sending.Step.Doing)
                        {
                            TokenOutput(emptied, true);
                            SendingComplete(emptied);
                            if (TokenType == TokenFor.EMPTYING)
                                Monitor.TokenOUT.Trigger(false);
                            else if (token_remain > 0 && CurrentSending != Emptying)
                                Monitor.TokenOUT.Trigger(true, "JAM");
                            else
                                Monitor.TokenOUT.Trigger(false);
                        }
                        TokenLevel.CheckOK();
                        if (IO.Product == ProductType.ATM2_0)
                        {
                            Web.ShowTokenLevel(TokenLevel.Value, TokenLevel.Max);
                        }
                        break;

                    case API129: // Leak Sensor Status
                        // A positive leak count is cleared on the board and recorded as an event.
                        if (int.Parse(reply.data["leak_count"]) > 0)
                        {
                            IO.clearTokenLeak();
                            new ATM.Monitor.Event(ATM.Monitor.Event.Type.HOPPER_TOKEN_LEAK, d_command, 0);
                        }
                        break;
                    case API130: // Casher Sensor Trigger
                        Monitor.TokenOUT.Trigger(true, MultiLanguage.GetMessageDefault(55, MessageType.M));
                        break;





                    case API141: // RFID Scanned Finished
                        {
                            Web.Idle = WebUI.IdleStatus.Recounting;
                            var card_type = reply.data["card_type"];
                            // Dashes are removed first. read_data must then hold at least 32
                            // characters: 0–15 are the alt name and 16–31 are the last code.
                            // Anything shorter throws.
                            var card_no = reply.data["card_id"].Replace("-", "");
                            var read_data = reply.data["read_data"].Replace("-", "");
                            var altname = read_data.Substring(0, 16);
                            var last_code = read_data.Substring(16, 16);
                            MemberCard scanCard = new MemberCard(card_no, altname);
                            scanCard.CardType = card_type;
                            scanCard.LastCode = last_code;
                            scanCard.ScanTime = DateTime.Now;

                            // The card is parsed even when no scan is awaited, and it is then
                            // dropped.
                            if (!Web.ScanWaiting)
                                break;

                            if (Web.CurrentPage == WebUI.Page.ScanReceiveCard && card_no == Card?.Number)
                            {
                                Web.RejectCard(MultiLanguage.GetMessage(50, MessageType.M));
                                // Returning here skips nothing but the break. The finally block
                                // still logs.
                                return;
                            }

                            ScanCardInfo(scanCard);
                        }
                        break;

                    case API142: // RFID Scanned Extra
                        {
                            bool ok = false;
                            bool no_echo = StringToBool(reply.data["no_echo"]);
                            bool no_open = StringToBool(reply.data["no_open"]);
                            bool id_different = StringToBool(reply.data["id_different"]);
                            bool sn_different = StringToBool(reply.data["sn_different"]);
                            bool write_error = StringToBool(reply.data["write_error"]);
                            bool check_error = StringToBool(reply.data["write_check_failed"]);

                            // All six flags must be false for a good write.
                            ok = !no_echo & !no_open & !id_different & !sn_different & !write_error & !check_error;

                            MemberCard card = NoCard;
                            if (Web?.CurrentPage == WebUI.Page.ScanReceiveCard)
                                card = ReceiveCard;
                            else if (Web?.CurrentPage == WebUI.Page.Scan)
                                card = Card;

                            // Write Back Reply
                            if (card != NoCard)
                            {
                                dynamic write_reply_data = new JObject();
                                write_reply_data.card_type = "1";
                                write_reply_data.card_number = card.Number;
                                write_reply_data.card_serno = card.SerialNumber;
                                write_reply_data.last_code = card.LastCode;
                                write_reply_data.card_scan_log_id = card.ScanLogID;
                                write_reply_data.write_at = card.WriteTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                                // 2 reports a good write and 1 a failed one.
                                write_reply_data.write_status = ok ? 2 : 1;

                                dynamic write_reply = new JObject();
                                write_reply.action = API529;
                                write_reply.data = write_reply_data;
                                Reply reply2 = QueryServer(write_reply);

                                if (reply2.success)
                                    Web.ReadCard(card);
                                else
                                    Web.ShowError(8, ShowButton.Cancel);
                                // The reply is awaited synchronously before the busy flag clears.
                                // When no card matches the page, CardBusy is left as it was.
                                CardBusy = false; // 作業中、防止重複動作
                            }
                        }
                        break;

                    case API143: // RFID Read 
                        {
                            MemberCard card = NoCard;
                            // The card being received takes precedence over the current card.
                            if (ReceiveCard != NoCard)
                                card = ReceiveCard;
                            else if (Card != NoCard)
                                card = Card;
                            else
                            {
                                CardBusy = false; // 作業中、防止重複動作
                                break;
                            }

                            dynamic reply2 = new JObject();
                            reply2.action = API530;
                            reply2.success = false;
                            reply2.code = 1;
                            // A read report always goes to the page as a failure with code 1.
                            reply2.message = MultiLanguage.GetMessage(51, MessageType.M);

                            Web.Send(reply2.ToString());
                        }
                        break;

                    case API144: // RFID Reader Error
                        Monitor.CardReader.Trigger(true, MultiLanguage.GetMessageDefault(52, MessageType.M));
                        break;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), json);
            }
            finally
            {
                // The log write is placed here so it still happens after an exception or the early
                // return in API141. Timer messages are never logged.
                switch (reply?.action)
                {
                    case API009:
                        break;
                    case API140:
                        // not Default
                        uint value = uint.Parse(reply.data["value"]);
                        bool complete = bool.Parse(reply.data["completed"]);
                        if ((value == 1) || complete)
                            Log.Write(msg, null, start.Ticks);
                        break;
                    default:
                        Log.Write(msg, null, start.Ticks);
                        break;
                }
            }
        }

        // 寫卡回報 (本地伺服器) 與讀卡錯誤 (網頁) 的指令
        private const string API529 = "529";
        private const string API530 = "530";

        /// <summary>
        /// IO 回傳的旗標字串 ("1"/"true") 轉為 bool
        /// </summary>
        public bool StringToBool(string value)
        {
            try
            {
                // Only "1" or "true" in any case gives true. Null, "0", "yes" and anything else
                // give false.
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), value);
            }
            return false;
        }
    }
}
