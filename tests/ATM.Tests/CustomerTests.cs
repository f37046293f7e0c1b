/*
 * Drives the ATM end to end through its web page, the simulated IO board and the local server that
 * AtmFixture holds, then checks the pages reached, the server's records, the ini counters and the
 * hopper level. Each test begins with Home, which refills the board's hopper, resets the ATM's
 * counted level and says Hello for the home page. Send, Hello and Card reset two indices into the
 * page's received messages before acting. Wait then consumes replies in order from mark, while Got
 * searches from the start of the latest action. Because the fixture is shared by the collection,
 * tests read counters first and assert on differences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ATM;
using io.api;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>J7-J18: the customer at the kiosk page, with the board's bills, coins, tokens and cards.</summary>
[Collection("ATM")]
public class CustomerTests
{
    /// <summary>
    /// Shared across the "ATM" collection, so server data, ini counters and files carry over
    /// between tests; this is why tests record a baseline before acting and assert on the change.
    /// </summary>
    readonly AtmFixture f;
    /// <summary>
    /// mark is the index in f.Page.Received from which Wait looks, and it moves past each match so
    /// successive Waits take messages in order; from is fixed at the start of the latest Send,
    /// Hello or Card so Got can still find a message that arrived before ones Wait already passed.
    /// </summary>
    int mark, from;
    /// <summary>
    /// Lines the board writes on its socket, kept for the whole process and shared by every
    /// instance; a background thread appends to it, so each access locks on the list itself.
    /// </summary>
    static readonly List<string> board = new List<string>();

    public CustomerTests(AtmFixture fixture)
    {
        f = fixture;
        // xUnit makes a new instance per test, so the lock plus the empty check make the socket
        // connect only once per process.
        lock (board)
            if (board.Count == 0)
            {
                // The placeholder makes Count non-zero at once, so a constructor running before
                // the first real line arrives does not open a second connection.
                board.Add("");
                var reader = new StreamReader(new TcpClient("127.0.0.1", 7171).GetStream());
                // A background thread, so it does not keep the test process alive; it appends
                // under the same lock that BoardSaid takes and stops when ReadLine returns null at
                // the end of the stream.
                new Thread(() => { string l; while ((l = reader.ReadLine()) != null) lock (board) board.Add(l); }) { IsBackground = true }.Start();
            }
    }

    /// <summary>The home page, the service on, the hopper at <paramref name="level"/> tokens (counted and in the board).</summary>
    void Home(uint level = 1000)
    {
        // The board's hopper is filled first so the tokens it physically holds match the level the
        // ATM is told to count.
        Hopper(level);
        // Run on the UI thread; clears OutOfService and starts the service so a pause or stop left
        // by an earlier test does not carry over.
        f.OnUi(() => { f.Atm.OutOfService = false; f.Atm.TokenLevel.SetLevel(level); f.Atm.StartService(); });
        // Page 1 is the home page here, as PagesHelloLanguageAndIdleTimeout asserts right after
        // Home.
        Hello(1);
    }

    /// <summary>Fills the board's hopper with <paramref name="count"/> tokens, once the board has taken it.</summary>
    void Hopper(uint count)
    {
        // The board echoes the count back, e.g. count 1000 gives "count":"1000"; counting matching
        // lines before sending and waiting for the count to rise tells this fill apart from an
        // earlier one with the same number.
        string echo = "\"count\":\"" + count + "\"";
        int said = BoardSaid(echo);
        f.Board("hopper", new { count = count.ToString() });
        AtmFixture.Wait(() => BoardSaid(echo) > said);
    }

    JObject Hello(int page)
    {
        // Both indices move to the current end so replies to an earlier page cannot satisfy the
        // wait for this Hello's 500.
        mark = from = f.Page.Received.Count;
        f.Page.Hello(page);
        return Wait("500");
    }

    /// <summary>
    /// Waits up to ms for the first message of action at or after mark and fails with the action's
    /// name if none comes.
    /// </summary>
    JObject Wait(string action, int ms = 5000)
    {
        JObject m = f.Page.WaitFor(action, ms, mark);
        Assert.True(m != null, "the page got no " + action);
        // Moving mark just past the match means a second Wait for the same action returns the next
        // one; e.g. a match at index 7 leaves mark at 8.
        mark = f.Page.Received.IndexOf(m) + 1;
        return m;
    }

    /// <summary>Sends a page action; waits for the redirect to <paramref name="page"/> and the page's Hello, if given.</summary>
    void Send(string action, object fields = null, WebUI.Page page = WebUI.Page.Unknown)
    {
        // Anonymous field objects become JSON; action is set after the conversion, so it overrides
        // any field of the same name.
        var json = fields == null ? new JObject() : JObject.FromObject(fields);
        json["action"] = action;
        // Reset before sending so only replies to this action are searched.
        mark = from = f.Page.Received.Count;
        f.Page.Send(json.ToString(Newtonsoft.Json.Formatting.None));
        // With Unknown no page change is awaited and the caller waits for its own reply.
        if (page != WebUI.Page.Unknown) At(page);
    }

    void At(WebUI.Page page)
    {
        JObject m;
        // A flow can redirect through several pages, so 502 redirects are skipped until one names
        // the wanted page, compared as ints.
        do m = Wait("502"); while ((int)m["redirect_to"] != (int)page);
        // The redirected page's own Hello reply; then the ATM's view of the current page must
        // agree too.
        Wait("500");
        AtmFixture.Wait(() => f.Atm.Web.CurrentPage == page);
    }

    /// <summary>The board reads a member card on the Scan page; the page goes on to <paramref name="next"/>.</summary>
    void Card(string number, WebUI.Page next)
    {
        // Sending the read before the reader is enabled and the Scan page waits would lose it.
        AtmFixture.Wait(() => f.Atm.IO.Reader.Enabled && f.Atm.Web.ScanWaiting);
        JObject card = f.Server.Card(number);
        mark = from = f.Page.Received.Count;
        // read_data is the server's card_serno followed by last_code, so the read matches the
        // record the local server keeps for this card.
        f.Board("141", new { card_id = number, read_data = (string)card["card_serno"] + (string)card["last_code"] });
        // Unknown leaves the caller to wait for a dialog, an error or a server record instead of a
        // page.
        if (next != WebUI.Page.Unknown) At(next);
    }

    /// <summary>
    /// Searches from from rather than mark and leaves mark alone, for replies that may come before
    /// a redirect At has already consumed.
    /// </summary>
    JObject Got(string action) => f.Page.WaitFor(action, 5000, from) ?? throw new Xunit.Sdk.XunitException("the page got no " + action);

    /// <summary>
    /// The balance as held by the local server, not as shown on the page.
    /// </summary>
    int Tokens(string card) => (int)f.Server.Card(card)["token"];

    int BoardSaid(string text)
    {
        // Locked because the reader thread may be appending while the lines are counted.
        lock (board) return board.Count(l => l.Contains(text));
    }

    /// <summary>
    /// A missing key reads as 0, so a first-ever count still works as a baseline.
    /// </summary>
    static int Ini(clsIni ini, string section, string key) => ini.ReadInteger(section, key, 0);

    [Fact]
    public void PagesHelloLanguageAndIdleTimeout()
    {
        Home();
        Assert.Equal(WebUI.Page.Home, f.Atm.Web.CurrentPage);
        // A timeout of 0 only checks messages already received since the Hello.
        Assert.NotNull(f.Page.WaitFor("016", 0, from));
        Assert.NotNull(f.Page.WaitFor("593", 0, from));
        // mark - 1 is the 500 reply that Hello's Wait just consumed.
        JObject hello = f.Page.Received[mark - 1];
        Assert.Equal(1, (int)hello["data"]["language_id"]);
        Assert.Equal(0, (int)hello["data"]["status"]["server"]);
        Assert.NotNull(hello["data"]["media"]);

        // A one-second idle limit makes the Scan page time out fast; code 5 follows, then the
        // return home, and the finally restores 300 so later tests do not time out.
        f.Atm.Web.IdleSec = 1;
        try
        {
            Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
            Assert.Equal(5, (int)Wait(AtmAction.ShowError)["code"]);
            At(WebUI.Page.Home);
        }
        finally { f.Atm.Web.IdleSec = 300; }

        Send(AtmAction.SelectLanguage, new { language_id = 2 });
        Assert.NotNull(Wait(AtmAction.SelectLanguage)["data"]["media"]);
        Assert.Equal(2, f.Atm.Language.id);
        // Set back to language 1 so later tests see the language the first Hello reported.
        Send(AtmAction.SelectLanguage, new { language_id = 1 });

        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled && f.Atm.IO.CoinIN.Enabled);
        Assert.NotNull(f.Page.WaitFor("510", 0, from));
    }

    [Fact]
    public void BuyTokensWithABill()
    {
        Home();
        // Baselines, since the shared fixture has already counted bills and tokens from earlier
        // tests.
        int bills = Ini(f.Atm.EODini, "BILLS", "100"), shift = Ini(f.Atm.ShiftIni, "BILLS", "TOTAL"), dispensed = Ini(f.Atm.StatisticsIni, "TOKENS", "DISPENSED");
        int harvest = Ini(Harvest.BillIni, "BILLS", "TOTAL");
        int orders = f.Server.ReceivedOf("006").Count, temp = Orders(f.Atm.Upload.TEMP).Length;
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        f.Board("101", new { value = "100" });
        JObject sent = Wait(AtmAction.TokenSent);
        while (!(bool)sent["data"]["completed"]) sent = Wait(AtmAction.TokenSent);
        // At this rate a 100 bill buys 10 tokens.
        Assert.Equal(new[] { 100, 10 }, new[] { (int)sent["data"]["amount"], (int)sent["data"]["token"] });
        AtmFixture.Wait(() => Orders(f.Atm.Upload.TEMP).Length == temp + 1);
        // The lexically greatest file name is taken as the new order; its created_at then picks
        // the matching upload among those received after the baseline.
        var order = JObject.Parse(File.ReadAllText(Orders(f.Atm.Upload.TEMP).Max()));
        Assert.Equal(new[] { 100, 10, 0 }, new[] { (int)order["cash"], (int)order["sent"], (int)order["unsent"] });
        JObject upload = f.Server.ReceivedOf("006").Skip(orders).First(o => (string)o["data"]["created_at"] == (string)order["created_at"]);
        Assert.Equal(100, (int)upload["data"]["sale_total"]);
        Assert.StartsWith("S", (string)order["sale_number"]);
        Assert.Equal(bills + 1, Ini(f.Atm.EODini, "BILLS", "100"));
        Assert.Equal(shift + 100, Ini(f.Atm.ShiftIni, "BILLS", "TOTAL"));
        Assert.Equal(harvest + 100, Ini(Harvest.BillIni, "BILLS", "TOTAL"));
        Assert.Equal(dispensed + 10, Ini(f.Atm.StatisticsIni, "TOKENS", "DISPENSED"));
        // Home set the level to 1000, so 10 dispensed leaves 990.
        Assert.Equal(990u, f.Atm.TokenLevel.Value);
    }

    /// <summary>
    /// Every file under the log's folder, searched recursively, so counts cover its subfolders.
    /// </summary>
    static string[] Orders(Token.Log log) => Directory.GetFiles(log.Folder, "*", SearchOption.AllDirectories);

    [Fact]
    public void CardScanIsWrittenBackToTheServer()
    {
        Home();
        // Baselines: server write records and board lines for this card's write.
        int writes = f.Server.ReceivedOf("529").Count, said = BoardSaid("writeCardData(04A1B2C3");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.CheckCard);
        Assert.Equal(Tokens("04A1B2C3"), (int)Got("520")["data"]["token"]);
        // Exactly one board write per scan of this card.
        Assert.Equal(said + 1, BoardSaid("writeCardData(04A1B2C3"));
        JObject write = f.Server.ReceivedOf("529")[writes];
        Assert.Equal(new[] { "04A1B2C3", "2" }, new[] { (string)write["data"]["card_number"], (string)write["data"]["write_status"] });
        int written = f.Server.ReceivedOf("529").Count;
        // mark is reset to from next, so Wait can find the 530 anywhere after the scan.
        f.Board("142"); // a late write reply on the CheckCard page: no card was written there
        mark = from;
        f.Board("143");
        // The page is told the write failed, and no write record reaches the server for it.
        Assert.False((bool)Wait("530")["success"]);
        Assert.Equal(written, f.Server.ReceivedOf("529").Count);
        f.Board("next_write", new { write_check_failed = "true" }); // the next write fails the board's check
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
        // Unknown because the test then waits for the server's write record rather than a page.
        Card("04A1B2C3", WebUI.Page.Unknown);
        AtmFixture.Wait(() => f.Server.ReceivedOf("529").Count > written);
        // With the board's check failed, the status sent is "1" rather than the "2" of the earlier
        // write.
        Assert.Equal("1", (string)f.Server.ReceivedOf("529").Last()["data"]["write_status"]);
    }

    [Fact]
    public void TopUpACardWithCash()
    {
        Home();
        int before = Tokens("04D4E5F6");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.TopUp }, WebUI.Page.StorageType);
        Send(AtmAction.SelectStorage, new { storage_type = (int)WebUI.Storage.Cash }, WebUI.Page.Scan);
        Card("04D4E5F6", WebUI.Page.CashToCard);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        // Reset just before the bill so the coming redirect and reply are searched from here.
        mark = from = f.Page.Received.Count;
        f.Board("101", new { value = "100" });
        At(WebUI.Page.CardBlance);
        // By the expected numbers, 100 in cash puts 11 tokens on a card, against the 10 a bill
        // buys at BuyToken.
        Assert.Equal(before + 11, (int)Got(AtmAction.TopUpResult)["data"]["token"]);
        Assert.Equal(before + 11, Tokens("04D4E5F6"));
        Assert.Equal(100, (int)f.Server.ReceivedOf("523").Last()["data"]["payments"][0]["amount"]);
    }

    [Fact]
    public void TopUpACardWithTokens()
    {
        Home();
        int before = Tokens("04D4E5F6"), topup = Ini(f.Atm.ShiftIni, "TOKENS", "TOPUP");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.TopUp }, WebUI.Page.StorageType);
        Send(AtmAction.SelectStorage, new { storage_type = (int)WebUI.Storage.Token }, WebUI.Page.Scan);
        Card("04D4E5F6", WebUI.Page.TokenToCard);
        AtmFixture.Wait(() => f.Atm.IO.TokenIN.Enabled);
        mark = from = f.Page.Received.Count;
        // Three token inputs; in_token is then awaited until it reaches 3, since it can rise one
        // step at a time.
        for (int i = 0; i < 3; i++) f.Board("120");
        while ((int)Wait(AtmAction.ShowTokenToCard)["data"]["in_token"] < 3) { }
        // The ATM keeps the tokens taken in within TokenIN.txt until they are put on the card.
        AtmFixture.Wait(() => File.ReadAllText("Token/TokenIN.txt").Contains("\"TokenIN\": 3"));
        Send(AtmAction.TokenToCard, null, WebUI.Page.CardBlance);
        Assert.Equal(before + 3, (int)Got("523")["data"]["token"]);
        Assert.Equal(before + 3, Tokens("04D4E5F6"));
        Assert.Equal(topup + 3, Ini(f.Atm.ShiftIni, "TOKENS", "TOPUP"));
        // Tokens put in raise the counted level: 1000 + 3 = 1003.
        Assert.Equal(1003u, f.Atm.TokenLevel.Value);
        Assert.False(File.Exists("Token/TokenIN.txt"));

        // a top-up over the card's maximum is refused and not counted; its retry back home counts once
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.TopUp }, WebUI.Page.StorageType);
        Send(AtmAction.SelectStorage, new { storage_type = (int)WebUI.Storage.Token }, WebUI.Page.Scan);
        Card("04D4E5F6", WebUI.Page.TokenToCard);
        AtmFixture.Wait(() => f.Atm.IO.TokenIN.Enabled);
        JToken card = f.Server.Data["cards"].First(x => (string)x["card_number"] == "04D4E5F6");
        int maximum = (int)card["token_maximum"];
        try
        {
            // Setting the maximum to the current balance makes any top-up exceed it; locked
            // because the server serves Data from another thread.
            lock (f.Server.Data) card["token_maximum"] = card["token"];
            mark = from = f.Page.Received.Count;
            f.Board("120");
            Wait(AtmAction.ShowTokenToCard);
            AtmFixture.Wait(() => File.Exists("Token/TokenIN.txt"));
            Send(AtmAction.TokenToCard);
            Assert.Equal(7, (int)Wait(AtmAction.ShowError)["code"]);
            // The refused top-up leaves the shift's TOPUP count unchanged.
            Assert.Equal(topup + 3, Ini(f.Atm.ShiftIni, "TOKENS", "TOPUP"));
        }
        finally { lock (f.Server.Data) card["token_maximum"] = maximum; }
        Home();
        AtmFixture.Wait(() => !File.Exists("Token/TokenIN.txt"));
        // Going home retries the single token held in TokenIN.txt, so TOPUP rises by 3 + 1 = 4 in
        // total.
        Assert.Equal(topup + 4, Ini(f.Atm.ShiftIni, "TOKENS", "TOPUP"));
    }

    [Fact]
    public void PickUpTokensFromACard()
    {
        Home();
        int before = Tokens("04A1B2C3");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.PickUp }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.CardPickUp);
        JObject balance = Got(AtmAction.SetToken);
        // Home set the hopper to 1000, the figure max_pick is expected to equal here.
        Assert.Equal(new[] { before, 1000 }, new[] { (int)balance["data"]["token"], (int)balance["data"]["max_pick"] });
        Send(AtmAction.SetToken, new { data = new { token = 5 } }, WebUI.Page.PickUpResult);
        Assert.Equal(5, (int)f.Server.ReceivedOf("526").Last()["data"]["token"]);
        Assert.Equal(before - 5, Tokens("04A1B2C3"));
        // 5 tokens picked up leave 1000 - 5 = 995.
        Assert.Equal(995u, f.Atm.TokenLevel.Value);
    }

    [Fact]
    public void GiveTokensCardToCard()
    {
        Home();
        int giver = Tokens("04A1B2C3"), receiver = Tokens("04D4E5F6");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.GiveToken }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.ScanReceiveCard);
        Card("04D4E5F6", WebUI.Page.CardGiveToken);
        // The give amount goes with this action; the server then moves 4 tokens from giver to
        // receiver.
        Send(AtmAction.CashToCardCheckIdentity, new { token = 4 }, WebUI.Page.CardGiveTokenDone);
        Assert.True((bool)Got("518")["success"]);
        Assert.Equal(new[] { giver - 4, receiver + 4 }, new[] { Tokens("04A1B2C3"), Tokens("04D4E5F6") });
    }

    [Fact]
    public void CheckACard()
    {
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
        Card("04778899", WebUI.Page.CheckCard);
        Send(AtmAction.PickUpCheckIdentity);
        JObject info = Wait("521");
        // This card holds 450 tokens in the server data, as PickUpAboveTheHopperOrTheCardIsRefused
        // also expects.
        Assert.Equal(new[] { "04778899", "450" }, new[] { (string)info["data"]["card_number"], (string)info["data"]["token"] });
        Assert.Equal("logs", (string)f.Server.ReceivedOf("521").Last()["data"]["transaction_type"]);
    }

    [Fact]
    public void ExchangePointsForTokens()
    {
        Home();
        int points = (int)f.Server.Card("04A1B2C3")["point"];
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.ProductExchange }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.ProductExchange);
        Send(AtmAction.GetProductRule);
        JObject rule = (JObject)Wait(AtmAction.GetProductRule)["data"]["exchanges"][0];
        Send(AtmAction.ProductExchange, new { data = new { exchange = rule } }, WebUI.Page.ProductExchangeResult);
        // The first exchange rule costs 50 points and dispenses 5 tokens, leaving 995.
        Assert.Equal(points - 50, (int)f.Server.Card("04A1B2C3")["point"]);
        Assert.Equal(995u, f.Atm.TokenLevel.Value);
    }

    [Fact]
    public void AnExchangeQueuedWhileOneIsDispensedIsFiledToo()
    {
        Home();
        lock (f.Server.Data)
        {
            JToken card = f.Server.Data["cards"].First(x => (string)x["card_number"] == "04A1B2C3");
            // Locked because the server thread reads Data; 100 extra points cover two exchanges.
            card["point"] = (int)card["point"] + 100; // two exchanges of 50
        }
        int used = Orders(f.Atm.Exchange.ProductsUsed).Length, waiting = Orders(f.Atm.Exchange.OrderLog).Length;
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.ProductExchange }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.ProductExchange);
        Send(AtmAction.GetProductRule);
        JObject rule = (JObject)Wait(AtmAction.GetProductRule)["data"]["exchanges"][0];
        // Sent without waiting for a page, so the second exchange arrives while the first is still
        // being dispensed.
        Send(AtmAction.ProductExchange, new { data = new { exchange = rule } });
        Send(AtmAction.ProductExchange, new { data = new { exchange = rule } }, WebUI.Page.ProductExchangeResult); // queued behind the first
        // Two exchanges of 5 tokens: 1000 - 10 = 990, and two files in ProductsUsed.
        AtmFixture.Wait(() => f.Atm.TokenLevel.Value == 990u && Orders(f.Atm.Exchange.ProductsUsed).Length == used + 2);
        // Nothing is left waiting in the order log once both are filed.
        Assert.Equal(waiting, Orders(f.Atm.Exchange.OrderLog).Length);
    }

    [Fact]
    public void PromoDepositsUpToTheTargetBecomeOneExchange()
    {
        // A static switch, so the finally turns it off and replaces the ATM's promo with a fresh
        // Promo(0) to keep the accumulated cash from reaching other tests.
        Token.Promo.Enabled = true;
        try
        {
            Home();
            Send(AtmAction.GetPromo);
            Assert.Equal(1, (int)Wait(AtmAction.GetPromo)["data"]["promo"]);
            Send(AtmAction.CheckCanGetPromo, null, WebUI.Page.Promo);
            Assert.True((bool)Got(AtmAction.CheckCanGetPromo)["success"]);
            AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
            int orders = f.Server.ReceivedOf("006").Count;
            for (int i = 1; i <= 3; i++)
            {
                f.Board("101", new { value = "100" });
                // PromoAmount may arrive more than once per bill, so it is read until it reaches
                // 100, 200, then 300.
                while ((int)Wait(AtmAction.PromoAmount)["data"]["amount"] < 100 * i) { }
            }
            JObject sent = Wait(AtmAction.TokenSent, 10000);
            while (!(bool)sent["data"]["completed"]) sent = Wait(AtmAction.TokenSent);
            // Reaching the 300 target gives 35 tokens, against 30 at the plain 10-per-100 rate.
            Assert.Equal(new[] { 300, 35 }, new[] { (int)sent["data"]["amount"], (int)sent["data"]["token"] });
            // The three bills are uploaded as one order with cash 300.
            Assert.Contains(f.Server.ReceivedOf("006").Skip(orders), o => (int)o["data"]["cash"] == 300);
            At(WebUI.Page.Home);
        }
        finally { Token.Promo.Enabled = false; f.Atm.Promo = new Token.Promo(0); }
    }

    [Fact]
    public void PromoAmountIsShownRestoredAndAvailedOnOK()
    {
        Token.Promo.Enabled = true;
        try
        {
            Home();
            Send(AtmAction.CheckCanGetPromo, null, WebUI.Page.Promo);
            AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
            f.Board("101", new { value = "100" });
            Assert.Equal(100, (int)Wait(AtmAction.PromoAmount)["data"]["amount"]);
            mark = from = f.Page.Received.Count;
            // Loaded on the UI thread from the promo file, the accumulation already holds the 100
            // deposited.
            f.OnUi(() => Assert.Equal(100u, Token.Promo.Load().CashAccumulation)); // Promo.txt, as at start
            // Waits for the redirect back to the Promo page and its Hello.
            At(WebUI.Page.Promo);
            for (int i = 0; i < 2; i++) Assert.Equal(100, (int)Wait(AtmAction.PromoAmount)["data"]["amount"]); // kept up while on the page
            Config.IOBoard.Currency.Set("NT"); // no such currency: the default is used and written back
            Send(AtmAction.UpdateCurrency);
            Assert.Contains("100", (string)Wait(AtmAction.ShowDialog)["data"]["text"]);
            // The unknown currency was replaced by this default and saved.
            Assert.Equal("TRY_2005", Config.IOBoard.Currency.Get());
            Send(AtmAction.DialogOnClick, new { data = new { click = (int)WebUI.DialogButton.OK } });
            JObject sent = Wait(AtmAction.TokenSent);
            while (!(bool)sent["data"]["completed"]) sent = Wait(AtmAction.TokenSent);
            Assert.Equal(new[] { 100, 10 }, new[] { (int)sent["data"]["amount"], (int)sent["data"]["token"] });
            mark = from; // the redirect may come before the last 511
            At(WebUI.Page.Home);
        }
        finally { Token.Promo.Enabled = false; f.Atm.Promo = new Token.Promo(0); }
    }

    [Fact]
    public void APromoReachedWithAMemberCardTopsItUpAndEndsAtHome()
    {
        Token.Promo.Enabled = true;
        try
        {
            Home();
            Hello((int)WebUI.Page.BuyToken); // the walk-in rates, with the promo's 300
            int before = Tokens("04A1B2C3");
            Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
            Card("04A1B2C3", WebUI.Page.CheckCard);
            Send(AtmAction.CheckCanGetPromo, null, WebUI.Page.Promo);
            AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
            for (int i = 1; i <= 3; i++)
            {
                f.Board("101", new { value = "100" });
                while ((int)Wait(AtmAction.PromoAmount)["data"]["amount"] < 100 * i) { }
            }
            // With a member card the 35 tokens go onto the card, so its balance rises before the
            // page returns home.
            AtmFixture.Wait(() => Tokens("04A1B2C3") == before + 35);
            At(WebUI.Page.Home);
            JObject sent = Wait(AtmAction.TokenSent, 12000);
            Assert.True((bool)sent["data"]["completed"]);
            Assert.Equal(new[] { 300, 35 }, new[] { (int)sent["data"]["amount"], (int)sent["data"]["token"] });
        }
        finally { Token.Promo.Enabled = false; f.Atm.Promo = new Token.Promo(0); }
    }

    [Fact]
    public void NotesOutsideTheRatesOrThePromoAreRefused()
    {
        Home();
        // Baseline: a refused note must not change the bill total.
        int bills = Ini(f.Atm.EODini, "BILLS", "TOTAL");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        // 200 is refused at the BuyToken page's rates; 500 is refused there even with the promo
        // enabled.
        Refused("200");
        Token.Promo.Enabled = true;
        try
        {
            Refused("500");
            Hello(1);
            Send(AtmAction.CheckCanGetPromo, null, WebUI.Page.Promo);
            // On the Promo page 1000 and 500 are refused as well.
            Refused("1000");
            Refused("500");
            Send(AtmAction.CashbackClick);
            Assert.True((bool)Wait(AtmAction.CashbackClick)["success"]);
            // Cash back on the Promo page cancels the promo.
            Assert.True(f.Atm.Promo.Canceled);
        }
        finally { Token.Promo.Enabled = false; f.Atm.Promo = new Token.Promo(0); }
        Assert.Equal(bills, Ini(f.Atm.EODini, "BILLS", "TOTAL"));
    }

    void Refused(string note)
    {
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        // Counts board lines with this action before the note, then waits for exactly one more as
        // the sign that the note was refused.
        int refused = BoardSaid("\"action\":\"103\"");
        f.Board("101", new { value = note });
        AtmFixture.Wait(() => BoardSaid("\"action\":\"103\"") == refused + 1);
    }

    [Fact]
    public void ShortDispenseCallsTheAttendantAndKeepsTheOrder()
    {
        Home();
        // The board's hopper holds only 2 tokens, while the ATM still counts 1000 from Home.
        Hopper(2);
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        int errors = Orders(f.Atm.Exchange.ErrorLog).Length;
        f.Board("101", new { value = "100" });
        // A short dispense files the order in the error log; the lexically greatest name is taken
        // as the new one.
        AtmFixture.Wait(() => Orders(f.Atm.Exchange.ErrorLog).Length > errors);
        string file = Orders(f.Atm.Exchange.ErrorLog).Max();
        try
        {
            JObject order = JObject.Parse(File.ReadAllText(file));
            // Of the 10 tokens due, 2 were sent and 8 are owed.
            Assert.Equal(new[] { 2, 8 }, new[] { (int)order["sent"], (int)order["unsent"] });
            AtmFixture.Wait(() => Pause.MessageList.Contains("Tokens short. Please call the attendant.") && !f.Atm.TokenOnSale); // JAM
            Assert.True(f.Atm.Paused);
            // Only the 2 sent are deducted: 1000 - 2 = 998.
            Assert.Equal(998u, f.Atm.TokenLevel.Value);
        }
        finally
        {
            // Refilled first so the makeup can dispense the 8 owed.
            Hopper(1000);
            f.OnUi(() => f.Atm.TokenMakeUp(file)); // the staff's makeup (J25) of the rest
            // The makeup removes the error file and sales resume.
            AtmFixture.Wait(() => !File.Exists(file) && f.Atm.TokenOnSale);
        }
        Home();
        // Home again clears the pause.
        Assert.False(f.Atm.Paused);
    }

    [Fact]
    public void PickUpAboveTheHopperOrTheCardIsRefused()
    {
        int pickups = f.Server.ReceivedOf("526").Count;
        // Each case is hopper level, tokens asked and error expected: 420 asked from a hopper of
        // 400 gives 10, and 460 asked from this card's 450 gives 11.
        foreach (var (level, token, error) in new[] { (400u, 420, 10), (1000u, 460, 11) })
        {
            Home(level);
            Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.PickUp }, WebUI.Page.Scan);
            Card("04778899", WebUI.Page.CardPickUp);
            Send(AtmAction.SetToken, new { data = new { token } });
            Assert.Equal(error, (int)Wait(AtmAction.ShowError)["code"]);
            Assert.False((bool)Wait(AtmAction.SetToken)["success"]);
        }
        // Neither refusal sends a pick-up to the server, so the card keeps its 450.
        Assert.Equal(pickups, f.Server.ReceivedOf("526").Count);
        Assert.Equal(450, Tokens("04778899"));
    }

    [Fact]
    public void TheGiversCardIsRefusedAsReceiver()
    {
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.GiveToken }, WebUI.Page.Scan);
        Card("04A1B2C3", WebUI.Page.ScanReceiveCard);
        // Baseline of card queries, to show the repeated card is refused without asking the
        // server.
        int scans = f.Server.ReceivedOf("520").Count;
        Card("04A1B2C3", WebUI.Page.Unknown);
        Assert.Equal("This is the giver's card. Please scan another card.", (string)Wait(AtmAction.ShowDialog)["data"]["text"]);
        Assert.Equal(scans, f.Server.ReceivedOf("520").Count);
        // The page stays waiting for a different receiver.
        Assert.Equal(WebUI.Page.ScanReceiveCard, f.Atm.Web.CurrentPage);
    }

    [Fact]
    public void QueriesAreRefusedWhenNotLoggedIn()
    {
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.Check }, WebUI.Page.Scan);
        Reply login = f.Atm.Login;
        // An empty Reply stands for the ATM not being logged in; the finally puts the real login
        // back.
        f.Atm.Login = new Reply();
        try
        {
            int scans = f.Server.ReceivedOf("520").Count;
            Card("04A1B2C3", WebUI.Page.Unknown);
            JObject reply = Wait("520");
            Assert.False((bool)reply["success"]);
            Assert.Equal("ATM is Not Logged Into Local Server.", (string)reply["message"]);
            // The query is refused locally and never reaches the server.
            Assert.Equal(scans, f.Server.ReceivedOf("520").Count);
        }
        finally { f.Atm.Login = login; }
    }

    [Fact]
    public void TokensInAreSentBackOnCancelOrToppedUpAfterwards()
    {
        int before = Tokens("04D4E5F6");
        // The first pass (cancel 1) returns the two tokens; the second (cancel 0) leaves them in
        // TokenIN.txt.
        for (int cancel = 1; cancel >= 0; cancel--)
        {
            Home();
            Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.TopUp }, WebUI.Page.StorageType);
            Send(AtmAction.SelectStorage, new { storage_type = (int)WebUI.Storage.Token }, WebUI.Page.Scan);
            Card("04D4E5F6", WebUI.Page.TokenToCard);
            AtmFixture.Wait(() => f.Atm.IO.TokenIN.Enabled);
            f.Board("120");
            f.Board("120");
            AtmFixture.Wait(() => File.Exists("Token/TokenIN.txt") && File.ReadAllText("Token/TokenIN.txt").Contains("\"TokenIN\": 2"));
            if (cancel == 1)
            {
                Send(AtmAction.GiveTokenCheckIdentity);
                // out_token may rise one step at a time until both tokens are returned.
                while ((int)Wait(AtmAction.ShowTokenToCard)["data"]["out_token"] < 2) { }
                AtmFixture.Wait(() => f.Atm.TokenIN == 0 && f.Atm.CurrentSending.Status == Token.Sending.Step.Done);
                // Two in and two returned leave the level at 1000.
                Assert.Equal(1000u, f.Atm.TokenLevel.Value);
            }
        }
        Hello(1); // home with tokens in: TokenIN.txt tops the card up on Reset
        // Searches again from the Hello, since the redirect to CardBlance may come before the 500
        // that Hello already consumed.
        mark = from;
        At(WebUI.Page.CardBlance);
        // Only the second pass's two tokens reach the card.
        Assert.Equal(before + 2, Tokens("04D4E5F6"));
        Assert.False(File.Exists("Token/TokenIN.txt"));
    }

    [Fact]
    public void DialogClicksAndCashBack()
    {
        Home();
        int coins = Ini(f.Atm.EODini, "COINS", "TOTAL");
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        // With nothing inserted, cash back succeeds and turns both acceptors off.
        Send(AtmAction.CashbackClick);
        Assert.True((bool)Wait(AtmAction.CashbackClick)["success"]);
        Assert.False(f.Atm.IO.NoteIN.Enabled || f.Atm.IO.CoinIN.Enabled);
        Hello((int)WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        Send(AtmAction.CashbackClick);
        // The pause lets the coin arrive after the cash-back request is under way.
        Thread.Sleep(150);
        f.Board("110", new { value = "50" });
        // Money arriving during cash back makes it fail; the note acceptor stays on and the 50
        // coin is counted.
        Assert.False((bool)Wait(AtmAction.CashbackClick)["success"]);
        Assert.True(f.Atm.IO.NoteIN.Enabled);
        Assert.Equal(coins + 50, Ini(f.Atm.EODini, "COINS", "TOTAL"));
        Hello((int)WebUI.Page.TokenToCard);
        // Cancel in a dialog on TokenToCard and OK on BuyToken both end on Home.
        Send(AtmAction.DialogOnClick, new { data = new { click = (int)WebUI.DialogButton.Cancel } }, WebUI.Page.Home);
        Hello((int)WebUI.Page.BuyToken);
        Send(AtmAction.DialogOnClick, new { data = new { click = (int)WebUI.DialogButton.OK } }, WebUI.Page.Home);
    }

    [Fact]
    public void ABillWithAGamePlaysTheLuckyGame()
    {
        Home();
        Send(AtmAction.HomeClick, new { function = (int)WebUI.Button.BuyToken }, WebUI.Page.BuyToken);
        AtmFixture.Wait(() => f.Atm.IO.NoteIN.Enabled);
        mark = from = f.Page.Received.Count;
        // A 1000 bill leads to the Game page before its tokens are dispensed.
        f.Board("101", new { value = "1000" });
        At(WebUI.Page.Game);
        // The expected level after the game's prize.
        uint level = 1000 - Play(3);
        Send(AtmAction.GameOver, null, WebUI.Page.BuyToken);
        // Back on BuyToken the bill's 120 tokens are dispensed after the prize; dispensing that
        // many may take up to 15 s.
        AtmFixture.Wait(() => f.Atm.TokenLevel.Value == level - 120, 15000);
    }

    [Fact]
    public void AnExtraTokenGameStartedByStaff()
    {
        Home();
        mark = from = f.Page.Received.Count;
        // Run on the UI thread: the staff form is shown and its Start button clicked.
        f.OnUi(() => { f.Atm.ExtraGiftForm.Show(); f.Atm.ExtraGiftForm.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == "Start").PerformClick(); });
        At(WebUI.Page.Game);
        Assert.False(f.Atm.ExtraGiftForm.Visible);
        Play(2);
        // The staff-started game sends raffle 2 to the server.
        Assert.Equal(2, (int)f.Server.ReceivedOf("531").Last()["data"]["raffle_id"]);
        Send(AtmAction.GameOver, null, WebUI.Page.Home);
    }

    /// <summary>One play of the game page: the gift list, a draw, the gift shown; returns the tokens it dispensed.</summary>
    uint Play(int gifts)
    {
        Send(AtmAction.GetGiftList);
        JObject list = Wait(AtmAction.GetGiftList);
        // One play is allowed and the list must have the expected number of gifts.
        Assert.Equal(new[] { 1, gifts }, new[] { (int)list["data"]["game_times"], list["data"]["gifts"].Count() });
        Send(AtmAction.GetGift);
        JObject gift = Wait(AtmAction.GetGift);
        // The single play is used, so none is left.
        Assert.Equal(0, (int)gift["data"]["left"]);
        // The level expected once the prize is dispensed, taken before ShowGift starts it.
        uint prize = (uint)gift["data"]["token"], level = f.Atm.TokenLevel.Value - prize;
        Send(AtmAction.ShowGift);
        Assert.True((bool)Wait(AtmAction.ShowGift)["success"]);
        // Showing the gift confirms the server's draw.
        Assert.NotNull(f.Server.Draws.Last()["confirm_at"]);
        // The prize counts as dispensed only once the level drops and the sending is Done.
        AtmFixture.Wait(() => f.Atm.TokenLevel.Value == level && f.Atm.CurrentSending.Status == Token.Sending.Step.Done);
        return prize;
    }
}
