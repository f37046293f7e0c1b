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
            dynamic jobject = new JObject();
            try
            {
                jobject.action = ServerAction.Cashier;
                jobject.client_uuid = UUID;
                jobject.data = new JObject();
                jobject.data.target = "client";
                jobject.data.target_uuid = uuid;
                jobject.data.message = innerMessage;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), uuid, innerMessage);
            }
            return jobject.ToString();
        }


        private string MessageTo(Target target, string innerMessage)
        {
            dynamic jobject = new JObject();
            try
            {
                jobject.action = ServerAction.Cashier;
                jobject.client_uuid = UUID;
                jobject.data = new JObject();
                jobject.data.target = target.ToString().ToLower();
                jobject.data.message = innerMessage;
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), innerMessage);
            }
            return jobject.ToString();
        }
    }
}
