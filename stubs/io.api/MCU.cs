// Stand-in for io.api's MCU / ioBoard (the IO board library) together with the board itself, in process.
// The board's inputs are injected as JSON lines on 127.0.0.1:IOBOARD_PORT (default 7171); its messages
// to the ATM (and the ATM's commands, as {"cmd":...}) are echoed to the connected clients.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using static System.Reflection.MethodBase;

namespace io.api
{
    public class MCU
    {
        [Flags]
        public enum ErrorCode
        {
            POWER_ERROR = 1 << 0,
            MEMORY_ERROR = 1 << 1,
            cINITIAL = 1 << 2,
            FIRMWARE_ERROR = 1 << 3,
            IOPower_Off = 1 << 4,
            Cashbox_Badge = 1 << 5,
            Door_Eject = 1 << 6,
            Door_Drop = 1 << 7,
            HOPPER = 1 << 8,
            HOPPER_BUSY = 1 << 9,
            HOPPER_SENSOR = 1 << 10,
            HOPPER_SENSOR_BLOCKED = 1 << 11,
            HOPPER_TOKEN_LEAK = 1 << 12,
            HOPPER_APPLU_COMM = 1 << 13,
            OutOfToken = 1 << 14,
            Printer_504b = 1 << 15,
            Printer_Sensor = 1 << 16,
        }

        public delegate void CallBack(string json);
        public delegate void Command(string data, MethodBase method, params object[] args);
        public event CallBack callBackEvent;
        public event Command CmdSend;

        public List<Device> DeviceList { get; } = new List<Device>();
        public UCA CoinIN { get; private set; }
        public L70 NoteIN { get; private set; }
        public TW131 TokenIN { get; private set; }
        public TX200 Reader { get; private set; }
        public TokenOUT TokenOUT { get; private set; }
        public Socket Port { get; private set; }
        public bool Enabled { get; protected set; }
        public System.Version Version { get; private set; } = new System.Version();
        public System.Version ATM2_0 { get; } = new System.Version(2, 0);
        public ProductType Product { get; private set; }
        public PartType Part => PartType.IO_BOARD;
        public Device RootType { get; } = new Device(PartType.IO_BOARD);
        public string SerialNumber { get; private set; } = "";

        // the board
        protected const int TokenMs = 50;
        internal int Leak;
        protected uint Tokens = 1000, Sent, Asked;
        protected string Note;
        protected readonly object Dispensing = new object();
        protected Dictionary<string, string> NextWrite;
        readonly Dictionary<string, string> state = Data("error_code", 0, "cover_upper", false, "cover_lower", false,
            "bill_door", false, "coin_out_door", false, "no_key", false, "button", false);
        static readonly Dictionary<string, string[]> Defaults = new Dictionary<string, string[]>
        {
            { "120", new[] { "repeat", "false" } },
            { "141", new[] { "card_type", "1" } },
            { "142", new[] { "no_echo", "false", "no_open", "false", "id_different", "false", "sn_different", "false", "write_error", "false", "write_check_failed", "false" } },
        };
        BlockingCollection<string> outbox;
        readonly List<StreamWriter> clients = new List<StreamWriter>();

        internal static Dictionary<string, string> Data(params object[] pairs)
        {
            var data = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                data[pairs[i].ToString()] = pairs[i + 1] is bool b ? (b ? "true" : "false") : pairs[i + 1].ToString();
            return data;
        }

        public void CheckComponent()
        {
            Cmd(GetCurrentMethod());
            if (TokenOUT != null && Port != null)
                TokenOUT.Enabled = true;
            Raise("098", Monitoring());
        }

        Dictionary<string, string> Monitoring()
        {
            lock (state)
                return new Dictionary<string, string>(state);
        }

        protected void Open(List<Device> devices)
        {
            Shut();
            DeviceList.Clear();
            DeviceList.AddRange(devices);
            devices.ForEach(d => d.Board = this);
            CoinIN = devices.OfType<UCA>().FirstOrDefault();
            NoteIN = devices.OfType<L70>().FirstOrDefault();
            TokenIN = devices.OfType<TW131>().FirstOrDefault();
            Reader = devices.OfType<TX200>().FirstOrDefault();
            TokenOUT = devices.OfType<TokenOUT>().FirstOrDefault();
            if (!int.TryParse(Environment.GetEnvironmentVariable("IOBOARD_PORT"), out int port))
                port = 7171;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                socket.Listen(5);
            }
            catch (Exception)
            {
                socket.Close();
                return; // no board on this port
            }
            Port = socket;
            var box = outbox = new BlockingCollection<string>();
            new Thread(() => Deliver(box)) { IsBackground = true }.Start();
            new Thread(() => Listen(socket)) { IsBackground = true }.Start();
        }

        protected void Shut()
        {
            Port?.Close();
            Port = null;
            Enabled = false;
            DeviceList.ForEach(d => d.Enabled = false);
            var box = outbox;
            outbox = null;
            box?.CompleteAdding();
            lock (clients)
            {
                clients.ForEach(c => c.BaseStream.Close());
                clients.Clear();
            }
        }

        internal void Raise(string action, Dictionary<string, string> data = null)
        {
            data = data ?? new Dictionary<string, string>();
            if (!data.ContainsKey("command"))
                data["command"] = action;
            if (Defaults.TryGetValue(action, out string[] fill))
                for (int i = 0; i < fill.Length; i += 2)
                    if (!data.ContainsKey(fill[i]))
                        data[fill[i]] = fill[i + 1];
            try
            {
                outbox?.Add(JsonConvert.SerializeObject(new JsonReply { action = action, data = data }));
            }
            catch (InvalidOperationException) { }
        }

        internal void Send(string data, MethodBase method, params object[] args)
        {
            CmdSend?.Invoke(data, method, args);
            Echo(JsonConvert.SerializeObject(new { cmd = data }));
        }

        protected void Cmd(MethodBase method, params object[] args)
        {
            var text = args.Select(a => a is byte[] b ? BitConverter.ToString(b).Replace("-", "") : a.ToString());
            Send(method.Name + "(" + string.Join(",", text) + ")", method, args);
        }

        void Echo(string line)
        {
            lock (clients)
                foreach (var client in clients)
                    try { client.WriteLine(line); } catch (Exception) { }
        }

        void Deliver(BlockingCollection<string> box)
        {
            foreach (var json in box.GetConsumingEnumerable())
            {
                try
                {
                    Echo(json);
                    var reply = JsonConvert.DeserializeObject<JsonReply>(json);
                    if (reply.action == "000")
                    {
                        if (reply.data.TryGetValue("version", out string v))
                            RootType.Version = (Version = System.Version.Parse(v)).ToString();
                        if (reply.data.TryGetValue("product", out v))
                            Product = (ProductType)Enum.Parse(typeof(ProductType), v);
                        if (reply.data.TryGetValue("serial_number", out v))
                            SerialNumber = v;
                    }
                    callBackEvent?.Invoke(json);
                }
                catch (Exception) { }
            }
        }

        void Listen(Socket socket)
        {
            try
            {
                while (true)
                {
                    var client = socket.Accept();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Serve(Socket client)
        {
            var stream = new NetworkStream(client, true);
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true };
            lock (clients)
                clients.Add(writer);
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    try { Inject(line); }
                    catch (Exception e) { lock (clients) writer.WriteLine(JsonConvert.SerializeObject(new { error = e.Message })); }
                }
            }
            catch (Exception) { }
            lock (clients)
                clients.Remove(writer);
            stream.Close();
        }

        // one input of the board's hardware, e.g. {"action":"101","data":{"value":"100"}}
        void Inject(string line)
        {
            var input = JsonConvert.DeserializeObject<JsonReply>(line);
            var data = input.data ?? new Dictionary<string, string>();
            string v;
            switch (input.action)
            {
                case "hopper":
                    if (data.TryGetValue("count", out v))
                        Tokens = uint.Parse(v);
                    Echo(JsonConvert.SerializeObject(new JsonReply { action = "hopper", data = Data("count", Tokens) }));
                    return;
                case "098":
                    lock (state)
                        foreach (var pair in data)
                            state[pair.Key] = pair.Value;
                    data = Monitoring();
                    break;
                case "101":
                    data.TryGetValue("value", out Note);
                    break;
                case "102":
                case "103":
                    Note = null;
                    break;
                case "next_write": // the flags of the 142 that answers the next card write, e.g. a failed write check
                    NextWrite = data;
                    return;
                case "129":
                    if (data.TryGetValue("leak_count", out v))
                        Leak = int.Parse(v);
                    break;
            }
            Raise(input.action, data);
        }
    }

    public class ioBoard : MCU
    {
        public void connect(List<Device> deviceList, string portName)
        {
            Cmd(GetCurrentMethod(), deviceList.Count, portName);
            Open(deviceList);
        }

        public void close()
        {
            Cmd(GetCurrentMethod());
            Shut();
        }

        public void hello()
        {
            Cmd(GetCurrentMethod());
            Raise("000", Data("version", "2.1.0", "product", ProductType.FULLFUNC, "serial_number", "IOB-0001"));
        }

        public void Hello() => hello();

        public void enable()
        {
            Cmd(GetCurrentMethod());
            Enabled = Port != null;
        }

        public void disable()
        {
            Cmd(GetCurrentMethod());
            Enabled = false;
            DeviceList.ForEach(d => d.Enabled = false);
        }

        void Set(Device device, bool on)
        {
            if (device != null)
                device.Enabled = on && Port != null;
        }

        public void checkComponent() => CheckComponent();

        public void enableCoinIn()
        {
            Cmd(GetCurrentMethod());
            Set(CoinIN, true);
        }

        public void checkCoinIn()
        {
            Cmd(GetCurrentMethod());
            if (CoinIN != null)
                Raise("100");
        }

        public void recycleAnyCoin() => Cmd(GetCurrentMethod());

        public void enableNoteIn()
        {
            Cmd(GetCurrentMethod());
            Set(NoteIN, true);
        }

        public void disableNoteIn()
        {
            Cmd(GetCurrentMethod());
            Set(NoteIN, false);
        }

        public void acceptNoteIn()
        {
            Cmd(GetCurrentMethod());
            if (Note != null)
                Raise("102", Data("value", Note));
            Note = null;
        }

        public void rejectNoteIn()
        {
            Cmd(GetCurrentMethod());
            if (Note != null)
                Raise("103", Data("value", Note));
            Note = null;
        }

        public void enableCardReader()
        {
            Cmd(GetCurrentMethod());
            Set(Reader, true);
        }

        public void writeCardData(byte[] data)
        {
            Cmd(GetCurrentMethod(), data);
            Raise("142", NextWrite);
            NextWrite = null;
        }

        public void turnOn(ioComponent.Flag flag)
        {
            Cmd(GetCurrentMethod(), flag);
            if (flag.HasFlag(ioComponent.Flag.TOKEN_ACCEPT))
                Set(TokenIN, true);
        }

        public void turnOff(ioComponent.Flag flag)
        {
            Cmd(GetCurrentMethod(), flag);
            if (flag.HasFlag(ioComponent.Flag.TOKEN_ACCEPT))
                Set(TokenIN, false);
        }

        public void turnOn(bItemControl item)
        {
            Cmd(GetCurrentMethod(), item);
            Enabled = Port != null;
        }

        // 124 as each token leaves, a last 124 with completed=true; 125 answers checkTokenOut
        public void tokenOut(uint count)
        {
            Cmd(GetCurrentMethod(), count);
            Task.Run(() =>
            {
                lock (Dispensing)
                {
                    Asked = count;
                    Sent = 0;
                    while (Sent < count && Tokens > 0 && Port != null)
                    {
                        Thread.Sleep(TokenMs);
                        Tokens--;
                        Sent++;
                        TokenOUT.TokenAccumulation++;
                        if (Sent < count) // the last token is told by the 124 that completes
                            Raise("124", Data("value", Sent, "completed", false, "error_code", 0));
                    }
                    var error = Sent < count ? ErrorCode.OutOfToken : 0;
                    Raise("124", Data("value", Sent, "completed", true, "error_code", (int)error));
                }
            });
        }

        public void checkTokenOut()
        {
            Cmd(GetCurrentMethod());
            Raise("125", Data("token_out", Sent, "token_out_remain", Asked - Sent));
        }

        public void emptyToken()
        {
            Cmd(GetCurrentMethod());
            Task.Run(() =>
            {
                lock (Dispensing)
                {
                    Asked = Sent = Tokens;
                    Tokens = 0;
                    TokenOUT.TokenAccumulation += Sent;
                    Raise("125", Data("token_out", Sent, "token_out_remain", 0));
                }
            });
        }

        public void reverseTokenOut() => Cmd(GetCurrentMethod());

        public void clearTokenLeak()
        {
            Cmd(GetCurrentMethod());
            Leak = 0;
        }
    }
}
