/*
 * Builds a JSON command telling the web UI to show a colored dialog, then sends it as text through
 * Send. With no style, the dialog is red and has no OK or Cancel buttons. A style overrides the
 * buttons, the color and the font size and alignment. Exceptions are passed to CatchException with
 * the current method instead of being rethrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Net.Http;
using System.Net.Mime;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using io.api;
using MessageBox = System.Windows.Forms.MessageBox;

namespace ATM
{
    public partial class WebUI
    {

        #region Dialog

        public void ShowColorDialog(string title, string subTitle = "", DialogStyle style = null)
        {
            try
            {
                // Because obj is dynamic, each property assigned on the JObject becomes a JSON
                // key.
                dynamic obj = new JObject();

                obj.action = AtmAction.ShowColorDialog;
                obj.data = new JObject();
                obj.data.title = title;
                obj.data.sub_title = subTitle;

                obj.data.show_btn_ok = false;
                obj.data.show_btn_cancel = false;
                obj.data.type = DialogColor.Red;

                if (style != null)
                {
                    // Buttons is a flag set, so OK|Cancel turns on both buttons.
                    obj.data.show_btn_ok = style.Buttons.HasFlag(ShowButton.OK);
                    obj.data.show_btn_cancel = style.Buttons.HasFlag(ShowButton.Cancel);
                    obj.data.type = style.Color;

                    obj.data.title_size = style.TitleFont.Size;
                    obj.data.title_align = style.TitleFont.Align;

                    obj.data.sub_title_size = style.SubtitleFont.Size;
                    obj.data.sub_title_align = style.SubtitleFont.Align;
                }

                // ToString serializes the whole JObject, nested data included, to JSON text.
                Send(obj.ToString());
            }
            catch (Exception e)
            {
                e.CatchException(MethodInfo.GetCurrentMethod());
            }
        }

        #endregion
    }
}
