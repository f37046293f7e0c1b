using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Management;
using System.Reflection;
using System.Windows.Forms;

namespace ATM
{
    public partial class AtmForm : Form
    {
        /// <param name="ex">The exception that was thrown</param>
        /// <param name="method">The method where the exception occured</param>
        /// <param name="args">Extra information</param>
        public delegate void ExceptionCallback(Exception ex, MethodBase method, params Object[] args);
        /// <summary>
        /// Single-string callback; OnIoCallBack uses it to hand IO board JSON to the UI thread.
        /// </summary>
        public delegate void StringInput(string input);

        /// <summary>
        /// Message destinations, with explicit numeric values.
        /// </summary>
        private enum Target
        {
            CLIENT = 0,
            CASHIER = 1,
            GROUP = 2,
            ALL = 3,
            LOCAL_SERVER = 4
        }
    }
}
