/*
 * Queries the server with a scanned card's details and applies the reply to the card and the form.
 * A CardBusy flag stops overlapping scans. On a successful reply the card is stored as Card or
 * ReceiveCard, depending on the current web page. Its fields are then filled from the response,
 * and data is written back to the card if any is ready. The raw reply is always passed on to the
 * web UI.
 */
using Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace ATM
{
    public partial class AtmForm : Form
    {
        public void ScanCardInfo(MemberCard card)
        {
            try
            {
                // Scans that arrive while one is being handled are dropped. The flag is cleared
                // only on a failed reply or an exception, so after a success it stays set.
                if (CardBusy) return;
                CardBusy = true;
                int cardLock = 0;
                // card_lock is 1 only when the home button was TopUp, PickUp or GiveToken, and 0
                // otherwise.
                if (this.Web.HomeClick == WebUI.Button.TopUp || this.Web.HomeClick == WebUI.Button.PickUp || this.Web.HomeClick == WebUI.Button.GiveToken) cardLock = 1;
                dynamic msg = new JObject();

                msg.action = ServerAction.CardInfo;
                msg.data = new JObject();
                msg.data.card_type = card.CardType;
                msg.data.card_lock = cardLock;
                msg.data.card_number = card.Number;
                msg.data.card_serno = card.SerialNumber;
                msg.data.last_code = card.LastCode;
                msg.data.scaned_at = card.ScanTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

                dynamic result = this.QueryServer(msg);
                if (result.success)
                {
                    // On any page other than Scan or ScanReceiveCard, neither field is assigned,
                    // but the card object is still updated below.
                    if (this.Web.CurrentPage == WebUI.Page.Scan)
                    {
                        this.Card = card;
                    }
                    else if (this.Web.CurrentPage == WebUI.Page.ScanReceiveCard)
                    {
                        this.ReceiveCard = card;
                    }
                    int id = result.data.card_level_id;
                    // Find gives null when no loaded level has this id, leaving Level null.
                    card.Level = this.CardLevelList.Find(level => level.ID == id);
                    card.Number = result.data.card_number;
                    card.SerialNumber = result.data.card_serno;
                    card.MaxToken = result.data.token_maximum;
                    card.Token = result.data.token;
                    card.Point = result.data.point;
                    card.LuckyDraw = result.data.lucky_draw;
                    card.Game = result.data.game;
                    card.LastCode = result.data.last_code;
                    card.ScanLogID = result.data.card_scan_log_id;
                    byte[] bytes = new byte[0];
                    // Bytes go to the card only when GetWritingData returns true, and WriteTime is
                    // stamped just before the write.
                    if (card.GetWritingData(out bytes))
                    {
                        card.WriteTime = DateTime.Now;
                        IO.writeCardData(bytes);
                    }
                }
                else
                {
                    CardBusy = false;
                }
                // The reply is forwarded whether or not it succeeded, so the UI sees failures too.
                if (Web != null) Web.Send(result.ToString());
            }
            catch (Exception ex)
            {
                CardBusy = false;
                CatchException(ex, MethodBase.GetCurrentMethod(), card);
            }
        }
    }
}
