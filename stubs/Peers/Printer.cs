// Stands in for the receipt printer, a serial device: it opens the device end of a pseudo-terminal pair
// (socat) whose other end is the ATM's Printer Com, keeps the text printed (ESC/POS commands left out,
// one receipt per paper cut, Big5 text as WinPosPrinter writes it) and answers the paper status request
// DLE EOT n.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Peers
{
    public class Printer
    {
        public string Path { get; }
        public bool PaperOut { get; set; }
        public Encoding Encoding { get; set; } = Big5();
        public Action<string> Log { get; set; }
        public List<string> Receipts { get; } = new List<string>();
        public int StatusQueries { get; private set; }
        readonly List<byte> text = new List<byte>();
        FileStream input, output;
        bool stopped;

        public Printer(string path = "/tmp/atm-printer-dev")
        {
            Path = path;
        }

        public string Text
        {
            get
            {
                lock (Receipts)
                {
                    return Encoding.GetString(text.ToArray());
                }
            }
        }

        public void Start()
        {
            input = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(Path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            new Thread(Read) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopped = true;
            input?.Close();
            output?.Close();
        }

        public string WaitReceipt(int count, int timeoutMs = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (Receipts)
            {
                while (Receipts.Count < count && DateTime.Now < end) Monitor.Wait(Receipts, 100);
                return Receipts.Count >= count ? Receipts[count - 1] : null;
            }
        }

        static Encoding Big5()
        {
            try
            {
                return Encoding.GetEncoding(950);
            }
            catch
            {
                return Encoding.UTF8;
            }
        }

        int Next()
        {
            var b = input.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return b;
        }

        void Read()
        {
            try
            {
                while (true)
                {
                    var b = Next();
                    if (b == 0x10 && Next() == 0x04)
                    {
                        var n = Next();
                        StatusQueries++;
                        // Only n = 4, the paper sensor query, can report paper out; every other n
                        // gets 0x12, only the fixed bits set, whatever a real ESC/POS printer
                        // would report.
                        output.WriteByte((byte)(n == 4 && PaperOut ? 0x72 : 0x12));
                        output.Flush();
                    }
                    else if (b == 0x1B)
                    {
                        var c = Next();
                        if (c == 'p')
                        {
                            Next();
                            Next();
                        }
                        // Any ESC command but @, 2 and p is read as one parameter byte; ESC/POS
                        // commands with more, such as ESC $, would spill bytes into the text.
                        if (c != '@' && c != '2') Next();
                    }
                    else if (b == 0x1D)
                    {
                        var c = Next();
                        var m = Next();
                        if (c == 'V')
                        {
                            if (m >= 65) Next();
                            Cut();
                        }
                    }
                    else if (b >= 0x20 || b == '\n' || b == '\t')
                    {
                        lock (Receipts)
                        {
                            text.Add((byte)b);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (!stopped) Log?.Invoke("Printer stopped: " + ex.Message);
            }
        }

        void Cut()
        {
            lock (Receipts)
            {
                Receipts.Add(Encoding.GetString(text.ToArray()));
                text.Clear();
                Monitor.PulseAll(Receipts);
                Log?.Invoke("Receipt:\n" + Receipts[Receipts.Count - 1]);
            }
        }
    }
}
