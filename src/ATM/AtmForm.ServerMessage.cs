/*
 * Handles traffic with the local server for the ATM form. Incoming text is parsed, logged unless
 * its action is excluded, and then dispatched by action code. Replies that carry a "success" key
 * drive login handling (waiting for activation, a ping loop, or shutdown or disconnect) and
 * forward cashier messages. Messages without that key are acted on only for action "003", which
 * updates branch data and restarts the form. Outgoing cashier messages are wrapped by MessageTo
 * with the client UUID, and order uploading and the product list are set up here, with the product
 * list falling back to a cached file.
 */
using IpSocket;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ATM.OtherForm;
using static ATM.OtherForm.AtmDialog;

namespace ATM
{
    public partial class AtmForm : Form
    {
        /// <summary>
        /// Builds the envelope for a cashier message: the action is Cashier, followed by this
        /// client's UUID and a data object holding the lower-cased target name and the inner
        /// message. If building fails, the exception is reported and the partly filled object is
        /// still serialized, so the caller always gets a string, which may be incomplete.
        /// </summary>
        private string MessageTo(Target target, JObject innerMessage)
        {
            JObject message = new JObject();
            try
            {
                message["action"] = ServerAction.Cashier;

                message["client_uuid"] = UUID;

                message["data"] = new JObject()
                {
                    { "target", $"{target}".ToLower() },

                    { "message", innerMessage }
                };
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), innerMessage);
            }
            return $"{message}";
        }

        /// <summary>
        /// Entry point for raw text from the local server. It parses the text only to read the
        /// action for the log heading, then hands the original string to ProcessServerMessage,
        /// which parses it again.
        /// </summary>
        private void OnServerMessage(string message)
        {
            try
            {
                // Once the form is closing, incoming messages are dropped so that nothing touches
                // controls that are being torn down.
                if (isClosing)
                {
                    return;
                }

                dynamic jObj = JObject.Parse(message);

                string action = jObj.action;

                // Maps the action code to its ServerAction property name, so that log entries show
                // a readable name instead of the code.
                string ActionName = Global.GetPropertyName(typeof(ServerAction), action);

                string text =
                    $"Reveive From Local Server[{ActionName}]({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";

                // Actions in NotLogActions skip the log but are still processed.
                if (!NotLogActions.Contains(action))
                {
                    Log.Write(text + message, action);
                }

                ProcessServerMessage(message);
            }
            catch (InvalidAsynchronousStateException ex)
            {
                // This exception is reported only while the form is open; during shutdown it is
                // swallowed.
                if (!isClosing)
                {
                    CatchException(ex, MethodBase.GetCurrentMethod(), message);
                }

            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), message);
            }
        }
        /// <summary>
        /// Splits messages into replies, which have a "success" key, and pushes, which do not, then
        /// acts on them by action code.
        /// </summary>
        private void ProcessServerMessage(string message)
        {
            try
            {
                JObject jObj = JObject.Parse(message);

                if (jObj.ContainsKey("success"))
                {
                    // Replies to action "001" are ignored, and they do not update the connection
                    // monitor.
                    if (jObj["action"].ToString() == "001") // ConnectBySocket
                    {
                        return;
                    }

                    Reply reply = Reply.Parse(message);

                    // Any other reply proves that the link is alive, so the monitor is marked as
                    // connected before the reply is dispatched.
                    Monitor.LocalServer.Trigger(false, "CONNECTED");

                    switch (reply.action)
                    {
                        case "009"://CashierMessage
                            string cashierMessage = reply.data["message"].ToString();
                            ProcessCashierMessage(cashierMessage);
                            break;

                        case "004"://Login
                            // The reply is stored in Login, whose code field is shared with the
                            // activation wait loop below and with the "003" handler.
                            Login = reply;
                            if (Login.success)
                            {
                                switch (Login.code)
                                {
                                    case 1:
                                    case 2:
                                        // Codes 1 and 2 on a successful login mean the machine is
                                        // waiting for activation. A background task shows the
                                        // dialog and polls every 500 ms until Login.code becomes
                                        // 0, which the "003" handler sets. If the dialog is
                                        // already visible, no second one is opened.
                                        Task activateTask = new Task(() =>
                                        {
                                            string locationDenied = MultiLanguage.GetMessageDefault(89, MessageType.M, reply.message);
                                            if (ActivateDialog?.Visible == true)
                                            {
                                                return;
                                            }
                                            ActivateDialog = new AtmDialog(locationDenied);
                                            ActivateDialog.Show();
                                            while (Login.code != 0)
                                            {
                                                Application.DoEvents();
                                                Task.Delay(500).Wait();
                                            }
                                            ActivateDialog.Hide();
                                        });
                                        activateTask.Start();
                                        break;
                                    default://0
                                        // Code 0 starts a loop that sends a Ping every PingSec
                                        // seconds while Logged holds. A PingSec of 0 or less means
                                        // no ping is sent.
                                        Action func = () =>
                                        {
                                            JObject pingReplyObj = new JObject() { { "action", ServerAction.Ping } };
                                            int nextWait = Config.LocalServer.PingSec.Get();
                                            while (Logged && nextWait > 0)
                                            {
                                                SendToServer($"{pingReplyObj}", false);
                                                Task.Delay(nextWait * 1000).Wait();
                                            }
                                        };
                                        Ping = Global.RunOne(Ping, func);
                                        break;
                                }
                            }
                            else
                            {
                                switch (Login.code)
                                {
                                    case 1:
                                    case 2:
                                    case 3:
                                    case 51:
                                    case 52:
                                    case 53:
                                        // These failure codes mean the machine is not activated.
                                        // The code raises a monitor event, shows message 49,
                                        // closes the form on the UI thread and closes Web, then
                                        // closes Web again after blocking this thread for ten
                                        // seconds.
                                        new ATM.Monitor.Event(ATM.Monitor.Event.Type.ATM_NOT_ACTIVATED, null, 0);
                                        string msg1 = MultiLanguage.GetMessageDefault(49, MessageType.M);
                                        AtmDialog.Show(msg1, MessageBoxButtons.OK);
                                        Invoke(new Action(() => Close()));
                                        Web?.Close();
                                        Task.Delay(10000).Wait();
                                        Web?.Close();
                                        break;
                                    default:

                                        // Any other failure code marks the monitor as not logged
                                        // in and drops the server connection.
                                        Monitor.LocalServer.Trigger(true, "NOT LOGGED IN");
                                        DisconnectLocalServer();
                                        break;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // A push with action "003" carries the branch assignment that ends the
                    // activation wait.
                    if (jObj.Value<string>("action") == "003")
                    {
                        JObject data = jObj.Value<JObject>("data");

                        // Keys that are missing keep the current BranchID and Store values.
                        BranchID = data.Value<string>("branch_id") ?? BranchID;
                        Store = data.Value<string>("branch_name") ?? Store;
                        // Setting the code to 0 releases the polling loop in the activation task.
                        Login.code = 0;

                        string dialogText = "";

                        // A BranchID of "0" selects message 91 and skips EOD setup. Any other
                        // branch shows message 90 and initializes EOD before the restart.
                        if (BranchID == "0")
                        {
                            dialogText = MultiLanguage.GetMessageDefault(91, MessageType.M);
                        }
                        else
                        {
                            dialogText = MultiLanguage.GetMessageDefault(90, MessageType.M);
                            InitializeEOD();
                        }

                        AtmDialog.Show(dialogText, MessageBoxButtons.OK);

                        // Restart runs on the UI thread through Invoke, because this handler may
                        // run on another thread.
                        Invoke(new Action(() =>
                        {
                            Restart();
                        }));
                    }
                }
            }
            catch (JsonReaderException ex)
            {
                // Malformed JSON is ignored here without being reported.
                ex.GetType();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), message);
            }
        }

        public string ProductListTxt { get; protected set; }
        public List<Product> ProductList { get; protected set; }
        public Uploading Upload { get; protected set; }
        /// <summary>
        /// Creates the uploader and routes its exceptions, and those of JsonFormat, to
        /// CatchException. It also fixes the product list cache path under the working directory's
        /// Token folder. ExchangeComplete and QueryProductList depend on Upload and ProductListTxt
        /// being set first.
        /// </summary>
        private void OrderInitialize()
        {
            try
            {
                Upload = new Uploading(this);
                Upload.CatchException += new Uploading.NewException(CatchException);

                ProductListTxt = Environment.CurrentDirectory + "\\Token\\ProductList.txt";

                JsonFormat.CatchException += new JsonFormat.NewException(CatchException);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }


        /// <summary>
        /// Moves the order file through Upload.TEMP and returns the new path. If the move throws,
        /// the original path is returned.
        /// </summary>
        public string ExchangeComplete(string orderPath)
        {
            try
            {
                orderPath = Upload.TEMP.MoveFrom(orderPath);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), orderPath);
            }
            return orderPath;
        }

        /// <summary>
        /// Runs when all sending has ended: it checks for unsent orders, checks the level, and then
        /// resets PredictLevel to 0.
        /// </summary>
        private void Exchange_AllEnd(Token.Sending sending)
        {
            try
            {
                CheckUnsentOrder();

                CheckLevel(true);

                PredictLevel = 0;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), sending);
            }
        }
        /// <summary>
        /// Asks the server for the product list. On success it saves the reply text to
        /// ProductListTxt and parses it. On failure it parses the last saved copy instead.
        /// </summary>
        private List<Product> QueryProductList()
        {
            List<Product> productList = new List<Product>();
            try
            {
                JObject requestObj = new JObject() { { "action", ServerAction.ProductList } };
                Reply result = QueryServer(requestObj);
                if (result.success)
                {
                    File.WriteAllText(ProductListTxt, result.ToString(false));
                    ProductList = Product.ConvertToList(this, result.ToString(false));
                }
                else
                {
                    // If no cached file exists, the read throws, the error is reported, and
                    // ProductList keeps its earlier value.
                    string resultTxt = File.ReadAllText(ProductListTxt);
                    ProductList = Product.ConvertToList(this, resultTxt);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
            // Returns the ProductList property, so callers receive the last list that loaded
            // successfully.
            return ProductList;
        }
    }
}
