/*
 * Handles each JSON message the web UI sends over its websocket session. It parses the message,
 * logs it with a timestamp, and switches on its "action" string to update page state, drive the
 * machine through MainForm, or show dialogs and redirects. Most branches build a Reply that is
 * serialized and sent back at the end. Branches that leave it null send nothing from here, and
 * Busy-guarded branches that return early skip the reply entirely. The branches share state
 * through CurrentPage, Busy, Idle, ScanWaiting, StorageType, HomeClick, MultiLanguage and
 * MainForm.Promo. Any exception, including malformed JSON, goes to CatchException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Sockets;
using System.Management;

using System.Linq;
using io.api;
using WebAction = AtmAction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.WebSocket;
using static ATM.Global;


namespace ATM
{
    public partial class WebUI
    {
        private void OnMessageReceived(WebSocketSession web, string msgReceive)
        {
            try
            {
                // Parsing into a dynamic JObject lets later lines read properties by name.
                // JObject.Parse throws on text that is not a JSON object, and the catch block at
                // the end handles that.
                dynamic act_json = JObject.Parse(msgReceive);
                string act = act_json.action;
                // The action string is mapped back to an AtmAction member name for the log header,
                // and the time is shown to ten-thousandths of a second, such as 14:03:07.1234.
                string msg = $"Receive From Web UI [{GetPropertyName(typeof(WebAction), act)}]({DateTime.Now.ToString("HH:mm:ss.ffff")}):\r\n";
                Log.Write(msg + msgReceive);
                Reply rp = null;
                // Only actions listed in UserAction restart the idle countdown; other messages
                // leave Idle as it was.
                if (UserAction.Contains(act))
                {
                    Idle = IdleStatus.Recounting;
                }

                switch (act)
                {
                    case AtmAction.Hello:
                        // Hello reports which page the web UI is now showing, and the rest of this
                        // branch adapts devices and data to that page.
                        CurrentPage = act_json.step;
                        Version.WEB = act_json?.version;
                        // ScanWaiting is cleared on every Hello and set again below only for the
                        // two scan pages, so it tracks only the page most recently reported.
                        ScanWaiting = false;

                        // Reaching the home page clears Busy. Together with the failure path of
                        // CheckCanGetPromo, this is the only place this method clears the flag
                        // that several actions below set.
                        if (CurrentPage == HomePage)
                        {
                            Busy = false;
                            Home();
                        }

                        if (!MainForm.Paused)
                        {
                            // Switching devices for the new page runs on a background task, so the
                            // Hello reply does not wait for it; it is skipped while the service is
                            // paused.
                            new Task(() =>
                            {
                                MainForm.DeviceOnOff(CurrentPage);
                            }).Start();
                        }

                        MainForm.StatusReport();
                        switch (CurrentPage)
                        {
                            case Page.Home:
                                // The home page is sent the raw text of the language list file as
                                // its own message, ahead of the Hello reply.
                                Send(File.ReadAllText(AtmForm.LanguageListTxt));
                                break;
                            case Page.BuyToken:
                            case Page.CashToCard:
                                // Purchase pages receive the token price rule as a separate
                                // message before the Hello reply.
                                Reply price = MainForm.GetTokenRule();
                                Send(price.ToString());
                                Token.Promo promo = MainForm.Promo;
                                // A finished promo is flagged to display its completed amount.
                                if (promo.Finished)
                                {
                                    promo.ShowCompletedAmount = true;
                                }
                                break;
                            case Page.Scan:
                            case Page.ScanReceiveCard: //ReceiveCard 
                                ScanWaiting = true;
                                break;
                            case Page.CardPickUp:
                                SetCardToken(MainForm.Card.Token);
                                break;
                            case Page.Promo:
                                Token.Promo _promo = MainForm.Promo;
                                // If a promo is incoming or in error, a task pushes the
                                // accumulated cash to the page; otherwise a fresh Promo object
                                // replaces the current one.
                                if (_promo.Incoming || _promo.Error)
                                {
                                    // The first amount is captured when this handler runs. The
                                    // loop below sends fresh values read from MainForm.Promo on
                                    // each pass.
                                    var send = new { action = AtmAction.PromoAmount, data = new { amount = MainForm.Promo.CashAccumulation } };
                                    Task promo_amount = new Task(() =>
                                    {
                                        Send(send.action, send.data);
                                        int webStatus;
                                        webStatus = _promo.CalculateWebStatus();
                                        // The loop polls every 300 ms until CalculateWebStatus
                                        // returns 0 or CurrentPage leaves Promo and BuyToken.
                                        // Leaving those pages happens only when a later Hello
                                        // changes CurrentPage.
                                        while (webStatus != 0 && (CurrentPage == Page.Promo || CurrentPage == Page.BuyToken))
                                        {
                                            webStatus = _promo.CalculateWebStatus();
                                            Send(AtmAction.PromoAmount, new { amount = MainForm.Promo.CashAccumulation });
                                            Thread.Sleep(300);
                                        }
                                    });
                                    promo_amount.Start();
                                }
                                else
                                {
                                    MainForm.Promo = new Token.Promo(300);
                                }
                                break;
                            case Page.StorageType:
                                break;
                            case Page.TokenToCard:
                                break;
                            case Page.CardBlance:
                                break;
                        }
                        // The token level is pushed on every Hello, whatever the page.
                        ShowTokenLevel(MainForm.TokenLevel.Value, MainForm.TokenLevel.Max);

                        Idle = IdleStatus.Recounting;
                        rp = new Reply()
                        {
                            success = true,
                            action = act,
                            code = 0,
                            data = MainForm.DefaultHelloData(),
                            message = "OK"
                        };
                        // When the page asks for banners with banner = 1, media data is merged
                        // into the default Hello data before the reply is sent.
                        if (act_json.banner == 1)
                        {
                            Reply media = MainForm.GetMedia();
                            rp.data.Merge(media.data);
                        }
                        break;

                    case AtmAction.SelectStorage:
                        StorageType = act_json.storage_type;
                        // Choosing token storage while the token store is full shows message 155
                        // instead of moving on to the scan page. The reply is OK either way.
                        if (StorageType == Storage.Token && MainForm.TokenLevel.Full)
                        {
                            ShowDialog(MultiLanguage.GetMessageDefault(155, MessageType.U));
                        }
                        else
                        {
                            Redirect(Page.Scan);
                        }
                        rp = new Reply()
                        {
                            success = true,
                            action = act,
                            code = 0,
                            message = "OK",
                        };
                        break;

                    case AtmAction.ScanCheckIdentity:
                        // The reply data carries only the token amount held on MainForm.Card.
                        dynamic data = new JObject();
                        data.token = MainForm.Card.TokenGive;
                        rp = new Reply()
                        {
                            success = true,
                            action = act,
                            code = 0,
                            data = data,
                            message = "OK",
                        };
                        break;

                    case AtmAction.ScanQrCodeResult:
                        // The incoming message is reused as the server request: its data is
                        // replaced by the receiving card's number, serial, last code and
                        // transaction fields, and the whole JSON is forwarded. The server's reply
                        // is sent back as is, and a failure also shows error 7 with only a Cancel
                        // button.
                        act_json.data = new JObject();
                        act_json.data.card_number = MainForm.ReceiveCard.Number;
                        act_json.data.card_serno = MainForm.ReceiveCard.SerialNumber;
                        act_json.data.last_code = MainForm.ReceiveCard.LastCode;
                        act_json.data.transaction_id = MainForm.ReceiveCard.Transaction.ID;
                        act_json.data.transaction_number = MainForm.ReceiveCard.Transaction.Number;
                        act_json.data.transaction_log_id = MainForm.ReceiveCard.Transaction.LogID;
                        rp = MainForm.QueryServer(act_json.ToString());
                        if (!rp.success)
                        {
                            ShowError(7, ShowButton.Cancel);
                        }
                        break;

                    case AtmAction.PickUpCheckIdentity:
                        // No reply is built here; any answer to the page must come from
                        // QueryCardInfo.
                        MainForm.QueryCardInfo();
                        break;

                    case AtmAction.CashToCardCheckIdentity:
                        // While Busy is set, the message is dropped with no reply. Otherwise Busy
                        // is set before the token given is stored and the transfer from Card to
                        // ReceiveCard starts.
                        if (Busy)
                        {
                            return;
                        }
                        Busy = true;
                        MainForm.Card.TokenGive = act_json.token;
                        MainForm.CardToCard(MainForm.Card, MainForm.ReceiveCard);

                        break;

                    case AtmAction.TokenToCard:
                        if (Busy)
                        {
                            return;
                        }
                        // Same guard as above: token-to-card runs only when not Busy, and a status
                        // report follows it.
                        Busy = true;
                        MainForm.TokenToCard();
                        MainForm.StatusReport();
                        break;

                    case AtmAction.GiveTokenCheckIdentity:
                        if (Busy)
                        {
                            return;
                        }
                        Busy = true;
                        // The reply is OK regardless of what SendBackTokenIN does.
                        MainForm.SendBackTokenIN();
                        rp = new Reply()
                        {
                            success = true,
                            action = act,
                            code = 0,
                            message = "OK",
                        }; break;
                    case AtmAction.SetToken:
                        if (Busy)
                        {
                            return;
                        }
                        Busy = true;
                        // Convert.ToUInt32 throws for non-numeric values and for values outside 0
                        // to 4294967295, which lands in the catch block. The reply then carries
                        // only the action and whether CardToToken succeeded.
                        uint token = Convert.ToUInt32(act_json.data.token);
                        rp = new Reply();
                        rp.action = act;
                        rp.success = MainForm.CardToToken(token);
                        break;

                    case AtmAction.GetGiftList:
                        // The gift list is requested for the current game's raffle. On failure its
                        // message is shown as a dialog and the failed reply is still sent.
                        rp = MainForm.GetGiftList(MainForm.NowGame.Raffle);
                        if (rp.success)
                        {

                        }
                        else
                        {
                            ShowDialog(rp.message);
                        }
                        break;

                    case AtmAction.GetGift:
                        rp = MainForm.GetGift();
                        break;

                    case AtmAction.ShowGift:
                        // Once the gift has been sent, further ShowGift messages are ignored with
                        // no reply.
                        if (MainForm.Gift.Sent)
                        {
                            return;
                        }
                        rp = MainForm.ShowGift();
                        break;

                    case AtmAction.GameOver:
                        MainForm.GameOver();
                        break;

                    case AtmAction.DialogOnClick:
                        // The clicked button is converted from the message into DialogButton and
                        // handled, and the reply echoes the button's name.
                        DialogButton dialog_button = act_json.data.click;
                        DialogClick(dialog_button);
                        rp = new Reply();
                        rp.success = true;
                        rp.action = AtmAction.DialogOnClick;
                        rp.message = "Received " + dialog_button.ToString();
                        break;

                    case AtmAction.UpdateCurrency:
                        // Devices are switched off before the accumulated promo cash is read and
                        // shown in a confirmation dialog.
                        MainForm.DeviceOnOff(Page.Unknown);
                        io.api.Currency currency = MainForm.GetCurrency();
                        Token.Promo promo_currency = MainForm.Promo;
                        uint amount = promo_currency.CashAccumulation;
                        // The "N0" format adds group separators without decimals. Under a culture
                        // that uses commas, 12345 becomes "12,345", then "$ 12,345" for currency U
                        // or "P 12,345" for currency P; any other currency has no prefix.
                        string display_amount = amount.ToString("N0");
                        if (currency == io.api.Currency.U)
                        {
                            display_amount = "$ " + display_amount;
                        }
                        else if (currency == io.api.Currency.P)
                        {
                            display_amount = "P " + display_amount;
                        }

                        // This blocks the handling thread for 50 ms before the message is built.
                        Task.Delay(50).Wait();
                        string message = MultiLanguage.GetMessageDefault(161, MessageType.U, display_amount);
                        ShowButton button = ShowButton.OK | ShowButton.Cancel;
                        // The OK/Cancel dialog appears only while the promo is still incoming, and
                        // this branch sends no reply.
                        if (promo_currency.Incoming)
                        {
                            ShowDialog(message, button);
                        }
                        break;

                    case AtmAction.SelectLanguage:
                        // The language changes both on MainForm and in the local message
                        // controller. The reply is the media for that language, with its action
                        // set to SelectLanguage.
                        int language = act_json.language_id;
                        MainForm.SelectLanguage(language);
                        MultiLanguage = new ClientMultiLanguageController(language);
                        rp = MainForm.GetMedia();
                        rp.action = act;
                        break;

                    case AtmAction.HomeClick:
                        // Each home button is checked against MainForm's feature flags, and a
                        // disabled feature shows error 4 or 3 instead of redirecting.
                        HomeClick = act_json.function;
                        switch (HomeClick)
                        {
                            case Button.BuyToken:
                                if (MainForm.TokenOnSale)
                                {
                                    Redirect(Page.BuyToken);
                                }
                                else
                                {
                                    ShowError(4);
                                }
                                break;

                            case Button.TopUp:
                                if (MainForm.CardFunction)
                                {
                                    Redirect(Page.StorageType);
                                }
                                else
                                {
                                    ShowError(3);
                                }
                                break;

                            case Button.PickUp:
                            // Pick-up and product exchange need both card functions and token
                            // sales; give-token and check need only card functions.
                            case Button.ProductExchange:
                                if (MainForm.CardFunction && MainForm.TokenOnSale)
                                {
                                    Redirect(Page.Scan);
                                }
                                else
                                {
                                    ShowError(4);
                                }
                                break;

                            case Button.GiveToken:
                            case Button.Check:
                                if (MainForm.CardFunction)
                                {
                                    Redirect(Page.Scan);
                                }
                                else
                                {
                                    ShowError(3);
                                }
                                break;
                        }
                        break;

                    case AtmAction.CashbackClick:
                        // Cashback succeeds by default; only the three cash pages below can turn
                        // it into a failure.
                        rp = new Reply()
                        {
                            action = act,
                            success = true
                        };
                        if (CurrentPage == Page.BuyToken || CurrentPage == Page.CashToCard || CurrentPage == Page.Promo)
                        {
                            // The time is taken before devices are switched off, and after 500 ms
                            // LastCashTime is compared with it. For example, a click at
                            // 10:00:00.000 with a note recorded at 10:00:00.300 makes no_click
                            // true, so the reply fails and the current page's devices are switched
                            // back on.
                            DateTime current = DateTime.Now;
                            bool success = MainForm.DeviceOnOff(Page.Unknown);
                            Task.Delay(500).Wait();
                            bool no_click = current < MainForm.LastCashTime;

                            rp.success = success && !no_click;
                            if (no_click)
                            {
                                MainForm.DeviceOnOff(CurrentPage);
                            }

                            if (CurrentPage == Page.Promo)
                            {
                                // On the promo page, the reply also requires the promo to cancel
                                // successfully.
                                rp.success &= MainForm.Promo.Cancel();
                            }
                        }
                        break;

                    case AtmAction.GetProductRule:
                        rp = MainForm.GetProductRule();
                        break;

                    case AtmAction.ProductExchange:
                        // The whole parsed message is passed on and no reply is sent from here.
                        MainForm.ProductExchange(act_json);
                        break;

                    case AtmAction.GetPromo:
                        rp = new Reply()
                        {
                            success = true,
                            action = act,
                            message = "OK"
                        };
                        // The reply reports whether promos are enabled as 1 or 0, the countdown,
                        // and show_back, which is true when no promo is incoming.
                        rp.data.Add("promo", Token.Promo.Enabled ? 1 : 0);
                        rp.data.Add("countdown", Token.Promo.Countdown);
                        rp.data.Add("show_back", !MainForm.Promo.Incoming);
                        break;

                    case AtmAction.CheckCanGetPromo:
                        // The reply starts as a failure with message "Busy". Each check appends
                        // its reason and stops at the first hit, so a paused service gives
                        // "Busy:Paused Service.".
                        rp = new Reply()
                        {
                            success = false,
                            action = act,
                            message = "Busy"
                        };
                        if (Busy)
                        {
                            rp.message += ":Web Busy.";
                            break;
                        }
                        if (MainForm.Paused)
                        {
                            rp.message += ":Paused Service.";
                            break;
                        }
                        if (MainForm.NoteAmount > 0)
                        {
                            rp.message += ":Receive Note.";
                            break;
                        }
                        if (MainForm.Exchange.OrderQueue.Count > 0)
                        {
                            rp.message += $":Exchange Order Queue {MainForm.Exchange.OrderQueue.Count}";
                            break;
                        }
                        if (MainForm.Exchange.Sending.Status != Token.Sending.Step.Done)
                        {
                            rp.message += $":Exchange Sending {MainForm.Exchange.Sending.Status}";
                            break;
                        }
                        // Busy is set before devices are switched off. After 500 ms the start time
                        // must be strictly later than LastCashTime, so cash recorded at the same
                        // moment also fails.
                        Busy = true;
                        DateTime start = DateTime.Now;
                        bool success_promo = MainForm.DeviceOnOff(Page.Unknown);
                        Task.Delay(500).Wait();
                        bool ok = start > MainForm.LastCashTime;
                        if (success_promo && ok)
                        {
                            rp = new Reply()
                            {
                                success = true,
                                action = act,
                                message = "OK"
                            };
                            Redirect(Page.Promo);
                        }
                        else
                        {
                            // On failure, Busy is released and the original "Busy" reply is sent
                            // with no reason appended.
                            Busy = false;
                        }
                        break;

                    default:

                        break;
                }
                // Actions that left rp null send nothing here.
                if (rp != null)
                {
                    Send(rp.ToString());
                }
            }
            catch (Exception e)
            {
                // The session and raw message text are passed along with the exception.
                CatchException(e, MethodBase.GetCurrentMethod(), web, msgReceive);
            }
        }
    }
}
