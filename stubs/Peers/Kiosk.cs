// Stands in for the kiosk web page that Chrome shows in the shop: a websocket client of the ATM that
// keeps and prints every message, answers a 502 redirect with the Hello of the new page once that
// page has loaded (LoadMs later) as the page does, and sends the actions given to it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace Peers
{
    public class Kiosk
    {
        public string Url { get; }
        public string HelloAction { get; set; } = "500";
        public string Version { get; set; } = "kiosk-1.0";
        public int HomePage { get; set; } = 1;
        const int LoadMs = 300;
        public int Page { get; private set; }
        public Action<string> Log { get; set; }
        public List<JObject> Received { get; } = new List<JObject>();
        WebSocket ws;

        public Kiosk(string url = "ws://127.0.0.1:8888")
        {
            Url = url;
        }

        public bool Start(int page = 1)
        {
            ws = new WebSocket(Url);
            ws.Log.Output = (data, file) => { };
            ws.OnMessage += (sender, e) => OnMessage(e.Data);
            ws.Connect();
            if (ws.ReadyState != WebSocketState.Open) return false;
            if (page > 0) Hello(page);
            return true;
        }

        public void Stop()
        {
            ws?.Close();
        }

        public void Hello(int page)
        {
            Page = page;
            Send(new JObject { ["action"] = HelloAction, ["step"] = page, ["version"] = Version, ["banner"] = page == HomePage ? 1 : 0 }.ToString(Formatting.None));
        }

        public void Send(string json)
        {
            Log?.Invoke(">> " + json);
            ws.Send(json);
        }

        public JObject WaitFor(string action, int timeoutMs = 5000, int from = 0)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (Received)
            {
                while (true)
                {
                    for (var i = from; i < Received.Count; i++)
                    {
                        if ((string)Received[i]["action"] == action) return Received[i];
                    }
                    if (DateTime.Now >= end) return null;
                    Monitor.Wait(Received, 100);
                }
            }
        }

        void OnMessage(string text)
        {
            Log?.Invoke("<< " + text);
            JObject message;
            try
            {
                message = JObject.Parse(text);
            }
            catch
            {
                message = new JObject { ["text"] = text };
            }
            lock (Received)
            {
                Received.Add(message);
                Monitor.PulseAll(Received);
            }
            if ((string)message["action"] == "502" && int.TryParse((string)message["redirect_to"], out var page)) Task.Delay(LoadMs).ContinueWith(t => Hello(page));
        }
    }
}
