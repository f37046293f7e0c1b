/*
 * Builds a JSON dialog request (action, code, and nested text and button flags) and passes its
 * text to Send; any exception while building or sending goes to CatchException instead of reaching
 * the caller.
 */
using System;
using System.Reflection;
using System.Media;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data.SqlTypes;
using System.Net.Http;
using System.Windows.Forms;
using System.Management;
using ATM.Properties;
using IpSocket;
using AForge.Video.DirectShow;
using Microsoft.Win32;
using System.Net.Http.Headers;
using SuperSocket.WebSocket;
using SuperSocket.SocketBase;

namespace ATM {
    public partial class WebUI {
        public void ShowDialog(string text, ShowButton show = ShowButton.OK, int code = 0) {
            try {
                dynamic data = new JObject();
                data.action = AtmAction.ShowDialog;
                data.code = code;
                data.data = new JObject();
                data.data.text = text;
                // Each button flag is derived separately from show via HasFlag, so the message
                // carries two booleans rather than the enum value.
                data.data.show_btn_ok = show.HasFlag(ShowButton.OK);
                data.data.show_btn_cancel = show.HasFlag(ShowButton.Cancel);
                Send(data.ToString());
            }
            catch (Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
        }
    }
}
