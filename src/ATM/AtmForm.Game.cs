/*
 * Runs the raffle game flow on the form. It picks which Game is active, either the exchange
 * order's game or an extra-token game, and redirects the web UI to the game page or another page.
 * When a game finishes, it marks the game over and chooses the next page from the card state.
 * GameMakeUp rebuilds an exchange game from a saved order file by counting the gift logs already
 * written for that sale, then hands off to PlayGame. GetGiftList either fetches the gift list from
 * the server and backs it up to GiftListTxt, or, for a given raffle type, reads that backup to
 * build the game page's data. GameOver switches on Raffle, which only GetGiftList with a raffle
 * type assigns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ATM.OtherForm;
using Token;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace ATM
{
    public partial class AtmForm
    {
        /// <summary>
        /// Set by GetGiftList to the active raffle of the requested type; GameOver reads its type,
        /// so GetGiftList must have set it first.
        /// </summary>
        public Raffles Raffle { get; set; }

        public Game ExtraToken { get; set; }
        /// <summary>
        /// The game currently being played; it points either to Exchange.Game or to ExtraToken.
        /// </summary>
        public Game NowGame { get; set; }

        public Gift Gift { get; set; }

        /// <summary>
        /// Starts with an empty Gift, an extra-token game with zero chances, and NowGame on the
        /// exchange game.
        /// </summary>
        private void GameInitialize()
        {
            try
            {
                Gift = new Gift(this, new JObject());

                ExtraToken = new Game(0);
                NowGame = Exchange.Game;
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        public void PlayGame(int playChance, RaffleType raffle = RaffleType.ExchangeGame)
        {
            try
            {
                // For ExtraToken, each call replaces the old game with a fresh one. For
                // ExchangeGame, the existing Exchange.Game is reused, so its left chances and logs
                // carry over. Any other type leaves NowGame as it was.
                switch (raffle)
                {
                    case RaffleType.ExchangeGame:
                        NowGame = Exchange.Game;
                        break;
                    case RaffleType.ExtraToken:
                        ExtraToken = new Game(playChance);
                        NowGame = ExtraToken;
                        break;
                }
                NowGame.Raffle = raffle;
                // Zero or negative chances send the user home instead of to the game page, for
                // example a rebuilt order whose logs already used every chance.
                if (playChance > 0)
                {
                    Web.Redirect(WebUI.Page.Game);
                }
                else
                {
                    Web.Redirect(WebUI.Page.Home);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), playChance);
            }
        }
        public void GameOver()
        {
            try
            {
                switch (Raffle.type)
                {
                    case RaffleType.ExchangeGame:
                        // Once the exchange game has ended, further calls return at once.
                        if (Exchange.Game.isOver) { return; }
                        Exchange.Game.isOver = true;
                        // With no card, a pending setting-form game order is cleared and the user
                        // is sent home without tokens being sent; otherwise tokens are sent out.
                        // With a card, a positive game count is zeroed.
                        if (Card == NoCard)
                        {
                            if (SettingForm.GameOrder != null)
                            {
                                SettingForm.GameOrder = null;
                                Web.Redirect(WebUI.Page.Home);
                                return;
                            }
                            Exchange.SendToken();
                        }
                        else if (Card.Game > 0)
                        {
                            Card.Game = 0;
                        }
                        // No card leads to BuyToken; a card whose game count is zero leads to
                        // CardBlance.
                        if (Card == NoCard)
                        {
                            Web.Redirect(WebUI.Page.BuyToken);
                        }
                        else if (Card.Game == 0)
                        {
                            Web.Redirect(WebUI.Page.CardBlance);
                        }
                        else if (Card.Game > 0)
                        {
                            Web.Redirect(WebUI.Page.BuyToken);
                        }
                        break;
                    case RaffleType.ExtraToken:
                        ExtraToken.isOver = true;
                        Web.Redirect(WebUI.Page.Home);
                        break;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }

        public void GameMakeUp(string file)
        {
            try
            {
                // Resetting to NoCard makes the rebuilt game follow the card-less exchange path in
                // GameOver and GetGiftList.
                Card = NoCard;

                // Setting the path before reading CurrentOrder makes the order come from this
                // file.
                Exchange.CurrentOrderPath = file;
                Order order = Exchange.CurrentOrder;

                // Gift logs are filed per account day; every file in that day's folder is parsed,
                // and only those whose sale_number matches the order are kept.
                List<string> logs = new List<string>(Directory.GetFiles(Token.Gift.Log.GetFolderOf(DateTime.Parse(order.account_day))));
                var matches = logs.FindAll(x => JObject.Parse(File.ReadAllText(x))["sale_number"].ToString() == order.sale_number);

                JArray giftLogs = new JArray();
                foreach (string match in matches)
                {
                    GiftLog log = JsonConvert.DeserializeObject<GiftLog>(File.ReadAllText(match));
                    giftLogs.Add(log.ToJObject());
                }
                Exchange.Game = new Game(order.game);
                // Example: order.game 5 with 2 matching logs leaves 3 chances, so PlayGame(3)
                // opens the game page; 5 logs would leave 0 and go home.
                Exchange.Game.LeftChance -= giftLogs.Count;
                Exchange.Game.GiftLogs = giftLogs;
                PlayGame(Exchange.Game.LeftChance);

            }
            catch (Exception ex)
            {
                CatchException(ex, MethodBase.GetCurrentMethod(), file);
            }
        }

        public Reply GetGiftList(RaffleType raffle = RaffleType.NONE)
        {
            Reply reply = new Reply();
            // This default message survives only if an exception occurs before reply is
            // reassigned.
            reply.message = "Failed To Get Gift List.";
            try
            {
                // NONE refreshes the list from the server; any other type works from the backed-up
                // file instead.
                if (raffle == RaffleType.NONE)
                {
                    dynamic args = new JObject();
                    args.action = ServerAction.GiftList;
                    reply = QueryServer(args);

                    // The backup is what later calls with a raffle type read.
                    BackUp(reply.ToString(false), GiftListTxt);
                }
                else
                {
                    reply = Reply.Parse(File.ReadAllText(GiftListTxt));
                    if (!reply.success) { reply.message = "活動已結束。"; return reply; }
                    var raffles = MatchLanguage(reply.data, nameof(Raffles).ToLower());
                    RaffleList = JsonConvert.DeserializeObject<List<Raffles>>(raffles.ToString());
                    // Only a raffle of the requested type whose current time lies strictly between
                    // start_date and end_date qualifies; the first such raffle in list order wins.
                    Raffle = RaffleList.Find(x => x.type == raffle && x.start_date < DateTime.Now && DateTime.Now < x.end_date);

                    if (Raffle == null) { reply.success = false; reply.message = "活動已結束。"; return reply; }
                    dynamic args = new JObject();
                    args.raffle_id = Raffle.ID;
                    args.reffle_title = Raffle.title;
                    args.raffle_name = Raffle.name;
                    switch (Raffle.type)
                    {
                        case RaffleType.ExchangeGame:
                            // A card-less exchange sends its gift logs and PlayChance; with a
                            // card, only the card's game count is sent.
                            if (Card == NoCard)
                            {
                                args.gift_logs = Exchange.Game.GiftLogs;
                                args.game_times = Exchange.Game.PlayChance;
                            }
                            else
                            {
                                args.game_times = Card.Game;
                            }

                            break;
                        case RaffleType.ExtraToken:
                            args.game_times = ExtraToken.LeftChance;
                            break;
                    }

                    args.gifts = JArray.FromObject(Raffle.gifts);
                    args.parameters = Raffle.parameters.ToJObject();

                    // Replaces the backed-up data with the arguments built here, keeping the
                    // parsed success flag and message.
                    reply.data = (JObject)args;
                }
            }
            catch (Exception ex)
            {
                // The returned reply may still be the server's or the default one, now marked
                // failed.
                reply.success = false;
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
            return reply;
        }
    }
}
