// Stands in for IpSocket.dll (the maker's socket library): a TCP client, one message a line ("\n"-terminated).
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace IpSocket
{
    public delegate void MessageHandler(string message);
    public delegate void ExceptionHandler(Exception ex, MethodBase method, params object[] args);

    public class TcpSocket
    {
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;
        private bool connected;
        private readonly object sendLock = new object();
        private readonly object stateLock = new object();

        public event MessageHandler NewServerMessage;
        public event MessageHandler ConnectionError;
        public event MessageHandler InvalidServerData;
        public event ExceptionHandler CatchNewException;

        public bool Connected => connected;

        // Async client: a reader thread raises NewServerMessage for every line received.
        public bool Connect(string ip, int port)
        {
            if (!Open(ip, port, 3000))
            {
                return false;
            }
            TcpClient own = client;
            StreamReader input = reader;
            new Thread(() => ReadLoop(own, input)) { IsBackground = true, Name = "TcpSocket reader" }.Start();
            return true;
        }

        // Sync client: SendSync writes a line and waits for the reply line.
        public bool ConnectSync(string ip, int port, int timeoutMs = 3000)
        {
            if (!Open(ip, port, timeoutMs))
            {
                return false;
            }
            client.ReceiveTimeout = 30000;
            return true;
        }

        private bool Open(string ip, int port, int timeoutMs)
        {
            Close();
            try
            {
                var tcp = new TcpClient();
                if (!tcp.ConnectAsync(ip, port).Wait(timeoutMs))
                {
                    tcp.Close();
                    throw new TimeoutException($"Connect to {ip}:{port} timed out.");
                }
                var stream = tcp.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                client = tcp;
                connected = true;
                return true;
            }
            catch (Exception ex)
            {
                ConnectionError?.Invoke((ex.InnerException ?? ex).Message);
                return false;
            }
        }

        public void Send(string text)
        {
            lock (sendLock)
            {
                try
                {
                    writer.WriteLine(text);
                }
                catch (Exception ex)
                {
                    Drop(client, ex.Message);
                }
            }
        }

        public string SendSync(string text)
        {
            lock (sendLock)
            {
                TcpClient own = client;
                try
                {
                    writer.WriteLine(text);
                    string reply = reader.ReadLine() ?? throw new IOException("Connection closed by the server.");
                    CheckData(reply);
                    return reply;
                }
                catch (Exception ex)
                {
                    Drop(own, ex.Message);
                    return "";
                }
            }
        }

        private void ReadLoop(TcpClient own, StreamReader input)
        {
            string line;
            try
            {
                while ((line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || !CheckData(line))
                    {
                        continue;
                    }
                    try
                    {
                        NewServerMessage?.Invoke(line);
                    }
                    catch (Exception ex)
                    {
                        CatchNewException?.Invoke(ex, MethodBase.GetCurrentMethod(), line);
                    }
                }
                Drop(own, "Connection closed by the server.");
            }
            catch (Exception ex)
            {
                Drop(own, ex.Message);
            }
        }

        private bool CheckData(string line)
        {
            string text = line.Trim();
            if (text.StartsWith("{") && text.EndsWith("}"))
            {
                return true;
            }
            InvalidServerData?.Invoke(line);
            return false;
        }

        // Raises ConnectionError once when the live connection breaks; not after Close().
        private void Drop(TcpClient own, string message)
        {
            lock (stateLock)
            {
                if (own == null || own != client)
                {
                    return;
                }
                Close();
            }
            ConnectionError?.Invoke(message);
        }

        public void Close()
        {
            lock (stateLock)
            {
                connected = false;
                client?.Close();
                client = null;
            }
        }

        public void Disconnect()
        {
            Close();
        }
    }
}
