/*
 * Wraps an inner message string in a JSON envelope tagged with the cashier action and this form's
 * UUID, and returns it serialized as text. MessageToClient addresses one client through
 * target_uuid, while MessageTo addresses a target kind named by an enum, and both build the same
 * field layout.
 */
using System;
using System.Windows.Forms;
using IpSocket;
using AForge.Video.DirectShow;
using MultiLanguage;
using System.Management;
using System.Net.Http;
using io.api;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ATM
{
    public partial class AtmForm : Form
    {
        public string MessageToClient(string uuid, string innerMessage)
        {
            dynamic message = new JObject();
            try
            {
                message.action = ServerAction.Cashier;
                message.client_uuid = UUID;
                // data has to be created as a JObject before its dynamic members can be assigned.
                message.data = new JObject();
                message.data.target = "client";
                message.data.target_uuid = uuid;
                message.data.message = innerMessage;
            }
            catch (Exception ex)
            {
                // A failure is reported, yet whatever fields were set before it are still returned
                // as JSON.
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), uuid, innerMessage);
            }
            return message.ToString();
        }


        private string MessageTo(Target target, string innerMessage)
        {
            dynamic message = new JObject();
            try
            {
                message.action = ServerAction.Cashier;
                message.client_uuid = UUID;
                message.data = new JObject();
                // The enum name is lowercased so the target matches the lowercase "client" literal
                // used by MessageToClient.
                message.data.target = target.ToString().ToLower();
                message.data.message = innerMessage;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), innerMessage);
            }
            return message.ToString();
        }
    }
}
