/*
 * Carries the ATM form's traffic with the local server. Outgoing JSON requests are stamped with
 * the client, cashier and language, logged, and sent either one-way on one socket or request/reply
 * on a second sync socket, all under one lock. QueryServer builds on SendToServer for callers that
 * need a parsed Reply, and refuses when the ATM is not logged in. Both socket error handlers
 * report NOT CONNECTED and start ReconnectLocalServer, which closes both sockets, retries until
 * both connect, then logs in again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public partial class AtmForm : Form
    {

        /// <summary>
        /// Only a successful sync send returns the server's raw reply text. An async send or a
        /// caught exception returns an empty string, and a socket that is not connected returns a
        /// serialized failure Reply.
        /// </summary>
        public string SendToServer(string msg, bool sync = false)
        {
            string tmp = "";
            try
            {
                dynamic data = JObject.Parse(msg);
                data.client_uuid = UUID;
                // A request without a "data" object gets an empty one, so the cashier and language
                // fields below have somewhere to go.
                if (data.data == null)
                {
                    data.data = new JObject();
                }
                data.data.cashier_id = CashierID;
                data.data.language_id = Language.id;
                string action = data.action;
                string actionName = Global.GetPropertyName(typeof(ServerAction), action);

                string title = $"Send To LocalServer[{actionName}]({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";

                // One lock covers both sockets, so each log entry stays next to its send. A sync
                // request holds the lock until its reply arrives, which blocks every other send
                // meanwhile.
                lock (SendLock)
                {
                    // Actions in NotLogActions skip only this outgoing log; a sync reply is still
                    // logged below.
                    if (!NotLogActions.Contains(action))
                    {
                        Log.Write(title + data, data?.action.ToString());
                    }
                    string send = JsonConvert.SerializeObject(data);
                    if (sync)
                    {
                        if (!LocalServerSyncSocket.Connected)
                        {
                            string reply = $"LocalServerSyncSocket is Not Connected.";
                            Log.Write(reply);
                            return new Reply() { action = action, message = reply }.ToString(false);
                        }
                        tmp = LocalServerSyncSocket.SendSync(send);
                        title = $"Read From Local Server[{actionName}]({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";
                        Log.Write(title + tmp, action);
                    }
                    else
                    {
                        if (!LocalServerSocket.Connected)
                        {
                            string reply = $"LocalServerSocket is Not Connected.";
                            Log.Write(reply);
                            return new Reply() { action = action, message = reply }.ToString(false);
                        }
                        LocalServerSocket.Send(send);
                    }
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), msg);
            }
            return tmp;
        }
        public Reply QueryServer(object send)
        {
            Reply reply = new Reply();
            try
            {
                // A null sync socket gives a Reply flagged Empty, and nothing is sent.
                if (LocalServerSyncSocket == null)
                {
                    reply.message = "LocalServerSyncSocketis NULL.";
                    reply.Empty = true;
                    return reply;
                }
                if (Logged)
                {
                    reply = Reply.Parse(SendToServer(send.ToString(), true));
                }
                else
                {
                    // When not logged in, only the action is read back from the request, so the
                    // caller gets a failure tagged with its own action. If send is not valid JSON,
                    // the exception is caught and the default Reply is returned.
                    JObject jObject = JObject.Parse(send.ToString());
                    reply.action = jObject.Value<string>("action");
                    reply.success = false;
                    reply.message = "ATM is Not Logged Into Local Server.";
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), send);
            }
            return reply;
        }
        /// <summary>
        /// Handles ConnectionError from LocalServerSocket; see the subscription removed in
        /// DisconnectLocalServer.
        /// </summary>
        public void SocketError(string msg)
        {
            try
            {
                string title = $"Socket Error({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";
                Log.Write(title + msg);
                Monitor.LocalServer.Trigger(true, "NOT CONNECTED");
                ReconnectLocalServer();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), msg);
            }
        }
        /// <summary>
        /// Same steps as SocketError, but wired to the sync socket's ConnectionError.
        /// </summary>
        public void SyncSocketError(string msg)
        {
            try
            {
                string title = $"Sync Socket Error({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";
                Log.Write(title + msg);
                Monitor.LocalServer.Trigger(true, "NOT CONNECTED");
                ReconnectLocalServer();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), msg);
            }
        }
        protected void InvalidSocketData(string msgReceive)
        {
            try
            {
                string action = null;
                // The action is pulled out by plain text search, not JSON parsing. For
                // {"action":"12","x":1}, start is 2 and the text up to the next comma is
                // action":"12". Stripping the word, quotes and colons leaves 12. With no comma
                // after it, stop is -1 and action stays null.
                int start = msgReceive.IndexOf("action"), stop;
                if (start > 0)
                {
                    stop = msgReceive.IndexOf(',', start);
                    if (0 < start && start < stop)
                    {
                        action = msgReceive.Substring(start, stop - start);
                        action = action.Replace("action", "");
                        action = action.Replace(@"""", "");
                        action = action.Replace(":", "");
                        action = action.Trim();
                    }
                }
                ApiError.Write(msgReceive, action);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), msgReceive);
            }
        }

        Task Reconnect { get; set; }
        Task Ping { get; set; }
        public void ReconnectLocalServer()
        {
            try
            {
                // Logout is attempted only while the one-way socket is still connected; both
                // sockets are then closed and rebuilt by SocketInitialize.
                Action action = () =>
                {
                    if (LocalServerSocket.Connected)
                    {
                        DeviceLogout();
                    }
                    LocalServerSocket.Close();
                    LocalServerSyncSocket.Close();

                    SocketInitialize();

                    //Repeat until connected and sync connected
                    int timeDelay = 0;
                    // The delay grows by 3000 ms per round (0, 3000, 6000 …) and stays at 60000
                    // once reached. The sync socket is tried only after the main socket connects.
                    // Connection exceptions are swallowed, so the loop ends only when both sockets
                    // are connected.
                    while (!LocalServerSocket.Connected || !LocalServerSyncSocket.Connected)
                    {
                        Task.Delay(timeDelay).Wait();
                        if (timeDelay < 60000)
                        {
                            timeDelay += 3000;
                        }
                        try
                        {
                            if (!LocalServerSocket.Connected)
                            {
                                LocalServerSocket.Connect(RemoteIP, RemotePort);
                            }
                            if (!LocalServerSocket.Connected) continue;
                            if (!LocalServerSyncSocket.Connected)
                            {
                                LocalServerSyncSocket.ConnectSync(RemoteIP, RemotePort, 1000);
                            }
                        }
                        catch
                        {
                        }
                    }
                    //Auto login when connected
                    DeviceLogin();
                    Monitor.LocalServer.Trigger(false, "CONNECTED");
                };
                // The previous Reconnect task is passed to Global.RunOne with this body, and what
                // it returns becomes the new Reconnect.
                Reconnect = Global.RunOne(Reconnect, action);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
                // A failure while scheduling the reconnect is logged and retried by calling this
                // method again.
                ReconnectLocalServer();
            }
        }
        public void DisconnectLocalServer()
        {
            try
            {
                // The error handlers are detached before disconnecting, so closing the sockets
                // here does not run SocketError or SyncSocketError and their reconnect.
                LocalServerSocket.ConnectionError -= SocketError;
                LocalServerSyncSocket.ConnectionError -= SyncSocketError;
                LocalServerSyncSocket.Disconnect();
                LocalServerSocket.Disconnect();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

    }
}
