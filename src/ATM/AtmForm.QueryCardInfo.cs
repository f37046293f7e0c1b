/*
 * Sends a card's number, serial, last code, scan time and current transaction to the server as a
 * point-transfer check. It then copies the reply's balances and transaction ids onto the held card
 * whose number matches the reply. The card defaults to Card, and a reply for any other number
 * updates ReceiveCard. When toWeb is set and Web exists, the raw reply is forwarded, and any
 * exception goes to CatchException.
 */
using System;

namespace ATM
{
    partial class AtmForm
    {
        public void QueryCardInfo(MemberCard card = null, bool toWeb = true)
        {
            try
            {
                if (card == null)
                {
                    card = Card;
                }

                dynamic json = new Newtonsoft.Json.Linq.JObject();
                json.action = ServerAction.PointTransferCheck;
                json.data = new Newtonsoft.Json.Linq.JObject();
                json.data.card_number = card.Number;
                json.data.card_serno = card.SerialNumber;
                json.data.last_code = card.LastCode;
                json.data.transaction_id = card.Transaction.ID;
                json.data.transaction_number = card.Transaction.Number;
                json.data.transaction_log_id = card.Transaction.LogID;
                json.data.transaction_type = card.Transaction.Type;
                json.data.scaned_at = card.ScanTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

                // For the NoCard placeholder, this overrides the transaction type copied above, so
                // the request asks for logs instead.
                if (card == NoCard)
                {
                    json.data.transaction_type = "logs";
                }
                var reply = QueryServer(json);
                if (reply.success)
                {
                    // The reply can name a different card than the one sent, so the target is
                    // chosen by comparing number strings; a null Card.Number always selects
                    // ReceiveCard.
                    if (Card.Number != null && Card.Number.ToString() == reply.data.card_number.ToString())
                    {
                        card = Card;
                    }
                    else
                    {
                        card = ReceiveCard;
                    }
                    if (card.Transaction.Type == "point")
                    {
                        // This runs before the fields below are overwritten, so the check sees the
                        // card's old values next to the reply's point and result.
                        PointToTokenCheck(card, reply.data.point, reply.data.result);
                    }
                    card.Number = reply.data.card_number;
                    card.SerialNumber = reply.data.card_serno;
                    card.Token = reply.data.token;
                    card.Point = reply.data.point;
                    card.LuckyDraw = reply.data.lucky_draw;
                    card.Game = reply.data.game;
                    card.LastCode = reply.data.last_code;
                    card.ScanLogID = reply.data.card_scan_log_id;
                    card.Transaction.ID = reply.data.transaction_id;
                    card.Transaction.Number = reply.data.transaction_number;
                    card.Transaction.LogID = reply.data.transaction_log_id;
                }

                // The reply is forwarded even when the call did not succeed.
                if (Web != null && toWeb)
                {
                    Web.Send(reply.ToString());
                }
            }
            catch (Exception exc)
            {
                // This receives whichever card the variable held when the exception was thrown.
                CatchException(exc, System.Reflection.MethodBase.GetCurrentMethod(), card);
            }
        }
    }
}
