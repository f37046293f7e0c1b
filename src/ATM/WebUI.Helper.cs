/*
 * Builds JSON messages for the web front end, sends them over the current WebSocket session and
 * logs each one. The dialog and error helpers fill a JObject with an action and fields, then pass
 * its text to Send, which waits briefly for a session before sending and logging. Home clears UI
 * state, resets the main form and checks for unsent orders unless a send is in progress.
 * Exceptions in these methods go to CatchException rather than reaching the caller.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using SuperSocket.WebSocket;
using Newtonsoft.Json;
using System.Reflection;
using System.Media;
using WebAction = AtmAction;

namespace ATM
{
    public partial class WebUI
    {
        public void Send(string message)
        {
            try
            {
                string SessionID = null;
                {
                    var Count = 3;
                    // Polls up to three times, one second apart, so a caller can block for about
                    // three seconds while no session exists.
                    while (CurrentSession == null && Count-- > 0)
                    {
                        Task.Delay(1000).Wait();
                    }

                    if (CurrentSession == null)
                    {
                        // With no session the message is dropped, but it is still logged under
                        // this marker session ID.
                        SessionID = "NullSession";
                    }
                    else
                    {
                        CurrentSession.Send(message);
                    }

                }
                #region Log
                {
                    // The log step parses the message again to read its action field, so text that
                    // is not a JSON object throws here and ends in CatchException after any send
                    // has already happened.
                    dynamic json = Newtonsoft.Json.Linq.JObject.Parse(message);
                    // Turns the action value back into its member name in AtmAction for a readable
                    // log header.
                    string action = Global.GetPropertyName(typeof(WebAction), (string)json.action);

                    var Message = $"Send To Web UI [{action}]({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";
                    Log.Write(Message + message, SessionID);
                }
                #endregion

            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod(), message);
            }
        }


        public void Home()
        {
            try
            {
                StorageType = Storage.None;
                HomeClick = Button.None;
                Idle = IdleStatus.Stop;

                MainForm.Reset();

                // The unsent-order check runs only when the exchange is not in the middle of a
                // send.
                if (MainForm.Exchange.Sending.Status != Token.Sending.Step.Doing)
                {
                    MainForm.CheckUnsentOrder();
                }
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        public void PauseService()
        {
        }
        
        public void CloseDialog()
        {
            try
            {
                dynamic message = new JObject();
                message.action = WebAction.CloseDialog;
                Send(message.ToString());
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        public void ShowError(int code, ShowButton show = ShowButton.None)
        {
            try
            {
                dynamic message = new JObject();
                message.action = WebAction.ShowError;
                message.code = code;
                message.data = new JObject();
                // Each flag becomes its own boolean, so ShowButton.None leaves both buttons
                // hidden.
                message.data.show_btn_ok = show.HasFlag(ShowButton.OK);
                message.data.show_btn_cancel = show.HasFlag(ShowButton.Cancel);

                Send(message.ToString());
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }

        public void ShowTokenError(int code, uint token ,ShowButton show = ShowButton.None)
        {
            try
            {
                dynamic message = new JObject();
                message.action = WebAction.ShowError;
                message.code = code;
                message.data = new JObject();
                // Builds the same message as ShowError, plus the token number inside data.
                message.data.token = token;
                message.data.show_btn_ok = show.HasFlag(ShowButton.OK);
                message.data.show_btn_cancel = show.HasFlag(ShowButton.Cancel);

                Send(message.ToString());
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }
    }
}
