// Stands in for the cashier station: UDP on loopback. It asks the ATM for its status ({"action":"501"})
// and keeps each status report the ATM sends back.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Peers
{
    public class Cashier
    {
        public int ListenPort { get; }
        public string AtmIP { get; }
        public int AtmPort { get; }
        public Action<string> Log { get; set; }
        public List<JObject> Reports { get; } = new List<JObject>();
        UdpClient udp;
        bool stopped;

        public Cashier(int listenPort = 2235, string atmIP = "127.0.0.1", int atmPort = 2236)
        {
            ListenPort = listenPort;
            AtmIP = atmIP;
            AtmPort = atmPort;
        }

        public void Start()
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ListenPort));
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopped = true;
            udp?.Close();
        }

        public void Request501()
        {
            var bytes = Encoding.UTF8.GetBytes("{\"action\":\"501\"}\n");
            udp.Send(bytes, bytes.Length, AtmIP, AtmPort);
            Log?.Invoke(">> {\"action\":\"501\"}");
        }

        public JObject WaitReport(int count, int timeoutMs = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (Reports)
            {
                while (Reports.Count < count && DateTime.Now < end) Monitor.Wait(Reports, 100);
                return Reports.Count >= count ? Reports[count - 1] : null;
            }
        }

        void Listen()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                string text;
                try
                {
                    text = Encoding.UTF8.GetString(udp.Receive(ref from));
                }
                catch
                {
                    if (stopped) return;
                    continue;
                }
                foreach (var line in text.Split('\n'))
                {
                    if (line.Trim().Length == 0) continue;
                    Log?.Invoke("<< " + line);
                    try
                    {
                        var report = JObject.Parse(line);
                        lock (Reports)
                        {
                            Reports.Add(report);
                            Monitor.PulseAll(Reports);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log?.Invoke(ex.Message);
                    }
                }
            }
        }
    }
}
