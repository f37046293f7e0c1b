// Stands in for the store's local server: TCP on loopback, one JSON message a line each way. It answers
// the actions the ATM sends from its data file (staff, shifts, products, rules, raffles, media, member
// cards) and keeps card balances, orders, gifts drawn, shift/EOD reports and prints in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peers
{
    public class LocalServer
    {
        class Client
        {
            public TcpClient Tcp;
            public StreamWriter Writer;
            public bool Async;
        }

        static readonly string[] Kinds = { "token", "point", "lucky_draw", "game" };
        public int Port { get; }
        public string DataFile { get; }
        public JObject Data { get; }
        public string SavePath { get; set; }
        public bool LoginSuccess { get; set; } = true;
        public int LoginCode { get; set; }
        public Action<string> Log { get; set; }
        public List<JObject> Received { get; } = new List<JObject>();
        public List<JObject> Orders { get; } = new List<JObject>();
        public List<JObject> Draws { get; } = new List<JObject>();
        public List<JObject> Reports { get; } = new List<JObject>();
        public List<string> Prints { get; } = new List<string>();
        readonly List<Client> clients = new List<Client>();
        readonly Dictionary<string, string> locks = new Dictionary<string, string>();
        readonly Random random = new Random();
        TcpListener listener;
        int seq;

        public LocalServer(string dataFile = null, int port = 5000)
        {
            DataFile = dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localserver.json");
            Data = JObject.Parse(File.ReadAllText(DataFile));
            Port = port;
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Tcp.Close());
                clients.Clear();
            }
        }

        public List<JObject> ReceivedOf(string action)
        {
            lock (Data)
            {
                return Received.Where(x => (string)x["action"] == action).ToList();
            }
        }

        public JObject Card(string number)
        {
            lock (Data)
            {
                return (JObject)Data["cards"].FirstOrDefault(x => (string)x["card_number"] == number)?.DeepClone();
            }
        }

        public int Push003(string branchId, string branchName)
        {
            lock (Data)
            {
                Data["branch"] = new JObject { ["id"] = branchId, ["name"] = branchName };
            }
            return Push(new JObject { ["action"] = "003", ["data"] = new JObject { ["branch_id"] = branchId, ["branch_name"] = branchName } });
        }

        public int Push009(string message)
        {
            JToken m = message.TrimStart().StartsWith("{") ? JObject.Parse(message) : (JToken)message;
            return Push(Reply("009", true, 0, "OK", new JObject { ["message"] = m }));
        }

        public int Push(JObject message)
        {
            List<Client> list;
            lock (clients)
            {
                list = clients.Where(c => c.Async).ToList();
            }
            list.ForEach(c => Send(c, message));
            return list.Count;
        }

        void Accept()
        {
            while (true)
            {
                Client c;
                try
                {
                    var tcp = listener.AcceptTcpClient();
                    c = new Client { Tcp = tcp, Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                }
                catch
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(c);
                }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(Client c)
        {
            try
            {
                var reader = new StreamReader(c.Tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    Log?.Invoke("<< " + line);
                    JObject reply;
                    lock (Data)
                    {
                        try
                        {
                            var request = JObject.Parse(line);
                            Received.Add(request);
                            reply = Answer(request, c);
                        }
                        catch (Exception ex)
                        {
                            reply = Fail(null, 99, ex.Message);
                        }
                    }
                    Send(c, reply);
                }
            }
            catch
            {
            }
            lock (clients)
            {
                clients.Remove(c);
            }
            c.Tcp.Close();
        }

        void Send(Client c, JObject message)
        {
            var text = message.ToString(Formatting.None);
            Log?.Invoke(">> " + text);
            lock (c.Writer)
            {
                c.Writer.WriteLine(text);
            }
        }

        JObject Answer(JObject q, Client c)
        {
            var a = (string)q["action"];
            var d = q["data"] as JObject ?? new JObject();
            var uuid = (string)q["client_uuid"] ?? "";
            var card = CardOf(d);
            var r = new JObject();
            int n;
            switch (a)
            {
                case "004":
                    c.Async = true;
                    r["branch_id"] = Data["branch"]["id"];
                    r["branch_name"] = Data["branch"]["name"];
                    return Reply(a, LoginSuccess, LoginCode, LoginCode == 0 ? "Logged in." : "Waiting for activation.", r);
                case "005":
                case "9001":
                    c.Async = true;
                    return Ok(a, r);
                case "006":
                    if (!(d["payments"] is JArray paid) || paid.Count == 0) return Fail(a, 1, "No payments.");
                    return Ok(a, Sale(d));
                case "011":
                    var by = (string)d["login_by"] == "2" ? "card_number" : "account";
                    var staff = Data["staff"].FirstOrDefault(x => (string)d[by] != null && (string)x[by] == (string)d[by]
                        && (by == "card_number" || string.Equals((string)x["password"], (string)d["password"], StringComparison.OrdinalIgnoreCase)));
                    if (staff == null) return Fail(a, 1, "Wrong account or password.");
                    return Ok(a, new JObject { ["id"] = staff["id"], ["account"] = staff["account"], ["name"] = staff["name"] });
                case "013":
                    return Ok(a, new JObject { ["users"] = Data["staff"] });
                case "014":
                    return Ok(a, new JObject { ["shifts"] = Data["shifts"] });
                case "016":
                    return Ok(a, new JObject { ["languages"] = Data["languages"] });
                case "043":
                    return Ok(a, Languages("media", "media"));
                case "409":
                    return Ok(a, new JObject { ["card_levels"] = Data["card_levels"] });
                case "509":
                    return Ok(a, new JObject { ["types"] = new JArray(new JObject { ["product"] = Data["products"] }) });
                case "510":
                    return Ok(a, Languages("exchanges", "exchanges"));
                case "530":
                    return Ok(a, Languages("raffles", "raffles"));
                case "580":
                    return Ok(a, Languages("exchanges", "product_rules"));
                case "518":
                    var giver = CardOf(d["giver"] as JObject);
                    var receiver = CardOf(d["receiver"] as JObject);
                    n = (int?)d["giver"]?["out_token"] ?? 0;
                    if (giver == null || receiver == null || giver == receiver) return Fail(a, 1, "Card not found.");
                    if (n <= 0 || (int)giver["token"] < n) return Fail(a, 2, "Not enough tokens.");
                    if ((int)receiver["token"] + n > (int)receiver["token_maximum"]) return Fail(a, 3, "Over the card's maximum.");
                    Add(giver, "token", -n);
                    Add(receiver, "token", n);
                    Save();
                    return Ok(a, Tx(new JObject { ["giver"] = giver.DeepClone(), ["receiver"] = receiver.DeepClone() }));
                case "520":
                    if (card == null) return Fail(a, 1, "Card not found.");
                    var number = (string)card["card_number"];
                    if (locks.TryGetValue(number, out var owner) && owner != uuid) return Fail(a, 2, "Card is in use.");
                    if ((int?)d["card_lock"] == 1) locks[number] = uuid;
                    card["last_code"] = (Convert.ToUInt64((string)card["last_code"], 16) + 1).ToString("X16");
                    Save();
                    r = (JObject)card.DeepClone();
                    r["card_scan_log_id"] = ++seq;
                    return Ok(a, r);
                case "521":
                    if (card == null) return Fail(a, 1, "Card not found.");
                    r = (JObject)card.DeepClone();
                    foreach (var k in new[] { "transaction_id", "transaction_number", "transaction_log_id" }) r[k] = d[k];
                    return Ok(a, r);
                case "523":
                    if (card == null) return Fail(a, 1, "Card not found.");
                    if ((int)card["token"] + ((int?)d["token"] ?? 0) > (int)card["token_maximum"]) return Fail(a, 3, "Over the card's maximum.");
                    foreach (var k in Kinds) Add(card, k, (int?)d[k] ?? 0);
                    r = (JObject)card.DeepClone();
                    if (d["payments"] is JArray p && p.Count > 0) r.Merge(Sale(d));
                    Save();
                    return Ok(a, Tx(r));
                case "524":
                    foreach (var k in locks.Where(x => x.Value == uuid).Select(x => x.Key).ToList()) locks.Remove(k);
                    return Ok(a, r);
                case "526":
                    n = (int?)d["token"] ?? 0;
                    if (card == null) return Fail(a, 1, "Card not found.");
                    if ((int)card["token"] < n) return Fail(a, 2, "Not enough tokens.");
                    Add(card, "token", -n);
                    Save();
                    return Ok(a, Tx((JObject)card.DeepClone()));
                case "529":
                    if (card == null) return Fail(a, 1, "Card not found.");
                    if ((int?)d["write_status"] != 2) return Fail(a, 2, "Card write failed.");
                    return Ok(a, (JObject)card.DeepClone());
                case "531":
                    return Draw(a, d, card);
                case "532":
                    var draw = Draws.FirstOrDefault(x => (string)x["serial_number"] == (string)d["serial_number"]);
                    if (draw == null) return Fail(a, 1, "No such gift.");
                    if (draw["confirm_at"] == null)
                    {
                        draw["confirm_at"] = Now();
                        if (card != null) Add(card, "token", (int)draw["token"]);
                        Save();
                    }
                    return Ok(a, Tx((JObject)draw.DeepClone()));
                case "536":
                    var list = Draws.Where(x => x["confirm_at"] != null);
                    if ((string)d["order"]?["direction"] != "asc") list = list.Reverse();
                    int limit = (int?)d["limit"] ?? 0, offset = (int?)d["offset"] ?? 0;
                    list = list.Skip(offset).Take(limit);
                    return Ok(a, new JObject { ["winners"] = new JArray(list.Select(x => x.DeepClone())) });
                case "552":
                case "553":
                    if (d["accounting_date"] == null) return Fail(a, 1, "No accounting date.");
                    Reports.Add(q);
                    return Ok(a, r);
                case "557":
                    var text = (string)d["print_content"];
                    if (string.IsNullOrEmpty(text)) return Fail(a, 1, "Nothing to print.");
                    Prints.Add(text);
                    return Ok(a, r);
                default:
                    if (d["exchange"] is JObject exchange) return ProductExchange(a, exchange, card);
                    return Fail(a, 99, "Unknown action.");
            }
        }

        JObject Draw(string a, JObject d, JObject card)
        {
            var raffle = Data["raffles"].FirstOrDefault(x => (int)x["id"] == ((int?)d["raffle_id"] ?? 0));
            if (raffle == null) return Fail(a, 1, "No such raffle.");
            var game = card != null && (string)raffle["type"] == "ExchangeGame";
            if (game && (int)card["game"] <= 0) return Fail(a, 2, "No game left on the card.");
            var gifts = raffle["gifts"].Where(g => (int)g["quantity"] > 0).ToList();
            var pick = random.Next(Math.Max(1, gifts.Sum(g => (int)g["quantity"])));
            var gift = gifts.FirstOrDefault(g => (pick -= (int)g["quantity"]) < 0);
            if (gift == null) return Fail(a, 3, "No gifts left.");
            Add((JObject)gift, "quantity", -1);
            if (game) Add(card, "game", -1);
            var id = ++seq;
            var r = new JObject
            {
                ["raffle_id"] = raffle["id"], ["gift_id"] = gift["id"], ["gift_level"] = gift["gift_number"],
                ["gift_number"] = gift["gift_number"], ["title"] = gift["title"], ["gift_title"] = gift["title"],
                ["token"] = gift["token"], ["serial_number"] = "G" + DateTime.Now.ToString("yyyyMMdd") + id.ToString("D5"),
                ["device_gift_assign_id"] = id, ["assign_id"] = id, ["sale_number"] = d["sale_number"] ?? "",
                ["card_number"] = d["card_number"] ?? "", ["card_serno"] = d["card_serno"] ?? "",
                ["shift_id"] = d["shift_id"], ["created_at"] = Now()
            };
            Draws.Add(r);
            Save();
            return Ok(a, (JObject)r.DeepClone());
        }

        JObject ProductExchange(string a, JObject exchange, JObject card)
        {
            var rule = Data["product_rules"].FirstOrDefault(x => (int)x["id"] == ((int?)exchange["id"] ?? 0));
            if (rule == null || card == null) return Fail(a, 1, "No such rule or card.");
            if ((int)rule["card_level_id"] != (int)card["card_level_id"]) return Fail(a, 2, "Rule not for this card level.");
            var use = (string)Data["products"].First(x => (int)x["id"] == (int)rule["use_product_id"])["key"];
            var n = (int)rule["use_quantity"];
            if ((int)card[use] < n) return Fail(a, 3, "Not enough " + use + ".");
            Add(card, use, -n);
            Save();
            return Ok(a, Tx((JObject)card.DeepClone()));
        }

        JObject Sale(JObject d)
        {
            var sale = (string)d["sale_number"];
            if (string.IsNullOrEmpty(sale)) sale = "S" + DateTime.Now.ToString("yyyyMMdd") + (++seq).ToString("D5");
            var order = (JObject)d.DeepClone();
            order["sale_number"] = sale;
            Orders.RemoveAll(o => (string)o["sale_number"] == sale);
            Orders.Add(order);
            return Tx(new JObject { ["sale_number"] = sale });
        }

        JObject CardOf(JObject d)
        {
            var number = (string)d?["card_number"];
            return string.IsNullOrEmpty(number) ? null : (JObject)Data["cards"].FirstOrDefault(x => (string)x["card_number"] == number);
        }

        JObject Languages(string key, string source)
        {
            var list = (JContainer)Data[source].DeepClone();
            foreach (var p in list.Descendants().OfType<JProperty>().ToList())
            {
                if ((p.Name.StartsWith("start_") || p.Name.StartsWith("end_")) && p.Value.Type == JTokenType.Integer)
                    p.Value = DateTime.Today.AddDays((int)p.Value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return new JObject { ["languages"] = new JArray(Data["languages"].Select(l => new JObject { ["id"] = l["id"], [key] = list.DeepClone() })) };
        }

        JObject Tx(JObject r)
        {
            var n = ++seq;
            r["transaction_id"] = n;
            r["transaction_number"] = "T" + DateTime.Now.ToString("yyyyMMdd") + n.ToString("D5");
            r["transaction_log_id"] = n;
            return r;
        }

        void Save()
        {
            if (SavePath != null) File.WriteAllText(SavePath, Data.ToString());
        }

        static void Add(JObject o, string key, int n) => o[key] = ((int?)o[key] ?? 0) + n;

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        static JObject Ok(string a, JObject data) => Reply(a, true, 0, "OK", data);

        static JObject Fail(string a, int code, string message) => Reply(a, false, code, message, new JObject());

        static JObject Reply(string a, bool success, int code, string message, JObject data) =>
            new JObject { ["success"] = success, ["code"] = code, ["action"] = a, ["message"] = message, ["data"] = data };
    }
}
