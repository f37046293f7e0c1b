using System;
using System.Reflection;

namespace ATM
{
    public partial class WebUI
    {
        public delegate void NewException(Exception ex, MethodBase method, params object[] args);

        /// <summary>
        /// 網頁頁面 (redirect_to / step)
        /// </summary>
        public enum Page
        {
            Unknown = 0,
            Home = 1,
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
