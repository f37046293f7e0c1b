// Stands in for the Miteren platform: HTTP POST /api on loopback. 1111 gives part ids to the parts
// sent, 1114 keeps the device events, 0008 answers the caller's address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Peers
{
    public class Miteren
    {
        public int Port { get; }
        public Action<string> Log { get; set; }
        public List<JObject> Received { get; } = new List<JObject>();
        public List<JToken> Events { get; } = new List<JToken>();
        public Dictionary<string, int> PartIds { get; } = new Dictionary<string, int>();
        HttpListener http;

        public Miteren(int port = 5080)
        {
            Port = port;
        }

        public void Start()
        {
            http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{Port}/");
            http.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            http?.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Log?.Invoke(ex.Message);
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Log?.Invoke($"<< {request.HttpMethod} {request.Url.AbsolutePath} {text}");
            JObject reply = null;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath.TrimEnd('/') == "/api")
            {
                var posted = JObject.Parse(text);
                var action = (string)posted["action"];
                var data = new JObject();
                lock (Received)
                {
                    Received.Add(posted);
                    switch (action)
                    {
                        case "1111":
                            var uuid = (string)posted["data"]?["client_uuid"] ?? "";
                            var parts = new JArray();
                            foreach (JObject part in posted["data"]?["parts"] ?? new JArray())
                            {
                                var key = $"{uuid}/{part["type"]}/{part["serial_number"]}";
                                if (!PartIds.ContainsKey(key)) PartIds[key] = PartIds.Count + 1;
                                var p = (JObject)part.DeepClone();
                                p["id"] = PartIds[key].ToString();
                                parts.Add(p);
                            }
                            data["parts"] = parts;
                            break;
                        case "1114":
                            var events = posted["data"]?["device_events"] as JArray ?? new JArray();
                            Events.AddRange(events);
                            data["count"] = events.Count;
                            break;
                        case "0008":
                            data["ip"] = request.RemoteEndPoint.Address.ToString();
                            break;
                        default:
                            action = null;
                            break;
                    }
                }
                reply = new JObject { ["success"] = action != null, ["code"] = action != null ? 0 : 99, ["action"] = posted["action"], ["message"] = action != null ? "OK" : "Unknown action.", ["data"] = data };
            }
            var body = Encoding.UTF8.GetBytes(reply?.ToString(Formatting.None) ?? "Not found.");
            context.Response.StatusCode = reply == null ? 404 : 200;
            context.Response.ContentType = reply == null ? "text/plain" : "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            Log?.Invoke(">> " + Encoding.UTF8.GetString(body));
        }
    }
}
