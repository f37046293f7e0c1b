/*
 * Builds JSON packets for the web front end and passes each as a string to Send: token amounts for
 * a token-to-card step, page redirects and a token fill level. Any exception goes to
 * CatchException with the current method.
 */
namespace ATM {
    using System;
    using System.Reflection;
    using Newtonsoft.Json.Linq;

    public partial class WebUI {
        public void ShowTokenToCard(uint tokenIN, uint tokenOUT) {
            try {
                dynamic packet = new JObject();
                packet.action = AtmAction.ShowTokenToCard;
                packet.data = new JObject();
                packet.data.in_token = tokenIN;
                packet.data.out_token = tokenOUT;
                Send(packet.ToString());
            }
            catch(Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
        public void Redirect(Page page) {
            try {
                this.MainForm.DeviceOnOff(Page.Unknown);
                // A default Page value means the home page.
                if (page == default(Page)) {
                    page = this.HomePage;
                }
                dynamic packet = new JObject();
                packet.action = AtmAction.Redirect;
                // The page travels as its numeric value in string form.
                packet.redirect_to = ((int)page).ToString();
                Send(packet.ToString());
            }
            catch(Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }

        public void ShowTokenLevel(uint token, uint max) {
            try {
                uint level = 0;
                uint length = 5;
                // Counts the fifths of max that token exceeds; with max 100 and token 50 the loop
                // stops at level 3, and a token above max gives 6.
                for (; token > (max * level / length) && level <= length; level++);

                dynamic packet = new JObject();
                packet.action = AtmAction.TokenLevel;
                packet.data = new JObject();
                packet.data.token_level = level;
                Send(packet.ToString());
            }
            catch(Exception ex) { CatchException(ex,MethodBase.GetCurrentMethod(),token,max); }
        }
    }
}
