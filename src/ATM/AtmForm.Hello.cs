/*
 * Builds the greeting JSON for the web UI from the form's language, web settings, machine serial
 * number, debug flag and monitor icon states. The method fills a dynamic JObject field by field
 * and returns it. An exception is passed to CatchException, and the fields set before the failure
 * are still returned.
 */
using System;
using System.Reflection;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Windows.Forms;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public partial class AtmForm : Form
    {
        #region"Declare"

        public JObject DefaultHelloData()
        {
            dynamic Hello = new JObject();
            try
            {
                Hello.language_id = Language.id;
                Hello.language_tag = Language.tag;
                Hello.redirect_to = WebUI.Page.Home;
                Hello.template = "atm";
                Hello.media = new JArray();
                Hello.home_click = (int)Web?.HomeClick;
                Hello.storage_type = (int)Web?.StorageType;
                Hello.serial_number = MachineSN;
                // The debug flag is sent as an integer: 1 when on, 0 when off.
                Hello.debug_mode = (DebugMode) ? 1 : 0;

                // Each status flag starts at 1 and becomes 0 only when the icon checked below
                // reports Normal, so any other state stays 1.
                dynamic Status = new JObject();
                Status.server = 1;
                Status.sensor = 1;
                Status.token = 1;
                Status.coin = 1;
                Status.cash = 1;

                #region"typeof service"
                if (this.Monitor.ServerIcon.StatusNow == ATM.Monitor.Status.Normal)
                {
                    Status.server = 0;
                }
                if (this.Monitor.SensorIcon.StatusNow == ATM.Monitor.Status.Normal)
                {
                    Status.sensor = 0;
                }
                if (this.Monitor.TokenIcon.StatusNow == ATM.Monitor.Status.Normal)
                {
                    Status.token = 0;
                }
                if (this.Monitor.CashIcon.StatusNow == ATM.Monitor.Status.Normal)
                {
                    Status.coin = 0;
                }
                if (this.Monitor.CashIcon.StatusNow == ATM.Monitor.Status.Normal)
                {
                    Status.cash = 0;
                }

                #endregion

                // This is attached last, so an exception during the checks leaves the returned
                // object without a status key.
                Hello.status = Status;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
            return Hello;
        }
        #endregion
    }
}
