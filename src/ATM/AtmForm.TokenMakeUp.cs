/*
 * Part of the ATM form that handles the token side of a transaction, make-up orders read from JSON
 * files, the language setup, session reset and the cached media playlist. Received tokens raise
 * the token counters and are saved to TokenINtxt, and Reset calls TokenToCardRetry whenever that
 * file still exists. Dispensing is tracked against a predicted hopper level, and a timeout
 * completes a sending one second later. Media comes from the server, or from the MediaTxt copy
 * when no query is made. Photos are downloaded locally and their URLs are rewritten to point at
 * the local web server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IpSocket;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Elnevio;
using ATM.OtherForm;
using static ATM.WebUI;
using static ATM.WebUI.Page;

namespace ATM
{
    public partial class AtmForm : Form
    {
        #region #Token
        /// <summary>
        /// Asks the IO layer to check token output, then waits one second on a pool thread and
        /// completes with the count already sent if a sending is still in progress. The check reads
        /// CurrentSending at that moment, not the passed argument, and the catch here covers only
        /// the start of the task, not its delayed body.
        /// </summary>
        void SendingTimeout(Token.Sending sending)
        {
            try
            {
                IO?.checkTokenOut();
                new Task(() =>
                {
                    Task.Delay(1000).Wait();
                    if (CurrentSending.Status == Token.Sending.Step.Doing)
                    {
                        SendingComplete(CurrentSending.Sent);
                    }
                }).Start();
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), sending); }
        }
        /// <summary>
        /// Routes a make-up file by the first matching key: day_order_number, then gift_id, then
        /// pick_up. A file with none of these only changes TokenType.
        /// </summary>
        public void TokenMakeUp(string file, Control sentUI = null)
        {
            try
            {
                TokenType = TokenFor.MAKEUP;
                var data = JObject.Parse(File.ReadAllText(file));
                if (data.ContainsKey("day_order_number"))
                {
                    var sn = data?["card_serno"]?.ToString() ?? "";
                    var cash = Convert.ToInt32(data?["cash"] ?? "0");
                    // An order with no card serial or a zero cash amount goes to the exchange
                    // flow. For example {"day_order_number":1,"card_serno":"","cash":50} is
                    // handled there, while one with a serial and cash 50 only shows message 19.
                    if (sn.Length == 0 || cash == 0)
                    {
                        MakeUpType = TokenFor.EXCHANGE;
                        Exchange.SentUI = sentUI;
                        Exchange.TokenMakeUp(file);
                    }
                    else
                    {
                        AtmDialog.Show(MultiLanguage.GetMessageDefault(19, MessageType.M), MessageBoxButtons.OK);
                    }
                }
                else if (data.ContainsKey("gift_id"))
                {
                    MakeUpType = TokenFor.GAME;
                    Gift.SentUI = sentUI;
                    Gift.TokenMakeUp(file);
                }
                else if (data.ContainsKey("pick_up"))
                {
                    AtmDialog.Show(MultiLanguage.GetMessageDefault(19, MessageType.M), MessageBoxButtons.OK);
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), file); }
        }
        /// <summary>
        /// Called per received token. The level and TokenIN counters rise even when the token is
        /// refused.
        /// </summary>
        public void ReceiveToken()
        {
            try
            {
                TokenLevel++;
                TokenIN++;
                var error = "";
                if (Web.StorageType != WebUI.Storage.Token)
                {
                    error = MultiLanguage.GetMessageDefault(43, MessageType.M);
                }
                // Runs after the storage check, so when both fail, the no-card message replaces
                // the storage message.
                if (Card == NoCard)
                {
                    error = MultiLanguage.GetMessageDefault(44, MessageType.M);
                }
                if (error.Length > 0)
                {
                    Monitor.TokenIN.Trigger(true, error);
                    CallAttendant(error);
                }
                else
                {
                    Web.ShowTokenToCard(TokenIN, TokenOUT);
                    Monitor.TokenIN.Trigger();
                    if (!StorageCheckOK())
                    {
                        DeviceOnOff(Unknown);
                    }
                    // Snapshots the card, its transaction and the running TokenIN count to
                    // TokenINtxt, so Reset can retry crediting the card after an interruption.
                    JObject json = new JObject();
                    Card.CopyTo(json);
                    Card.Transaction.CopyTo(json);
                    json.Add(nameof(TokenIN), TokenIN);
                    File.WriteAllText(TokenINtxt, json.ToString());
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
        /// <summary>
        /// Zero means not yet seeded from the sensor; a prediction that reaches exactly 0 is seeded
        /// again on the next call.
        /// </summary>
        int PredictLevel { get; set; }
        /// <summary>
        /// Lowers the predicted level by each dispensed batch and fails once it drops below
        /// TokenLevel.Min. For example, with Value 500 and Min 460, sending 20 gives 480 and
        /// returns true; sending 30 more gives 450, switches the device to Unknown and returns
        /// false. A checked conversion overflow also lands in the catch, with the same result.
        /// </summary>
        public bool PredictLevelCheck(uint sent)
        {
            bool ok = false;
            try
            {
                int count = checked((int)sent);
                int level = checked((int)TokenLevel.Value);
                if (PredictLevel == 0)
                {
                    PredictLevel = level - count;
                }
                else
                {
                    PredictLevel -= count;
                }
                if (PredictLevel < TokenLevel.Min)
                {
                    DeviceOnOff(Unknown);
                }
                else
                {
                    ok = true;
                }
            }
            catch (Exception ex) { DeviceOnOff(Unknown); CatchException(ex, MethodBase.GetCurrentMethod(), sent); }
            return ok;
        }
        #endregion
        #region #TX200
        Elnevio.TX200 TX200 { get; set; }
        void TX200_OnReadData(byte[] data)
        {
        }
        #endregion
        #region #Language
        public Language Language { get; protected set; }
        public Language LanguageManagement { get; protected set; }
        public ClientMultiLanguageController MultiLanguage { get; protected set; }
        /// <summary>
        /// Must run before any MultiLanguage.GetMessageDefault call, since the controller is
        /// created only here. Management inline and tag both take the same configured value, and
        /// the controller is keyed by that tag.
        /// </summary>
        public void LanguageInitialize()
        {
            try
            {
                Language = new Language();
                LanguageManagement = new Language();

                LanguageManagement.inline = Config.Language.Management.Get();
                LanguageManagement.tag = Config.Language.Management.Get();

                MultiLanguage = new ClientMultiLanguageController(LanguageManagement.tag);

                Global.TimeDisplayFormat = Config.Language.TimeDisplayFormat.Get();
                Global.DateDisplayFormat = Config.Language.DateDisplayFormat.Get();
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
        #endregion
        /// <summary>
        /// Clears the card and both counters before retrying a pending TokenINtxt, so the retry
        /// starts from an empty session. Out of service takes priority over the service signal,
        /// which is skipped while paused.
        /// </summary>
        public void Reset()
        {
            try
            {
                Card = NoCard;
                ReceiveCard = NoCard;
                CardBusy = false;
                TokenIN = 0;
                TokenOUT = 0;
                CheckLevel(true);
                if(Config.CardReader.Enabled == true)
                {
                    UnlockCard();
                }
                if (File.Exists(TokenINtxt))
                {
                    TokenToCardRetry();
                }
                if (OutOfService)
                {
                    CallOutOfService();
                }
                else if (!Paused)
                {
                    Monitor.Service.Trigger();
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
        /// <summary>
        /// Saves data to file when its success flag is true. Otherwise it returns the last saved
        /// copy, or the parsed data (or an empty object if parsing failed) when no copy exists.
        /// </summary>
        JObject BackUp(string data, string file)
        {
            dynamic json = new JObject();
            bool success = false;
            try { json = JObject.Parse(data); success = json.success; } catch (Exception _ex) { CatchException(_ex, MethodBase.GetCurrentMethod(), data, file); }
            try
            {
                if (success)
                {
                    File.WriteAllText(file, data);
                }
                else if (File.Exists(file))
                {
                    json = JObject.Parse(File.ReadAllText(file));
                }
            }
            catch (Exception _ex) { CatchException(_ex, MethodBase.GetCurrentMethod(), data, file); }
            return json;
        }
        /// <summary>
        /// With query, the server reply is processed by SaveMedia before BackUp, so MediaTxt stores
        /// the localhost photo URLs. Without query, the reply is read from that file.
        /// </summary>
        public Reply GetMedia(bool query = false)
        {
            Reply reply = new Reply();
            try
            {
                if (query)
                {
                    dynamic request = new JObject();
                    request.action = ServerAction.Media;
                    reply = QueryServer(request);
                    SaveMedia(reply);
                    BackUp(reply.ToString(false), MediaTxt);
                }
                else
                {
                    reply = Reply.Parse(File.ReadAllText(MediaTxt));
                }
                if (reply.success)
                {
                    // Keeps only items strictly inside their start and end times, matched to the
                    // current language, and replaces data["media"] with them.
                    var media = JsonConvert.DeserializeObject<List<Media>>(MatchLanguage(reply.data, nameof(Media).ToLower()).ToString()).FindAll(x => x.start_datetime < DateTime.Now && DateTime.Now < x.end_datetime);
                    JArray playlist = new JArray();
                    foreach (Media item in media)
                    {
                        playlist.Add(item.ToJObject());
                    }
                    reply.data["media"] = playlist;
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
            return reply;
        }
        /// <summary>
        /// Changes reply.data in place through the languages array, so the caller's reply carries
        /// the rewritten URLs. A failed download jumps to the catch and leaves the remaining items
        /// and languages unchanged.
        /// </summary>
        public void SaveMedia(Reply reply)
        {
            try
            {
                if(!reply.success) { return; }
                using WebClient client = new WebClient();
                var languages = (JArray)reply.data["languages"];
                for (int i = 0; i < languages.Count; i++)
                {
                    List<Media> list = JsonConvert.DeserializeObject<List<Media>>(languages[i]["media"].ToString());

                    list.ForEach(media =>
                    {
                        string folder = WebUI.Folder + "/Media/";

                        Directory.CreateDirectory(folder);

                        string url = media.photo;
                        string name = Path.GetFileName(url);

                        // Items whose URL has no file name keep their original photo URL.
                        if (name?.Length > 0)
                        {
                            string fileName = folder + name;

                            // Unexpired items are downloaded again each time, overwriting the
                            // local copy. Expired ones have their copy deleted but still get the
                            // local URL.
                            if (DateTime.Now <= media.end_datetime)
                            {
                                client.DownloadFile(url, fileName);
                            }
                            else if (File.Exists(fileName))
                            {
                                File.Delete(fileName);
                            }

                            var file = fileName.Substring(fileName.LastIndexOf("Media/"));
                            media.photo = $"http://localhost:{WebUI.Port}/{file}";
                        }
                    });
                    languages[i]["media"] = JArray.FromObject(list);
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod(), reply); }
        }        
    }
}
