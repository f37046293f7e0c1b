/*
 * Handles the token side of the machine: it checks storage room before tokens are moved, loads
 * product and exchange rules from the server or from a local backup file, saves exchange card
 * images, builds the cash-to-token rate table for the current card, and drives token dispensing
 * and its on-screen count. GetTokenRule either queries the server or reads the backup, and both
 * paths pass the reply to SetTokenRule. On the query path, SaveRuleImage edits reply.data in place
 * before the reply is backed up. SendToken sets TokenType and CurrentSending, and TokenOutput
 * reads both as the hardware reports each count.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Runtime;
using System.Timers;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM {
    public partial class AtmForm : Form {


        #region Form property

        #endregion

        /// <summary>
        /// Check whether is there any space for the token.
        /// </summary>
        /// <returns>OK?</returns>
        public Boolean StorageCheckOK(MemberCard card = null) {
            // Stays false when an exception is caught or when Web.StorageType is neither Cash nor
            // Token.
            Boolean OK = false;
            try {

                // With no card given, the form's current Card is checked.
                if(card == null) {
                    card = this.Card;
                }
                uint MaxToken = card.MaxToken;
                // The test is strict. With card.Token 95 and MaxToken 100, TokenIN 4 gives 99 <
                // 100 (room), but TokenIN 5 gives 100 < 100 (full).
                Boolean isCash = (card.Token + this.TokenIN < MaxToken);
                Boolean isToken = (!this.TokenLevel.Full);

                // The error dialog offers OK only on the TokenToCard page and Cancel everywhere
                // else.
                ShowButton button = ShowButton.Cancel;
                if(Web.CurrentPage == WebUI.Page.TokenToCard) {
                    button = ShowButton.OK;
                }
                switch(Web.StorageType) {
                    case WebUI.Storage.Cash:
                        if(!isCash) {
                            Web.ShowError(12, button);
                        }
                        OK = isCash;
                        break;
                    case WebUI.Storage.Token:
                        if(!isCash) {
                            Web.ShowError(12, button);
                        }
                        // Both errors can be shown one after the other when the card and the token
                        // level are both full.
                        if(!isToken) {
                            Web.ShowError(13, button);
                        }
                        OK = (isCash && isToken);
                        break;
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
            return OK;
        }

        /// <summary>
        /// Get Product rule and fill in Listbox.
        /// </summary>
        /// <param name="query">Retrieve from database or text file.</param>
        /// <returns></returns>
        public Reply GetProductRule(Boolean query=false) {
            Reply reply = new Reply();
            reply.message = "Failed To Get Product Rule.";
            try {
                // This holds the default failure reply as text, and both branches below overwrite
                // it.
                String txt = reply.ToString();

                if(query) {
                    dynamic sent = new JObject();
                    sent.action = ServerAction.ProductRule;
                    reply = QueryServer(sent);

                    // The server reply is written to the backup whether or not it succeeded, so a
                    // later offline read gets the same content.
                    BackUp(reply.ToString(), ProductRuleTxt);
                    txt = reply.ToString();

                } else {
                    // The offline path reads whatever the last query saved to ProductRuleTxt.
                    txt = File.ReadAllText(ProductRuleTxt);
                }

                reply = Reply.Parse(txt);
                if(reply.success) {

                    // The cast throws if MatchLanguage does not return an array. That case ends in
                    // CatchException and returns the parsed reply.
                    JArray list = (JArray)MatchLanguage(reply.data, "Exchanges".ToLower());
                    foreach(JToken json in list) {
                        Token.ProductRule rule = JsonConvert.DeserializeObject<Token.ProductRule>(json.ToString());

                        int id = rule.id;
                        // Rules are inserted or replaced by id, so a repeated id keeps the last
                        // one. Ids missing from the new list stay in RuleOf, because the
                        // dictionary is never cleared here.
                        if(Exchange.RuleOf.ContainsKey(id)) {
                            Exchange.RuleOf[id] = rule;
                        } else {
                            Exchange.RuleOf.Add(id, rule);
                        }
                    }
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return reply;
        }

        /// <summary>
        /// Get Token rule and pass parameter to form.
        /// </summary>
        /// <param name="query">Retrieve from database or text file.</param>
        /// <returns></returns>
        public Reply GetTokenRule(Boolean query = false) {
            Reply reply = new Reply();
            // Presetting the action keeps it set on the default reply if the query or file read
            // fails.
            reply.action = ServerAction.TokenRule;
            reply.message = "Failed To Get Token Rule.";
            try {

                if(query) {
                    dynamic sent = new JObject();
                    sent.action = ServerAction.TokenRule;
                    reply = QueryServer(sent);

                    // The image links inside reply.data are rewritten before the backup is
                    // written.
                    SaveRuleImage(reply);
                    BackUp(reply.ToString(), RuleTxt);

                } else {
                    reply = Reply.Parse(File.ReadAllText(RuleTxt));
                }
                // Both paths end here, so Exchange.Rate is rebuilt from whichever reply was
                // obtained.
                reply = SetTokenRule(reply);

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod());
            }
            return reply;
        }

        /// <summary>
        /// Save card image to local.
        /// </summary>
        /// <param name="reply"></param>
        public void SaveRuleImage(Reply reply) {
            try {
                // A failed reply downloads nothing and is left unchanged.
                if(!reply.success) {
                    return;
                }

                // A single WebClient is reused for every download and disposed when the method
                // ends.
                using var wc = new System.Net.WebClient();
                JArray languages = (JArray)reply.data["languages"];
                // For each language, its exchanges are deserialized, edited, and written back into
                // the same JSON.
                for(int i = 0; i < languages.Count; i++) {
                    List<Exchanges> exchanges = JsonConvert.DeserializeObject<List<Exchanges>>(languages[i]["exchanges"].ToString());
                    exchanges.ForEach(exchange => {
                        exchange.cards.ForEach(card => {
                            string folder = WebUI.Folder + "/Exchanges/";
                            Directory.CreateDirectory(folder);

                            string url = card.image;
                            string fileName = Path.GetFileName(url);
                            // Returning inside the lambda skips only this card, not the remaining
                            // ones.
                            if (fileName == null || (fileName.Length <= 0)) {
                                return;
                            }

                            string path = folder + fileName;
                            // An exchange that has not yet ended re-downloads its image and
                            // overwrites the file. An expired one has its local copy deleted, yet
                            // its link is still rewritten below.
                            if (DateTime.Now <= exchange.end_datetime) {
                                wc.DownloadFile(url, path);
                            } else {
                                if (File.Exists(path)) {
                                    File.Delete(path);
                                }
                            }
                            // For example, a path ending "/Exchanges/a.png" yields
                            // "Exchanges/a.png", which is then served from localhost on
                            // WebUI.Port.
                            string relative = path.Substring(path.LastIndexOf("Exchanges"));
                            card.image = String.Format("http://localhost:{0}/{1}", WebUI.Port, relative);
                        });
                    });
                    // Replacing the token stores the rewritten image links back in reply.data.
                    languages[i]["exchanges"] = JArray.FromObject(exchanges);
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod(), reply);
            }
        }

        /// <summary>
        /// Get Token rule for exchange.
        /// </summary>
        /// <returns>OK?</returns>
        public Reply SetTokenRule(Reply reply) {
            try {
                if(!reply.success) {
                    return reply;
                }

                // Success is set true again only when at least one rate is added below.
                reply.success = false;
                JArray languages = (JArray)MatchLanguage(reply.data, "Exchanges".ToLower());
                List<Exchanges> exchanges = JsonConvert.DeserializeObject<List<Exchanges>>(languages.ToString());
                // The first exchange whose start and end strictly surround the current time is
                // used.
                Exchanges exchange = exchanges.Find(x => x.start_datetime < DateTime.Now && DateTime.Now < x.end_datetime);
                if (exchange == null) {
                    reply.message = MultiLanguage.GetMessageDefault(76, MessageType.M);
                    CallAttendant(reply.message);
                    return reply;
                }

                // Only the card entry whose level type matches the current Card's is used.
                var exCard = exchange.cards.Find(x => x.card_level_type == Card.Level.Type);
                if(exCard == null) {
                    reply.message = MultiLanguage.GetMessageDefault(77, MessageType.M);
                    CallAttendant(reply.message);
                    return reply;
                }

                List<Exchanges.Card.Rule> rule = exCard.rules;
                // With an empty rule list, Exchange.Rate keeps its old contents and the reply
                // stays unsuccessful.
                if(rule.Count > 0) {
                    Exchange.Rate.Clear();
                    foreach(var r in rule) {
                        Token.Exchange.RateOf rateOf = new Token.Exchange.RateOf();
                        var cash = r.amount;
                        rateOf.Token = r.token;
                        rateOf.Point = r.point;
                        rateOf.LuckyDraw = r.lucky_draw;
                        rateOf.Game = r.game;
                        // A repeated amount keeps its first rule. If two rules have amount 10, the
                        // second is ignored.
                        if(!Exchange.Rate.ContainsKey(cash)) {
                            Exchange.Rate.Add(cash, rateOf);
                            reply.success = true;
                        }
                    }
                }

                // On success, the rule data is replaced by a summary of the current card and the
                // image link for the exchange.
                if(reply.success) {
                    dynamic data = new JObject();
                    data.card = new JObject();
                    data.card.card_level_id = Card.Level.ID;
                    data.card.card_number = Card.Number;
                    data.card.card_serno = Card.SerialNumber;
                    data.card.card_token = Card.Token;
                    data.exchange = new JObject();
                    data.exchange.image = exCard.image;

                    reply.data = (JObject)data;
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod(), reply);
            }
            return reply;
        }

        /// <summary>
        /// Send the token to tray.
        /// </summary>
        /// <param name="token">How many token going to be sent?</param>
        /// <param name="type">Which product category?</param>
        public void SendToken(uint token, TokenFor type) {
            try {
                // Idle handling is stopped so the screen does not time out while tokens are paid
                // out.
                Web.Idle = WebUI.IdleStatus.Stop;
                FetchLight(-1);
                // TokenType records the requested type. MAKEUP is resolved to MakeUpType only in
                // the local variable that the switch uses.
                TokenType = type;
                if(type == TokenFor.MAKEUP) {
                    type = MakeUpType;
                }
                // A type with no case leaves CurrentSending as it was before the call.
                switch(type) {
                    case TokenFor.EXCHANGE:
                        CurrentSending = Exchange.Sending;
                        break;
                    case TokenFor.GAME:
                        CurrentSending = Gift.Sending;
                        break;
                    case TokenFor.PICK_UP:
                        CurrentSending = TokenPickUp.Sending;
                        break;
                    case TokenFor.CANCEL_TOPUP:
                        // Cancelling a top-up gets a fresh tracker sized to the requested count.
                        CurrentSending = new Token.Sending(token);
                        break;
                    case TokenFor.EMPTYING:
                        CurrentSending = Emptying;
                        break;
                }
                CurrentSending.Start();
                // Emptying ignores the token count and asks the hardware to empty everything.
                if(type == TokenFor.EMPTYING) {
                    IO.emptyToken();
                } else {
                    IO.tokenOut(token);
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod(), token, type);
            }
        }

        /// <summary>
        /// Update token count to screen.
        /// </summary>
        /// <param name="sent">how many sent</param>
        private void TokenOutput(uint sent, Boolean completed = false) {
            try {
                // The null checks let this run before the UI and web page exist.
                if(TokenSentUI != null) {
                    TokenSentUI.Text = sent + "";
                }
                if(Web != null) {
                    Web.Idle = WebUI.IdleStatus.Stop;
                }
                // Each report restarts the light timer, so the light stays on while tokens keep
                // coming out.
                LedTTL = FetchLightSec;
                if(CurrentSending != Emptying) {
                    CurrentSending.Sent = sent;
                } else {
                    Emptying.Sent = Emptying.Sent;
                }

                // The branch follows TokenType, so a MAKEUP request falls to the default case and
                // updates no page.
                switch(TokenType) {
                    case TokenFor.EXCHANGE:
                        Token.Promo promo = Exchange.CurrentOrder.Promo;
                        if(promo != null) {
                            switch(promo.Status) {
                                case Token.Promo.Step.Completed:
                                    Web.ShowTokenSent(promo.CashAccumulation, sent, completed);
                                    break;
                                case Token.Promo.Step.Availed:
                                    // An availed promo shows a running total. With AvailSent 10
                                    // and sent 3 the page shows 13, and on completion AvailSent
                                    // becomes 13.
                                    uint avail = sent + Token.Promo.AvailSent;
                                    Web.ShowTokenSent(promo.CashAccumulation, avail, completed);
                                    if(completed) {
                                        Token.Promo.AvailSent += sent;
                                    }
                                    break;
                                default:
                                    Web.ShowTokenSent(promo.CashAccumulation, sent, completed);
                                    break;
                            }
                        } else {
                            switch(Exchange.PayMethod) {
                                case Pay.Cash:
                                    // Cash exchange shows the count stored on Exchange.Sending
                                    // rather than the sent value passed in.
                                    Web.ShowTokenSent(Exchange.Cash, Exchange.Sending.Sent, completed);
                                    break;
                                case Pay.Point:
                                    Web.ShowTokenSent(Exchange.Sending.Sent);
                                    break;
                            }
                        }
                        break;
                    case TokenFor.GAME:
                    case TokenFor.PICK_UP:
                        Web.ShowTokenSent(sent);
                        break;
                    case TokenFor.CANCEL_TOPUP:
                        // Each call counts as one token, whatever sent says. With TokenIN 3, the
                        // third call makes TokenOUT 3 and both are reset to 0.
                        TokenOUT++;
                        Web.ShowTokenToCard(TokenIN, TokenOUT);
                        if(TokenOUT >= TokenIN) {
                            TokenIN = TokenOUT = 0;
                        }
                        break;
                    case TokenFor.EMPTYING:
                        Emptying.Status = Token.Sending.Step.Doing;
                        break;
                    default:
                        break;
                }

            } catch(Exception e) {
                CatchException(e, MethodBase.GetCurrentMethod(), sent, completed);
            }
        }

    }
}
