// Stands in for IpSocket.dll (the maker's socket library): a UDP socket, one message a datagram.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IpSocket
{
    public class UdpSocket
    {
        private readonly int sendPort;
        private readonly int listenPort;
        private UdpClient client;

        public event MessageHandler NewMessage;

        public UdpSocket(int sendPort, int listenPort)
        {
            this.sendPort = sendPort;
            this.listenPort = listenPort;
        }

        // Listens on 127.0.0.1:listenPort; every datagram received raises NewMessage.
        public void Open()
        {
            client = new UdpClient(new IPEndPoint(IPAddress.Loopback, listenPort));
            UdpClient own = client;
            new Thread(() => ReceiveLoop(own)) { IsBackground = true, Name = "UdpSocket receiver" }.Start();
        }

        private void ReceiveLoop(UdpClient own)
        {
            IPEndPoint from = null;
            while (client == own)
            {
                try
                {
                    byte[] data = own.Receive(ref from);
                    NewMessage?.Invoke(Encoding.UTF8.GetString(data));
                }
                catch (Exception) when (client == own)
                {
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Send(string text, string ip)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            client.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(ip), sendPort));
        }

        public void Close(string reason = null)
        {
            UdpClient own = client;
            client = null;
            own?.Close();
        }
    }
}
