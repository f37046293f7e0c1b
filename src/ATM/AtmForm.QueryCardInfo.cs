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
                json.action = "521";
                json.data = new Newtonsoft.Json.Linq.JObject();
                json.data.card_number = card.Number;
                json.data.card_serno = card.SerialNumber;
                json.data.last_code = card.LastCode;
                json.data.transaction_id = card.Transaction.ID;
                json.data.transaction_number = card.Transaction.Number;
                json.data.transaction_log_id = card.Transaction.LogID;
                json.data.transaction_type = card.Transaction.Type;
                json.data.scaned_at = card.ScanTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

                if (card == NoCard)
                {
                    json.data.transaction_type = "logs";
                }
                var stask = QueryServer(json);
                if (stask.success)
                {
                    if (Card.Number != null && Card.Number.ToString() == stask.data.card_number.ToString())
                    {
                        card = Card;
                    }
                    else
                    {
                        card = ReceiveCard;
                    }
                    if (card.Transaction.Type == "point")
                    {
                        PointToTokenCheck(card, stask.data.point, stask.data.result);
                    }
                    card.Number = stask.data.card_number;
                    card.SerialNumber = stask.data.card_serno;
                    card.Token = stask.data.token;
                    card.Point = stask.data.point;
                    card.LuckyDraw = stask.data.lucky_draw;
                    card.Game = stask.data.game;
                    card.LastCode = stask.data.last_code;
                    card.ScanLogID = stask.data.card_scan_log_id;
                    card.Transaction.ID = stask.data.transaction_id;
                    card.Transaction.Number = stask.data.transaction_number;
                    card.Transaction.LogID = stask.data.transaction_log_id;
                }

                if (Web != null && toWeb)
                {
                    Web.Send(stask.ToString());
                }
            }
            catch (Exception exc)
            {
                CatchException(exc, System.Reflection.MethodBase.GetCurrentMethod(), new object[] { card });
            }
        }
    }
}
