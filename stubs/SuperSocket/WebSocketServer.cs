// Stands in for SuperSocket.WebSocket (WebSocketServer, WebSocketSession) and SuperSocket.SocketBase (CloseReason):
// the websocket work is handed on to WebSocketSharp-netstandard.
using System;
using System.Net;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperSocket.SocketBase
{
    public enum CloseReason
    {
        ClientClosing,
        SocketError
    }
}

namespace SuperSocket.WebSocket
{
    using SuperSocket.SocketBase;

    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer server;

        public event Action<WebSocketSession> NewSessionConnected;
        public event Action<WebSocketSession, string> NewMessageReceived;
        public event Action<WebSocketSession, CloseReason> SessionClosed;

        // Listens on ws://ip:port/ (the page connects to the root path). Like SuperSocket, it sweeps no idle sessions.
        public bool Setup(string ip, int port)
        {
            try
            {
                // IPAddress.Parse takes only a literal address, so an ip of "Any", which
                // SuperSocket accepts, makes Setup return false in this stub.
                server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(ip), port) { KeepClean = false };
                server.AddWebSocketService<Behavior>("/", b => b.Owner = this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Start()
        {
            try
            {
                server.Start();
                return server.IsListening;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Stop()
        {
            server?.Stop();
        }

        private class Behavior : WebSocketBehavior
        {
            internal WebSocketServer Owner;
            private WebSocketSession session;

            protected override void OnOpen()
            {
                session = new WebSocketSession(Send);
                Owner.NewSessionConnected?.Invoke(session);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                {
                    Owner.NewMessageReceived?.Invoke(session, e.Data);
                }
            }

            protected override void OnClose(CloseEventArgs e)
            {
                // Only two reasons come out of this stub: an abnormal close code gives SocketError
                // and any other code gives ClientClosing, whereas SuperSocket's CloseReason also
                // has ServerShutdown, TimeOut and more.
                var reason = e.Code == (ushort)CloseStatusCode.Abnormal ? CloseReason.SocketError : CloseReason.ClientClosing;
                Owner.SessionClosed?.Invoke(session, reason);
            }
        }
    }

    public class WebSocketSession
    {
        private readonly Action<string> send;

        internal WebSocketSession(Action<string> send)
        {
            this.send = send;
        }

        public void Send(string message)
        {
            send(message);
        }
    }
}
