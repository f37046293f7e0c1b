// Stands in for SimpleHTTPServer (the small web server the kiosk page is served by): serves a folder's files over HTTP on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Sockets
{
    public class SimpleHTTPServer
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" },
            { ".js", "application/javascript" }, { ".css", "text/css" }, { ".json", "application/json" },
            { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".svg", "image/svg+xml" }
        };
        private readonly string folder;
        private readonly HttpListener listener = new HttpListener();

        // Serves folder on http://127.0.0.1:port/ and http://localhost:port/ (the page's links use localhost).
        public SimpleHTTPServer(string folder, int port)
        {
            this.folder = folder;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "SimpleHTTPServer" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                try
                {
                    Process(listener.GetContext());
                }
                catch (Exception)
                {
                }
            }
        }

        private void Process(HttpListenerContext context)
        {
            var response = context.Response;
            string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
            string path = Path.Combine(folder, name.Length == 0 ? "index.html" : name);
            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                response.ContentType = Types.TryGetValue(Path.GetExtension(path), out string type) ? type : "application/octet-stream";
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
            response.OutputStream.Close();
        }
    }
}
