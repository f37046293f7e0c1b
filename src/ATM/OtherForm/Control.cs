/*
 * Focuses a control: a control whose exact type is TextBox gets its caret after the last
 * character, others get Select, and the control is returned.
 */
using System.Linq;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    public static class ControlExternal
    {
        public static Control SelectTail(this Control ctrl)
        {
            if (ctrl.GetType() == typeof(TextBox))
            {
                TextBox textBox = ctrl as TextBox;
                textBox.Focus();
                textBox.Select(textBox.TextLength, 0);
            }
            else
            {
                ctrl.Select();
            }
            return ctrl;
        }
    }
}
