/*
 * Base user control that forwards caught exceptions to CatchNewException subscribers; if no one
 * subscribes nothing happens, and if a handler throws, its message is shown in a message box.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace ATM
{
    public class UserControlATM : UserControl
    {
        public event NewException CatchNewException;

        public delegate void NewException(Exception ex, MethodBase method, params object[] args);

        protected void CatchException(Exception ex, MethodBase method, params object[] args)
        {
            try
            {
                CatchNewException?.Invoke(ex, method, args);
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}
