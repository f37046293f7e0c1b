/*
 * Wraps an action name and payload into one JSON text for the string overload of Send, and shows
 * card rejections in an OK-only dialog. Both methods hand any exception to CatchException together
 * with their own arguments. The enumerations below name pages, storage kinds, home buttons, idle
 * states and dialog styling.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace ATM
{
    public partial class WebUI
    {
        /// <summary>
        /// Its shape matches the CatchException calls here: the exception, the failing method, then
        /// that method's arguments.
        /// </summary>
        public delegate void NewException(Exception ex, MethodBase method, params object[] args);

        public void Send(string action, object data)
        {
            try
            {
                // Anonymous-object property names become the JSON keys, so Send("x", 5) serializes
                // to {"action":"x","data":5}.
                Send(JsonConvert.SerializeObject(new { action, data }));
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod(), action, data);
            }
        }

        /// <summary>
        /// 拒絕此卡 (例：轉出卡不能當轉入卡)
        /// </summary>
        public void RejectCard(string message)
        {
            try
            {
                ShowDialog(message, ShowButton.OK);
            }
            catch (Exception e)
            {
                CatchException(e, MethodBase.GetCurrentMethod(), message);
            }
        }

        /// <summary>
        /// 網頁頁面 (redirect_to / step)
        /// </summary>
        public enum Page
        {
            Unknown = 0,
            Home = 1,
            /// <summary>
            /// Members after Home count up by one: BuyToken is 2, CardBlance is 8 and EngineerMode
            /// is 19. Inserting or reordering members shifts every later number.
            /// </summary>
            BuyToken,
            StorageType,
            Scan,
            ScanReceiveCard,
            CashToCard,
            TokenToCard,
            CardBlance,
            CardPickUp,
            PickUpResult,
            CardGiveToken,
            CardGiveTokenDone,
            CheckCard,
            Game,
            Promo,
            ProductExchange,
            ProductExchangeResult,
            CoinTest,
            EngineerMode
        }

        public enum Storage
        {
            None,
            Cash,
            Token
        }

        /// <summary>
        /// 首頁功能按鈕 (function)
        /// </summary>
        public enum Button
        {
            None,
            BuyToken,
            TopUp,
            PickUp,
            GiveToken,
            Check,
            ProductExchange
        }

        public enum IdleStatus
        {
            Stop,
            Recounting,
            Timeout
        }

        public enum DialogColor
        {
            Red,
            Green,
            Yellow
        }

        public enum DialogButton
        {
            OK,
            Cancel
        }

        public enum AlignTo
        {
            Left,
            Center,
            Right
        }
    }
}
