// Runs one of the stand-ins for the programs the ATM talks to, on loopback, and reads its console commands
// until standard input closes: mono Peers.exe <localserver|miteren|cashier|kiosk|printer> [--option value]...
using System;
using System.Collections.Generic;
using System.Threading;

namespace Peers
{
    public static class Program
    {
        static readonly Dictionary<string, string> Options = new Dictionary<string, string>();

        static string Option(string name, string value) => Options.TryGetValue(name, out var v) ? v : value;

        static int Port(string name, int value) => int.Parse(Option(name, value.ToString()));

        public static int Main(string[] args)
        {
            for (var i = 1; i + 1 < args.Length; i += 2) Options[args[i].TrimStart('-')] = args[i + 1];
            Action<string> log = Console.WriteLine;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "localserver":
                    var server = new LocalServer(Option("data", null), Port("port", 5000)) { SavePath = Option("save", null), Log = log };
                    server.Start();
                    const string serverHelp = "Commands: 003 <branch_id> <branch_name> | 009 <text or JSON>";
                    log($"Local server on 127.0.0.1:{server.Port}, data {server.DataFile}. {serverHelp}");
                    Run(line =>
                    {
                        var p = line.Split(new[] { ' ' }, 3);
                        if (p[0] == "003" && p.Length > 1) log($"Sent to {server.Push003(p[1], p.Length > 2 ? p[2] : "")} connection(s).");
                        else if (p[0] == "009" && p.Length > 1) log($"Sent to {server.Push009(line.Substring(4))} connection(s).");
                        else log(serverHelp);
                    });
                    server.Stop();
                    return 0;
                case "miteren":
                    var miteren = new Miteren(Port("port", 5080)) { Log = log };
                    miteren.Start();
                    log($"Miteren platform on http://127.0.0.1:{miteren.Port}/api");
                    Run(line => log("No commands."));
                    miteren.Stop();
                    return 0;
                case "cashier":
                    var cashier = new Cashier(Port("listen", 2235), Option("ip", "127.0.0.1"), Port("send", 2236)) { Log = log };
                    cashier.Start();
                    log($"Cashier on UDP 127.0.0.1:{cashier.ListenPort}, ATM at {cashier.AtmIP}:{cashier.AtmPort}. Commands: 501");
                    Run(line =>
                    {
                        if (line == "501") cashier.Request501();
                        else log("Commands: 501");
                    });
                    cashier.Stop();
                    return 0;
                case "kiosk":
                    var kiosk = new Kiosk(Option("url", "ws://127.0.0.1:8888")) { Log = log, HelloAction = Option("hello", "500") };
                    while (!kiosk.Start(Port("page", 1)))
                    {
                        log($"Waiting for {kiosk.Url} ...");
                        Thread.Sleep(2000);
                    }
                    log("Kiosk page connected. Type a JSON action to send it, or a page number to say Hello for it.");
                    Run(line =>
                    {
                        if (int.TryParse(line, out var page)) kiosk.Hello(page);
                        else kiosk.Send(line);
                    });
                    kiosk.Stop();
                    return 0;
                case "printer":
                    var printer = new Printer(Option("path", "/tmp/atm-printer-dev")) { Log = log };
                    printer.Start();
                    log($"Printer on {printer.Path}. Commands: paper out | paper in");
                    Run(line =>
                    {
                        if (line == "paper out" || line == "paper in") printer.PaperOut = line == "paper out";
                        else log("Commands: paper out | paper in");
                    });
                    printer.Stop();
                    return 0;
            }
            Console.Error.WriteLine("Usage: Peers.exe localserver [--port 5000] [--data localserver.json] [--save file]");
            Console.Error.WriteLine("       Peers.exe miteren [--port 5080] | cashier [--listen 2235] [--ip 127.0.0.1] [--send 2236]");
            Console.Error.WriteLine("       Peers.exe kiosk [--url ws://127.0.0.1:8888] [--hello 500] [--page 1] | printer [--path /tmp/atm-printer-dev]");
            return 1;
        }

        static void Run(Action<string> command)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                try
                {
                    command(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
