/*
 * Sends the TokenIN count to the server as a top-up for the current card. On a success reply it
 * adds the count to the shift and end-of-day tallies, copies the returned balances and transaction
 * identifiers onto Card, shows the balance page, forwards the reply and deletes the TokenINtxt
 * file. Otherwise it shows error 7, and any exception goes to CatchException.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;

namespace ATM {
    public partial class AtmForm : Form {
        public void TokenToCard() {
            try {
                // The request is a dynamic JObject so that fields can be set as properties.
                // Payments and products are empty, sale_total, point, lucky_draw and game are
                // zero, and TokenIN is sent as both token and sent.
                dynamic token_to_member = new JObject();
                token_to_member.action = ServerAction.TopUp;
                token_to_member.data = new JObject();
                token_to_member.data.card_number = Card.Number;
                token_to_member.data.card_serno = Card.SerialNumber;
                token_to_member.data.last_code = Card.LastCode;
                token_to_member.data.transaction_id = Card.Transaction.ID;
                token_to_member.data.transaction_number = Card.Transaction.Number;
                token_to_member.data.transaction_log_id = Card.Transaction.LogID;
                token_to_member.data.storage_type = (int)Web.StorageType;
                token_to_member.data.payments = new JArray();
                token_to_member.data.sale_total = 0;
                token_to_member.data.products = new JArray();
                token_to_member.data.token = this.TokenIN;
                token_to_member.data.point = 0;
                token_to_member.data.lucky_draw = 0;
                token_to_member.data.game = 0;
                token_to_member.data.sent = TokenIN;
                token_to_member.data.unsent = 0;
                token_to_member.data.token_level = TokenLevel.Value;
                token_to_member.data.account_day = AccountDay.ToString(Global.DateFormat);
                token_to_member.data.shift_id = Shift.ID;
                token_to_member.data.created_at = DateTime.Now.ToString(Global.TimeFormat);
                dynamic result = this.QueryServer(token_to_member);
                // Only a success reply changes the tallies or the card.
                if (result.success) {
                    // TokenIN is cast to int before it is added, so the same whole count goes to
                    // both tallies.
                    ShiftIni.AddInteger("TOKENS", "TOPUP", (int)TokenIN);
                    EODini.AddInteger("TOKENS", "TOPUP", (int)TokenIN);
                    // For cash storage the reply's action is replaced before the whole reply is
                    // sent to the web view below.
                    if (Web.StorageType == WebUI.Storage.Cash) {
                        result.action = AtmAction.TopUpResult;
                    }
                    Card.Token = result.data.token;
                    Card.Point = result.data.point;
                    Card.LuckyDraw = result.data.lucky_draw;
                    Card.Game = result.data.game;
                    Card.Transaction.ID = result.data.transaction_id;
                    Card.Transaction.Number = result.data.transaction_number;
                    Card.Transaction.LogID = result.data.transaction_log_id;
                    Web.Redirect(WebUI.Page.CardBlance);
                    Web.Send(result.ToString());
                    // The file is deleted only after a successful top-up, so a failed attempt
                    // leaves it in place.
                    if (File.Exists(TokenINtxt)) File.Delete(TokenINtxt);
                }
                else {
                    Web.ShowError(7, ShowButton.Cancel);
                }
            }
            catch (Exception ex) { CatchException(ex, MethodBase.GetCurrentMethod()); }
        }
    }
}
