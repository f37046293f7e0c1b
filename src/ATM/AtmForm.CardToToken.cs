/*
 * Handles member-card token operations on the ATM form: restoring a saved token deposit back onto
 * a card, dispensing tokens from a card balance, redeeming a product exchange through the server,
 * cross-checking a point transfer result, and returning deposited tokens. Each method wraps its
 * work in try/catch and hands any exception to CatchException along with the current method and
 * its arguments. CardToToken and ProductExchange refresh the card with QueryCardInfo before
 * comparing balances, and on a failed check they show an error through Web.ShowError and return
 * false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using static ATM.WebUI;

namespace ATM
{
    /// <summary>
    /// ATM
    /// 會員卡相關屬性、方法
    /// </summary>
    public partial class AtmForm : Form
    {
        /// <summary>
        /// 交易資物尚未取回，會員卡被重讀，會員卡資料回壓後才興用
        /// </summary>
        public void TokenToCardRetry()
        {
            try
            {
                // With no saved token file there is nothing pending, so the method returns without
                // touching any state.
                if (File.Exists(TokenINtxt) == false) return;
                JObject retData = JObject.Parse(File.ReadAllText(TokenINtxt));
                MemberCard card = MemberCard.Copy(retData);
                // The product of the two lengths is zero when either the serial number or the card
                // number is empty; for example, lengths 8 and 0 give 0, so that card is ignored.
                if (card.SerialNumber.Length * card.Number.Length <= 0) return;

                // The saved count, storage type and card are all assigned before TokenToCard is
                // invoked.
                TokenIN = (uint)retData["TokenIN"];
                Web.StorageType = Storage.Token;
                Card = card;
                TokenToCard();
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// 吐幣
        /// </summary>
        /// <param name="token">幣數</param>
        /// <returns></returns>
        public bool CardToToken(uint token)
        {
            bool retSuccess = false;
            try
            {
                QueryCardInfo(Card, false);
                // The per-dispense limit is checked before the card balance: a request of 50 with
                // TokenLevel 30 shows error 10, while a request of 20 against a card holding 15
                // shows error 11.
                if (token > this.TokenLevel.Value)
                {
                    Web.ShowError(10, ShowButton.Cancel);
                }
                else if (token > Card.Token)
                {
                    Web.ShowError(11, ShowButton.Cancel);
                }
                else
                {
                    retSuccess = true;
                    // The pick-up record is created before SendToken is called with PICK_UP.
                    TokenPickUp = new Token.PickUp(this, Card, token);
                    SendToken(token, TokenFor.PICK_UP);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), token);
            }
            return retSuccess;
        }

        /// <summary>
        /// 商品兌換
        /// </summary>
        /// <param name="webData">Service Keyin回傳的交易資料</param>
        /// <returns></returns>
        public bool ProductExchange(JObject webData)
        {
            bool retSuccess = false;
            try
            {
                // webQuery refers to the same JObject as webData, so the fields assigned below
                // change webData in place before it is sent to QueryServer.
                dynamic webQuery = webData;
                var transaction = webQuery.data;
                string exchange = transaction.exchange.ToString();
                Token.ProductRule rule = JsonConvert.DeserializeObject<Token.ProductRule>(exchange);
                // Find returns null when no product id matches; reading ToSale then throws, which
                // is caught, and the method returns false.
                Product product = ProductList.Find(x => x.ID == rule.use_product_id);
                QueryCardInfo(Card, false);
                bool cardCheck = false;
                // A true cardCheck means the card lacks enough of the currency the product sells
                // for, such as use_quantity 5 against Card.Point 3; any other sale type is
                // rejected.
                switch (product.ToSale)
                {
                    case OnSale.Token: cardCheck = rule.use_quantity > Card.Token; break;
                    case OnSale.Point: cardCheck = rule.use_quantity > Card.Point; break;
                    case OnSale.Game: cardCheck = rule.use_quantity > Card.Game; break;
                    case OnSale.Lucky_Draw: cardCheck = rule.use_quantity > Card.LuckyDraw; break;
                    default: cardCheck = true; break;
                }

                if (cardCheck)
                {
                    Web.ShowError(7, ShowButton.Cancel);
                }
                else
                {
                    transaction.shift_id = this.Shift.ID;
                    transaction.account_day = AccountDay.ToString(Global.DateFormat);
                    transaction.created_at = DateTime.Now.ToString(Global.TimeFormat);

                    // The type is set before the transaction is copied so that the payload carries
                    // it.
                    Card.Transaction.Type = "exchange";
                    Card.CopyTo(transaction);
                    Card.Transaction.CopyTo(transaction);
                    var retData = QueryServer(webQuery);
                    if (retData.success)
                    {
                        // The exchange is recorded only after the server reports success.
                        Card.Transaction.Number = retData.data.transaction_number;
                        Exchange.Add(rule, Card);
                        retSuccess = true;
                    }
                    else Web.ShowError(7, ShowButton.Cancel);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), webData);
            }
            return retSuccess;
        }

        /// <summary>
        /// 點數轉換檢核
        /// </summary>
        /// <param name="card">會員卡資料</param>
        /// <param name="resultPoint">Service QueryCard回傳的卡片資料</param>
        /// <param name="result">Service kan( card, transfer )回傳的卡片資料</param>
        public void PointToTokenCheck(MemberCard card, dynamic resultPoint, dynamic result)
        {
            try
            {
                int token = (int)resultPoint;

                int transfer = (int)result.amount;
                int beforePoint = (int)result.before_amount;
                int afterPoint = (int)result.after_amount;

                // Example: with card.Point 100, before_amount 100, after_amount 70, amount 30 and
                // resultPoint 70, all three checks are false.
                bool pointCheck = card.Point != beforePoint;
                bool tokenCheck = token != afterPoint;
                bool arithmetic = (beforePoint - afterPoint) != transfer;
                // Any single mismatch in balance, result or arithmetic calls the attendant with
                // message 66.
                if (pointCheck | tokenCheck | arithmetic) CallAttendant(MultiLanguage.GetMessageDefault(66, MessageType.M));
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), card, resultPoint, result);
            }
        }

        /// <summary>
        /// 把存入的代幣還掉
        /// </summary>
        public void SendBackTokenIN()
        {
            try
            {
                // The whole TokenIN count is sent out again under CANCEL_TOPUP.
                SendToken(TokenIN, TokenFor.CANCEL_TOPUP);
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }
    }
}
