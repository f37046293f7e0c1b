/*
 * Shared enums and command codes. The enums name token-dispensing purposes, payment types, sale
 * categories, raffle kinds, dialog buttons, merge modes and message kinds. ServerAction and
 * AtmAction hold the string codes that identify commands sent to the local server and to the web
 * UI. The codes are plain strings compared by value, and a few of the same strings appear in both
 * classes under different names, so a code only has meaning together with the channel it came
 * from.
 */
using System;

namespace ATM
{
    /// <summary>
    /// 出幣用途
    /// </summary>
    public enum TokenFor
    {
        /// <summary>
        /// No explicit values, so EXCHANGE is 0 through CANCEL_TOPUP at 5; inserting or reordering
        /// members shifts the number of every later member.
        /// </summary>
        EXCHANGE,
        PICK_UP,
        GAME,
        MAKEUP,
        EMPTYING,
        CANCEL_TOPUP
    }

    /// <summary>
    /// 付款方式 (payment_type_id)
    /// </summary>
    public enum Pay
    {
        /// <summary>
        /// Values start at 1 to match payment_type_id, so default(Pay), which is 0, names no
        /// payment type.
        /// </summary>
        Cash = 1,
        CreditCard = 2,
        Point = 3
    }

    /// <summary>
    /// 商品販售類別 (product key)
    /// </summary>
    public enum OnSale
    {
        Token,
        Point,
        Lucky_Draw,
        Game
    }

    public enum RaffleType
    {
        /// <summary>
        /// NONE is 0, so an unset RaffleType field reads as NONE.
        /// </summary>
        NONE = 0,
        ExchangeGame = 1,
        ExtraToken = 2
    }

    /// <summary>
    /// Members are bit values meant to be combined: OK | Cancel is 3, and None (0) shows no button.
    /// </summary>
    [Flags]
    public enum ShowButton
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    /// <summary>
    /// JsonFormat.CopyTo 合併方式
    /// </summary>
    public enum Set
    {
        Union,
        Intersect
    }

    /// <summary>
    /// 語系訊息類別：M = Message, U = UI
    /// </summary>
    public enum MessageType
    {
        M,
        U
    }

    public enum MessageX
    {
        Error_004_K
    }

    /// <summary>
    /// 本地伺服器指令
    /// </summary>
    public static class ServerAction
    {
        /// <summary>
        /// These are static fields rather than const, so they can't be case labels in a switch and
        /// stay assignable at run time; Ping is the only four-digit code.
        /// </summary>
        public static string Cashier = "008";
        public static string CashierMessage = "009";
        public static string Activation = "003";
        public static string Login = "004";
        public static string Logout = "005";
        public static string UploadOrder = "006";
        public static string StaffLogin = "011";
        public static string StaffList = "013";
        public static string ShiftList = "014";
        public static string LanguageList = "016";
        public static string Media = "043";
        public static string CardLevelList = "409";
        public static string ProductList = "509";
        public static string TokenRule = "510";
        public static string CardToCard = "518";
        public static string CardInfo = "520";
        public static string PointTransferCheck = "521";
        public static string TopUp = "523";
        public static string QrCode = "524";
        public static string PickUp = "526";
        public static string WriteCard = "529";
        public static string GiftList = "530";
        public static string GetGift = "531";
        public static string ShowGift = "532";
        public static string GiftLog = "536";
        public static string ShiftReport = "552";
        public static string EodReport = "553";
        public static string Print = "557";
        public static string ProductRule = "580";
        public static string Ping = "9001";
    }
}

/// <summary>
/// 網頁 (Web UI) 指令
/// </summary>
public static class AtmAction
{
    /// <summary>
    /// Declared outside namespace ATM and as const; 524, 526, 530, 531, 532 and 580 also appear in
    /// ServerAction, e.g. 524 is QrCode there and ScanQrCodeResult here, and 526 is PickUp there
    /// and SetToken here.
    /// </summary>
    public const string Hello = "500";
    public const string Status = "501";
    public const string Redirect = "502";
    public const string HomeClick = "503";
    public const string SelectLanguage = "504";
    public const string ScanCheckIdentity = "505";
    public const string TokenSent = "511";
    public const string TokenSentCount = "534";
    public const string SelectStorage = "512";
    public const string TopUpResult = "513";
    public const string ShowTokenToCard = "514";
    public const string PickUpCheckIdentity = "515";
    public const string CashToCardCheckIdentity = "519";
    public const string TokenToCard = "522";
    public const string ScanQrCodeResult = "524";
    public const string SetToken = "526";
    public const string GetGiftList = "530";
    public const string GetGift = "531";
    public const string ShowGift = "532";
    public const string GameOver = "533";
    public const string GiveTokenCheckIdentity = "535";
    public const string ShowDialog = "554";
    public const string DialogOnClick = "555";
    public const string ShowColorDialog = "556";
    public const string ShowError = "560";
    public const string CloseDialog = "561";
    public const string CashbackClick = "570";
    public const string GetProductRule = "580";
    public const string ProductExchange = "581";
    public const string GetPromo = "590";
    public const string CheckCanGetPromo = "591";
    public const string PromoAmount = "592";
    public const string TokenLevel = "593";
    public const string UpdateCurrency = "594";
}
