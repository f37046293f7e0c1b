/*
 * Builds token-related JSON messages for the web UI and passes each to Send as a string. Every
 * message holds an action code and a nested data object. Any exception is handed to CatchException
 * with the current method instead of reaching the caller.
 */
using System;
using System.Net.Sockets;

using System.Reflection;


using static ATM.AtmForm;
using System.Windows.Forms;
using MultiLanguage;
using System.Net.NetworkInformation;
using System.Security.Cryptography;



using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace ATM
{
    public partial class WebUI
    {

        public void ShowTokenSent(uint cash, uint token, bool completed)
        {
            try
            {
                // Through dynamic, each property assignment below adds a JSON property of that
                // name to the JObject.
                dynamic res = new JObject();
                res.action = AtmAction.TokenSent;
                res.data = new JObject();
                res.data.amount = cash;
                res.data.token = token;
                res.data.completed = completed;

                Send(res.ToString());
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Carries only the token count, under a different action than the cash-and-token message.
        /// </summary>
        public void ShowTokenSent(uint token)
        {
            try
            {
                dynamic res = new JObject();
                res.action = AtmAction.TokenSentCount;
                res.data = new JObject();
                res.data.token = token;

                Send(res.ToString());
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        public void SetCardToken(uint token)
        {
            try
            {
                dynamic res = new JObject();
                res.action = AtmAction.SetToken;
                res.data = new JObject();
                res.data.token = token;
                // Read from the main form's TokenLevel control when called, so the current setting
                // travels with the card token.
                res.data.max_pick = MainForm.TokenLevel.Value;

                Send(res.ToString());
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }
    }
}
