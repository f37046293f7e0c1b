/*
 * Queues token top-up orders as JSON files and works through them one at a time. Add writes an
 * order file from a payment or a product rule, links its path to the member card in OrderCard, and
 * starts processing if nothing is running. Start dequeues the next path; assigning it to
 * CurrentOrderPath reloads Token, Cash, PayMethod and SaleTime from the file. It then credits a
 * card directly or hands tokens or a game round to the main form. End writes the sent counts back
 * into the file and moves it to an upload, points or error log; a shortfall clears the whole queue
 * instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ATM;

namespace Token
{
    /// <summary>
    /// 充值程式
    /// </summary>
    public class Exchange
    {
        /// <summary>
        /// 意外訊息通知
        /// </summary>
        /// <param name="ex">失敗的原因</param>
        /// <param name="method">發生的方法名</param>
        /// <param name="args">相關參數</param>
        public delegate void NewException(Exception ex, System.Reflection.MethodBase method, params object[] args);
        /// <summary>
        /// Raised through AllEnd with the current Sending when the queue runs empty or an order
        /// ends with unsent tokens.
        /// </summary>
        public delegate void EndEvent(Sending sending);

        private AtmForm MainForm { get; set; }
        /// <summary>
        /// Keyed by product rule id; NewExchangeFile takes a point exchange's token count from
        /// here, so a rule passed to Add needs an entry.
        /// </summary>
        public Dictionary<int, ProductRule> RuleOf { get; set; } = new Dictionary<int, ProductRule>();
        /// <summary>
        /// Maps an order file path to the card it was made for, with MainForm.NoCard compared by
        /// reference to mean no card. Entries come from both Add overloads, from the
        /// CurrentOrderPath setter for unseen paths, and from TokenMakeUp. Dictionary.Add throws
        /// for a path already present, and that exception is caught in Add.
        /// </summary>
        public Dictionary<string, MemberCard> OrderCard { get; set; } = new Dictionary<string, MemberCard>();

        private string orderPath { get; set; }
        public string CurrentOrderPath
        {
            get
            {
                return orderPath;
            }
            set
            {
                try
                {
                    // A null or missing file is ignored, leaving the old path and its cached
                    // values in place.
                    if (value == null || !File.Exists(value)) { return; }

                    orderPath = value;
                    // Parsing refreshes the cached PayMethod (from the first payment), Cash and
                    // Token, so every path assignment reloads them; an order without payments
                    // throws here and is passed to CatchException.
                    Order order = Order.Parse(File.ReadAllText(value));
                    PayMethod = order.payments[0].payment_type_id;
                    Cash = order.cash;
                    this.Token = order.token;

                    // For a path not yet known, the card is rebuilt from the order's own JSON, and
                    // a missing number or serial makes it NoCard. This is also what registers a
                    // file under its new path after End moves it.
                    if (!OrderCard.ContainsKey(value))
                    {
                        MemberCard card = MemberCard.Copy(order.ToJObject());
                        if (string.IsNullOrEmpty(card.SerialNumber) || string.IsNullOrEmpty(card.Number))
                        {
                            card = MainForm.NoCard;
                        }
                        OrderCard.Add(value, card);
                    }

                    // Parsed last, so a bad created_at leaves the fields above already updated.
                    SaleTime = DateTime.Parse(order.created_at);
                }
                catch (Exception e)
                {
                    CatchException(e, System.Reflection.MethodBase.GetCurrentMethod(), value);
                }
            }
        }
        /// <summary>
        /// 目前兌換中的訂單
        /// </summary>
        public Order CurrentOrder
        {
            // The file is re-read and parsed on every get, so each call returns a new Order;
            // changes to it persist only when it is assigned back.
            get
            {
                try
                {
                    if (CurrentOrderPath == null) { return null; }
                    if (!File.Exists(CurrentOrderPath)) { return null; }

                    return Order.Parse(File.ReadAllText(CurrentOrderPath));
                }
                catch (Exception e)
                {
                    CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
                }
                return null;
            }
            // Overwrites the file at the current path and refreshes the cached fields, but changes
            // neither the path nor OrderCard.
            set
            {
                try
                {
                    string orderString = value.ToString(true);
                    File.WriteAllText(CurrentOrderPath, orderString);
                    PayMethod = value.payments[0].payment_type_id;
                    Cash = value.cash;
                    this.Token = value.token;
                    SaleTime = DateTime.Parse(value.created_at);
                }
                catch (Exception e)
                {
                    CatchException(e, System.Reflection.MethodBase.GetCurrentMethod(), value);
                }
            }
        }
        /// <summary>
        /// 充值交易時間
        /// </summary>
        public DateTime SaleTime { get; protected set; }
        /// <summary>
        /// 交易付款的方式
        /// </summary>
        public Pay PayMethod { get; protected set; }
        /// <summary>
        /// 現金付款的金額
        /// </summary>
        public uint Cash { get; protected set; }
        /// <summary>
        /// 預定發出代幣的數量
        /// </summary>
        public uint Token { get; protected set; }
        /// <summary>
        /// Game rounds of the order being processed; Start replaces it with one built from the
        /// order's game count.
        /// </summary>
        public Game Game { get; set; }
        /// <summary>
        /// 目前充值的流程狀態
        /// </summary>
        public Sending Sending { get; set; }
        /// <summary>
        /// Tokens already sent by an earlier attempt at the same order; in a makeup run End adds
        /// its Sent to the current count.
        /// </summary>
        public Sending PrevSending { get; set; }
        /// <summary>
        /// 充值所需現金與發放的代幣對應
        /// </summary>
        public Dictionary<uint, RateOf> Rate { get; set; }
        /// <summary>
        /// Receives point-exchange order files once they are fully sent.
        /// </summary>
        public Log ProductsUsed { get; set; }
        /// <summary>
        /// Order file paths waiting to be processed, oldest first; only Start dequeues.
        /// </summary>
        public Queue<string> OrderQueue { get; set; }
        /// <summary>
        /// Writes new order files and rewrites them with sent counts; Write returns the path it
        /// used.
        /// </summary>
        public Log OrderLog { get; set; }
        /// <summary>
        /// Receives order files that finish with tokens still unsent.
        /// </summary>
        public Log ErrorLog { get; set; }
        /// <summary>
        /// Records payments whose amount has no entry in Rate.
        /// </summary>
        public Log InvalidLog { get; set; }
        public Log InvalidJson { get; set; }
        /// <summary>
        /// These controls are handed on to every Sending created in Start and TokenMakeUp.
        /// </summary>
        public Control CashUI { get; set; }
        public Control TotalUI { get; set; }
        public Control SentUI { get; set; }
        public Control UnsentUI { get; set; }
        public Control StatusUI { get; set; }
        public event NewException CatchException;
        public event EndEvent AllEnd;

        /// <summary>
        /// What one cash amount buys, stored in Rate under the paid amount. For example, if Rate
        /// holds 100, a cash payment of 100 gets Rate[100].Token as the order's token count, plus
        /// its points, draws and game rounds.
        /// </summary>
        public struct RateOf
        {
            // 對應充值現金可發出的代幣數量
            public uint Token;
            // 對應充值現金可發出的累積消費
            public int Point;
            // 對應充值現金可發出的抽獎次數
            public int LuckyDraw;
            // 對應充值現金可發出的體感遊戲次數
            public int Game;
        }

        /// <summary>
        /// Failures here go to the main form's handler, since nothing can have subscribed to
        /// CatchException while the constructor runs.
        /// </summary>
        public Exchange(AtmForm form)
        {
            try
            {
                MainForm = form;
                Rate = new Dictionary<uint, RateOf>();
                OrderLog = new Log(MainForm, null, false);
                ErrorLog = new Log(MainForm, "ExchangeError", false);
                InvalidLog = new Log(MainForm, "ExchangeInvalid", false);
                InvalidJson = new Log(MainForm, nameof(InvalidJson), false);
                ProductsUsed = new Log(MainForm, nameof(ProductsUsed), true);

                // Starts with an empty Sending, which Add checks against Done to decide whether to
                // start at once. new Game(0) already counts as over and raises the static
                // Game.Over.
                Sending = new Sending(0);
                Game = new Game(0);
                OrderQueue = new Queue<string>();

                GetDayOrderNumber();
            }
            catch (Exception e)
            {
                MainForm?.CatchException(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// 將充值的訂單放到佇列中
        /// </summary>
        /// <param name="payment">付款明細</param>
        /// <param name="card">玩家卡片資訊</param>
        public Exchange Add(Payment payment, MemberCard card, Promo promo = null)
        {
            try
            {
                // An amount with no Rate entry is logged and nothing is queued; this check keeps
                // the Rate lookups in NewOrderFile and below from failing.
                if (!Rate.ContainsKey(payment.amount))
                {
                    ExchangeInvalid invalid = new ExchangeInvalid {
                        payment_amount = payment.amount,
                        message = "The Exchange Rule Do Not Contain This Payment Amount.",
                        created_at = DateTime.Now.ToString(Global.TimeFormat)
                    };
                    InvalidLog.Write(invalid.ToString(true));
                    return this;
                }

                string orderPath = NewOrderFile(payment, card, promo);
                // An empty path means NewOrderFile could not write the order and has already
                // reported why; nothing is queued.
                if (string.IsNullOrEmpty(orderPath)) { return this; }
                OrderQueue.Enqueue(orderPath);
                OrderCard.Add(orderPath, card);
                // A cardless order file is uploaded as soon as it is written, before any token is
                // sent.
                if (card == MainForm.NoCard)
                {
                    MainForm.Upload.Upload(orderPath);
                }

                // Processing starts only when the current Sending is Done and this is the only
                // queued path; otherwise the order waits for a later Start to dequeue it.
                if ((Sending.Status == Sending.Step.Done) && OrderQueue.Count == 1)
                {
                    Start();
                }

                // 內部測試看是否有達到升等條件 無促銷(兌換)
                if (payment.payment_type_id == Pay.Cash)
                {
                    // For cash, the amount's token count is passed to the main form's level
                    // prediction; this runs after the order may already have started.
                    uint token = Rate[payment.amount].Token;
                    MainForm.PredictLevelCheck(token);
                }
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod(), payment, card);
            }
            return this;
        }
        /// <summary>
        /// 將充值的訂單放到佇列中
        /// </summary>
        /// <param name="rule">出貨明細</param>
        /// <param name="card">玩家卡片資訊</param>
        public Exchange Add(ProductRule rule, MemberCard card)
        {
            try
            {
                // Queues the same way as the payment overload but skips the Rate check, the upload
                // and the level prediction. NewExchangeFile returns an empty path for rules that
                // do not spend the point product.
                string orderPath = NewExchangeFile(rule, card);
                if (string.IsNullOrEmpty(orderPath)) { return this; }
                OrderQueue.Enqueue(orderPath);
                OrderCard.Add(orderPath, card);
                if ((Sending.Status == Sending.Step.Done) && OrderQueue.Count == 1)
                {
                    Start();
                }
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod(), rule, card);
            }
            return this;
        }
        /// <summary>
        /// 從充值的訂單佇列第一筆資料開始充值
        /// </summary>
        public Exchange Start()
        {
            try
            {
                // An empty queue ends the batch: the card links are cleared and AllEnd receives
                // the last Sending.
                if (OrderQueue.Count == 0)
                {
                    OrderCard.Clear();
                    AllEnd?.Invoke(Sending);
                    return this;
                }
                MainForm.Web.Idle = WebUI.IdleStatus.Recounting;
                // Assigning the path loads the Token, Cash and PayMethod used below.
                CurrentOrderPath = OrderQueue.Dequeue();
                MemberCard card = OrderCard[CurrentOrderPath];
                Order order = CurrentOrder;
                // Rounds come from the order file; a count of 0 builds a Game that is already
                // over.
                Game = new Game(order.game);

                // Resetting PrevSending keeps a makeup count from an earlier order out of this
                // order's End.
                PrevSending = new Sending(0);
                // A fresh Sending for each order, sized to the order's Token count.
                Sending = new Sending(Token) {
                    TotalUI = TotalUI,
                    SentUI = SentUI,
                    UnsentUI = UnsentUI,
                    StatusUI = StatusUI
                };

                // 發送進行中的促銷狀態通知Client 並且繼續進行促銷效應
                Promo run = order.Promo;
                // An unfinished promotion becomes the main form's current one and is notified when
                // this order's Sending completes. Because Sending is new for each order, these
                // handlers do not pile up across orders.
                if (run != null && run.Status != Promo.Step.Availed)
                {
                    MainForm.Promo = run;
                    Sending.Completed += run.SendingCompleted;
                }

                // Cardless orders play any remaining game rounds first and otherwise dispense
                // tokens through the main form; End is not called here on this branch.
                if (card == MainForm.NoCard)
                {
                    if (Game.LeftChance > 0)
                        MainForm.PlayGame(Game.PlayChance, RaffleType.ExchangeGame);
                    else
                        SendToken();
                }
                else
                {
                    // For card orders, cash is credited to the card and the order finishes at
                    // once, with all of Token marked sent only if the credit succeeds. Point
                    // orders dispense tokens like cardless ones. Any other pay method takes no
                    // action here.
                    switch (PayMethod)
                    {
                        case Pay.Cash:
                            if (MainForm.CashToCard(Cash, card))
                            {
                                Sending.Sent = Token;
                            }
                            else
                            {
                                MainForm.Web.ShowError(7, ShowButton.None);
                            }
                            End();
                            break;
                        case Pay.Point:
                            SendToken();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }
        /// <summary>
        /// 完成此次充值的處理
        /// </summary>
        public Exchange End()
        {
            try
            {
                // The current Sending is closed before its counts are read.
                Sending.End();
                MemberCard card = OrderCard[CurrentOrderPath];
                // 補發功能時 將兩次充值的部分相加
                if (MainForm.TokenType == TokenFor.MAKEUP)
                {
                    // In a makeup run, the counts of both attempts are summed onto a Sending for
                    // the full order: 6 sent earlier plus 4 now gives Sent 10 on a Sending of
                    // Token 10.
                    uint sent = Sending.Sent + PrevSending.Sent;
                    Sending = new Sending(Token);
                    // 不再執行一次充值到紀錄中 徑白將兩次已發update到Sending物件中
                    Sending.Sent = sent;
                    Sending.End();
                }
                // Sent, unsent and token level are written into the order file, and the path it
                // was written to becomes current.
                CurrentOrderPath = EditOrderSent(CurrentOrderPath);

                // Any unsent tokens stop the whole batch: queued orders and card links are
                // dropped, AllEnd fires, and the file moves to the error log before the promotion
                // handler receives the Sending.
                if (Sending.Unsent > 0)
                {
                    OrderQueue.Clear();
                    OrderCard.Clear();
                    AllEnd?.Invoke(Sending);
                    CurrentOrderPath = ErrorLog.MoveFrom(CurrentOrderPath);
                    Sending.Completed?.Invoke(Sending);
                    return this;
                }

                // Fully sent files move by kind: cardless to the upload temp area, card cash
                // orders to the order upload area, and point orders to ProductsUsed. For point
                // orders the path is not reassigned, so the old one stays current.
                if (card == MainForm.NoCard)
                {
                    CurrentOrderPath = MainForm.Upload.TEMP.MoveFrom(CurrentOrderPath);
                }
                else
                {
                    switch (PayMethod)
                    {
                        case Pay.Cash:
                            CurrentOrderPath = MainForm.Upload.Order.MoveFrom(CurrentOrderPath);
                            break;
                        case Pay.Point:
                            ProductsUsed.MoveFrom(CurrentOrderPath);
                            break;
                    }
                }

                // Drops the card link of the current path; for a moved file this is the entry the
                // CurrentOrderPath setter just created.
                if (OrderCard.ContainsKey(CurrentOrderPath))
                {
                    OrderCard.Remove(CurrentOrderPath);
                }
                Sending.Completed?.Invoke(Sending);
                // Only card orders go on to the next queued order from here; cardless orders do
                // not call Start in End.
                if (card != MainForm.NoCard)
                {
                    Start();
                }
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }
        /// <summary>
        /// 發送代幣到遊戲機 並預測充值階段 @30-33
        /// </summary>
        public Exchange SendToken()
        {
            try
            {
                // Asks the main form to dispense this order's whole Token count, flagged as an
                // exchange.
                MainForm.SendToken(Token, TokenFor.EXCHANGE);
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this;
        }
        /// <summary>
        /// 進行訂單檔案中尚未充值的項目 @90-93 91 不再檢查 停頓部分
        /// </summary>
        /// <param name="orderFile">充值失敗的訂單路徑</param>
        public Exchange TokenMakeUp(string orderFile)
        {
            try
            {
                // Assigning the file loads Token and normally registers its card from the JSON;
                // the check below covers a path the setter left unregistered.
                CurrentOrderPath = orderFile;
                if (!OrderCard.ContainsKey(orderFile))
                {
                    OrderCard.Add(orderFile, MainForm.NoCard);
                }
                // The count already sent is re-read from the file. PrevSending records it against
                // the full Token, and the new Sending is sized to PrevSending.Unsent.
                uint sent = CurrentOrder.sent;
                PrevSending = new Sending(Token);
                PrevSending.Sent = sent;
                Sending = new Sending(PrevSending.Unsent) {
                    TotalUI = TotalUI,
                    SentUI = SentUI,
                    UnsentUI = UnsentUI,
                    StatusUI = StatusUI
                };
                // Only the PrevSending.Unsent amount is dispensed; End merges both attempts only
                // when the main form's TokenType is MAKEUP.
                MainForm.SendToken(PrevSending.Unsent, TokenFor.MAKEUP);
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod(), orderFile);
            }
            return this;
        }
        /// <summary>
        /// 取得目前當日第幾位開啟多段時序闖關的玩家
        /// </summary>
        /// <returns>目前當日將被取號的順序號碼</returns>
        public int GetDayOrderNumber()
        {
            // Reads the stored counter, 0 if unset, without changing it.
            return MainForm.EODini.ReadInteger("ORDER", "DAY_ORDER_NUMBER", 0);
        }
        /// <summary>
        /// 取得下一位開啟多段時序闖關的玩家
        /// </summary>
        /// <returns>下一段排序號碼</returns>
        public int GetNextDayOrderNumber()
        {
            // Reads, increments and writes back, then returns the new value: a stored 4 gives 5,
            // and an unset counter gives 1. If the write fails, the incremented value is still
            // returned but not stored, so a later call can hand out the same number again.
            int order = MainForm.EODini.ReadInteger("ORDER", "DAY_ORDER_NUMBER", 0);
            try
            {
                MainForm.EODini.WriteInteger("ORDER", "DAY_ORDER_NUMBER", ++order);
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return order;
        }
        /// <summary>
        /// 新增一个充值订单文件
        /// </summary>
        /// <param name="rule">出貨明細</param>
        /// <param name="card">卡片</param>
        /// <returns>訂單的檔案路徑</returns>
        private string NewExchangeFile(ProductRule rule, MemberCard card)
        {
            string orderPath = "";
            try
            {
                DateTime now = DateTime.Now;

                Payment payment = new Payment();
                // Only a rule that spends the product sold for points becomes an order; any other
                // rule returns the empty path. If no such product exists, Find returns null, and
                // the resulting exception is reported and also yields an empty path.
                Product point_product = MainForm.ProductList.Find(x => x.ToSale == OnSale.Point);
                if (rule.use_product_id == point_product.ID)
                {
                    payment = new Payment {
                        payment_type_id = Pay.Point,
                        amount = rule.use_quantity
                    };
                }
                else
                {
                    return orderPath;
                }
                // 目前是兌換送點數 只會做一種付款
                Order order = new Order(payment); // 先寫入付款方式

                order.token_level = (uint)MainForm.TokenLevel;
                order.account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                order.shift_id = MainForm.Shift.ID;
                order.created_at = now.ToString(Global.TimeFormat);
                order.card_number = card.Number;
                order.card_serno = card.SerialNumber;
                order.last_code = card.LastCode;

                switch (payment.payment_type_id)
                {
                    case Pay.Point: // 點數兌換 使用前次交易送出的點數兌換購物品
                        // The token count comes from RuleOf by rule id, not from the rule passed
                        // in; a missing id throws and is reported.
                        order.token = RuleOf[rule.id].token;
                        break;
                }

                // Each new order starts with nothing sent and its whole token count unsent;
                // EditOrderSent rewrites both later.
                order.sent = 0;
                order.unsent = order.token;

                // 寫訂單體
                orderPath = OrderLog.Write(order.ToString(true));
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }

            return orderPath;
        }
        /// <summary>
        /// 新增一個充值訂單文件
        /// </summary>
        /// <param name="payment">付款明細</param>
        /// <param name="card">卡片資訊</param>
        /// <returns>訂單的檔案路徑</returns>
        private string NewOrderFile(Payment payment, MemberCard card, Promo promo = null)
        {
            string orderPath = "";
            try
            {
                DateTime now = DateTime.Now;

                // The order is built from the payment first. Only cash or credit-card orders take
                // a day order number, which advances the stored counter.
                Order order = new Order(payment); // 先寫入付款方式

                // 多段時序闖關需要的順序號碼 對應 @19-2 每日01號碼開始取號
                if (order.payments.Exists(x => x.payment_type_id == Pay.Cash) ||
                    order.payments.Exists(x => x.payment_type_id == Pay.CreditCard))
                    order.day_order_number = GetNextDayOrderNumber();


                order.token_level = (uint)MainForm.TokenLevel;
                order.account_day = MainForm.AccountDay.ToString(Global.DateFormat);
                order.shift_id = MainForm.Shift.ID;
                order.created_at = now.ToString(Global.TimeFormat);
                order.card_number = card.Number;
                order.card_serno = card.SerialNumber;
                order.last_code = card.LastCode;
                order.Promo = promo;

                switch (payment.payment_type_id)
                {
                    // A cash amount maps through Rate to tokens, points, draws and game rounds;
                    // Add has already confirmed the key exists.
                    case Pay.Cash: // 現金購買 帶進充值訂單
                        uint cash = payment.amount;
                        order.cash = cash;
                        order.sale_total = cash;
                        order.token = Rate[cash].Token;
                        order.point = Rate[cash].Point;
                        order.lucky_draw = Rate[cash].LuckyDraw;
                        order.game = Rate[cash].Game;
                        break;
                    case Pay.Point: // 點數兌換 使用前次交易送出的點數兌換購物品
                        // 無充值訂單
                        break;
                }

                order.sent = 0;
                order.unsent = order.token;

                // 寫訂單體
                orderPath = OrderLog.Write(order.ToString(true));
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
            }

            return orderPath;
        }
        /// <summary>
        /// Rewrites only token_level, sent and unsent in the stored JSON and keeps every other
        /// field as written. If the file cannot be read or parsed, the failure is reported and the
        /// same path is returned, leaving the file's old counts in place.
        /// </summary>
        private string EditOrderSent(string filePath)
        {
            dynamic json = new JObject();

            try
            {
                // 改動已記錄訂單的紀錄
                json = JObject.Parse(File.ReadAllText(filePath));
                json.token_level = (uint)MainForm.TokenLevel;
                json.sent = Sending.Sent;
                json.unsent = Sending.Unsent;
            }
            catch (Exception e)
            {
                CatchException?.Invoke(e, System.Reflection.MethodBase.GetCurrentMethod());
                return filePath;
            }

            string orderString = json.ToString();
            // Write returns the path it wrote to, which End then makes current.
            return OrderLog.Write(orderString, filePath: filePath);
        }
    }
}
