/*
 * Loads and applies the language list, reads the currency setting, and sets up networking for the
 * ATM form. QueryLanguageList fills LanguageList and picks the default Language; SelectLanguage
 * and MatchLanguage then work from that list and the current Language. SocketInitialize creates
 * both TcpSocket instances and attaches their handlers, so it must run before either socket is
 * used. The methods catch exceptions and pass them to CatchException instead of rethrowing.
 */
using IpSocket;
using Log;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;
using io.api;
using Miteren;
using ATM.OtherForm;

namespace ATM
{
    public partial class AtmForm : Form
    {
        public JObject QueryLanguageList()
        {
            // Starts as an empty object, so an exception before BackUp returns leaves the caller
            // with an empty JObject.
            dynamic query = new JObject();

            try
            {
                dynamic request = new JObject();
                request.action = ServerAction.LanguageList;

                Reply response = QueryServer(request);
                // The server reply is serialized with ToString(false) and passed to BackUp with
                // LanguageListTxt; BackUp's result is what gets parsed below and returned.
                query = BackUp(response.ToString(false), LanguageListTxt);

                JArray list = query.data.languages;

                LanguageList = JsonConvert.DeserializeObject<List<Language>>(list.ToString());
                // If the list is null or has no entry marked default_language, the previous
                // Language is kept.
                this.Language = LanguageList?.Find(x => x.default_language == true) ?? this.Language;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }

            return query;
        }
        public void SelectLanguage(int id)
        {
            try
            {
                // An unknown id leaves Language unchanged; a null LanguageList throws here, and
                // the exception is caught below.
                Language lang = LanguageList.Find(x => x.id == id);

                if (lang != null)
                {
                    this.Language = lang;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), id);
            }
        }

        public JToken MatchLanguage(JObject data, string key)
        {
            JToken reply = new JObject();
            try
            {
                // Data without a "languages" array is returned as is, not the empty reply.
                if (!data.ContainsKey("languages"))
                {
                    return data;
                }

                // Example: Language.id is 2, languages is [{id:1,text:"A"},{id:2,text:"B"}] and
                // key is "text"; data loses "languages", gains text:"B", and "B" is returned. With
                // no matching id, data is unchanged and an empty JObject is returned.
                foreach (JObject item in (JArray)data["languages"])
                {
                    if (Convert.ToInt32(item["id"]) == this.Language.id)
                    {
                        reply = item[key];

                        data.Remove("languages");
                        // JObject.Add throws if data already has this key; the exception is caught
                        // and the found reply is still returned.
                        data.Add(key, reply);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), data, key);
            }

            return reply;
        }
        public Currency GetCurrency()
        {
            Currency currency = Currency.TRY_2005;
            try
            {
                // On a failed parse TryParse sets currency to its default value, so TRY_2005 is
                // assigned again and written back to the config.
                if (!Enum.TryParse(Config.IOBoard.Currency.Get(), out currency))
                {
                    currency = Currency.TRY_2005;
                    Config.IOBoard.Currency.Set(currency.ToString());
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
            return currency;
        }
        #region Network

        #region Properties 

        /// <summary>
        /// Bulunduğu ağa çıkan ip bilgisi
        /// </summary>
        private static string ip { get; set; }
        public string ExternalIP
        {
            get
            {
                // The value is static, so it is shared by all instances and fetched at most once
                // until the setter replaces it.
                if (ip == null)
                {
                    // Queries a public service over HTTP and strips line breaks; a network failure
                    // throws to the caller, since this getter has no catch.
                    using (var client = new System.Net.WebClient()) ip = client.DownloadString("http://icanhazip.com").Replace("\r\n", "").Replace("\n", "").Trim();
                }
                return ip;
            }
            set
            {
                ip = value;
            }
        }

        /// <summary>
        /// Remote ip
        /// </summary>
        public string RemoteIP
        {
            // Each read goes to the stored configuration, not a cached field.
            get { return Config.LocalServer.IP.Get(); }
            set { Config.LocalServer.IP.Set(value); }
        }

        /// <summary>
        /// Remote port
        /// </summary>
        public int RemotePort
        {
            get { return Config.LocalServer.Port.Get(); }
            set { Config.LocalServer.Port.Set(value); }
        }

        /// <summary>
        /// Local Async Socket
        /// </summary>
        public TcpSocket LocalServerSocket { get; set; }

        /// <summary>
        /// Local Sync Socket
        /// </summary>
        public TcpSocket LocalServerSyncSocket { get; set; }

        /// <summary>
        /// Api Error Log
        /// </summary>
        public Logger ApiError { get; set; }

        /// <summary>
        /// Sunucuya bağlı olarak belli ağ çalışırken hatalı bir veri gelirse,
        /// hatayı basmadan dur.
        /// </summary>
        public bool ShowInvalidReply { get; set; } = true;

        #endregion

        /// <summary>
        /// Logged needs code 0, while codes 1 and 2 count as activating, so the two properties are
        /// never true together.
        /// </summary>
        public bool Logged => Login.success && Login.code == 0;
        public bool LoginActivating => Login.success && (Login.code == 1 || Login.code == 2);

        public AtmDialog ActivateDialog { get; set; }

        /// <summary>
        /// Socket configurasyonlarının yapıldığı yer
        /// </summary>
        public void SocketInitialize()
        {
            try
            {
                LocalServerSocket = new TcpSocket();
                LocalServerSocket.NewServerMessage += OnServerMessage;
                LocalServerSocket.CatchNewException += CatchException;
                LocalServerSocket.ConnectionError += SocketError;
                LocalServerSocket.InvalidServerData += InvalidSocketData;

                // The sync socket subscribes to no NewServerMessage handler and uses
                // SyncSocketError for connection errors.
                LocalServerSyncSocket = new TcpSocket();
                LocalServerSyncSocket.CatchNewException += CatchException;
                LocalServerSyncSocket.ConnectionError += SyncSocketError;
                LocalServerSyncSocket.InvalidServerData += InvalidSocketData;

                string LogFolder = Environment.CurrentDirectory + "\\Log\\ApiError";
                ApiError = new Logger(LogFolder);

                API.MainForm = this;
                // Removing before adding keeps Log.Write attached once even if SocketInitialize
                // runs more than once.
                API.WriteLog -= Log.Write;
                API.WriteLog += Log.Write;
                new GetIP().Send(5000);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }
        #endregion
    }
}
