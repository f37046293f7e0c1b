/*
 * Builds this machine's JSON login and logout messages and hands each to SendToServer as text;
 * both carry an action code, the client UUID and a nested data object holding cashier details.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public partial class AtmForm : Form
    {
        public void DeviceLogin()
        {
            // Declared outside the try so the send below still runs after an error, carrying
            // whatever fields were set before the failure.
            dynamic objrequest = new JObject();
            try
            {
                objrequest.action = "004"; //ATM Login
                objrequest.client_uuid = UUID;
                objrequest.data = new JObject();
                objrequest.data.cashier_id = CashierID;
                objrequest.data.branch_id = BranchID;
                objrequest.data.serial_number = MachineSN;
                objrequest.data.version = Version.ATM;
                
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            SendToServer(objrequest.ToString());
        }
        
        public void DeviceLogout()
        {
            try
            {
                // Building and sending share one try, so any failure here goes to CatchException
                // and nothing is sent afterwards.
                dynamic objrequest = new JObject();
                objrequest.action = "005"; //ATM Logout
                objrequest.client_uuid = UUID;
                objrequest.data = new JObject();
                objrequest.data.cashier_id = CashierID;
                SendToServer(objrequest.ToString());
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
