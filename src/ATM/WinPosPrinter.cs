/*
 * Drives an ESC/POS receipt printer on a serial port at 9600 baud. Print opens the port, writes
 * each line a Format returns, feeds and cuts the paper, then closes the port. CheckPaper sends a
 * status request and maps the single reply byte to a PaperStatus. The static properties read
 * Config each time they are used, and Format subclasses only build text lines. Exceptions inside
 * each method's try go to AtmForm.NewException and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using PaperStatus = io.api.Printer.PaperStatus;

namespace ATM
{
    // 序列埠收據印表機 (ESC/POS)
    public class WinPosPrinter
    {
        public enum Target
        {
            SERIAL_PORT,
            LOCAL_SERVER
        }

        public static AtmForm MainForm { get; set; }
        public static bool Enabled => Config.Printer.Enabled.Get();
        public static string PortName => Config.Printer.Com.Get();
        /// <summary>
        /// The name is parsed ignoring case, so "serial_port" and "Local_Server" both match; any
        /// other text makes Enum.Parse throw.
        /// </summary>
        public static Target TargetEOD => (Target)Enum.Parse(typeof(Target), Config.Printer.TargetEOD.Get(), true);

        // 釋放前一台印表機佔用的序列埠
        public static void Unlock()
        {
            try
            {
                MainForm?.Printer?.Close();
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
        }

        public SerialPort Port { get; protected set; }

        public WinPosPrinter(string portName)
        {
            // The port is created outside the try, so a failure here reaches the caller; only the
            // settings below are caught. The port is not opened yet.
            Port = new SerialPort(portName, 9600);
            try
            {
                Port.Encoding = Encoding.GetEncoding(950); // Big5, 與 Global.GetBig5Width 對齊
                // Reads wait up to 1 s and writes up to 3 s. When the printer stays silent, the
                // read timeout is what ends CheckPaper with OFFLINE.
                Port.ReadTimeout = 1000;
                Port.WriteTimeout = 3000;
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), portName);
            }
        }

        public void Open()
        {
            try
            {
                if (!Port.IsOpen) Port.Open();
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
        }

        public void Close()
        {
            try
            {
                if (Port.IsOpen) Port.Close();
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
        }

        // 走紙後切紙 GS V 0
        public void CutPaper()
        {
            try
            {
                Port.Write("\n\n\n\n");
                Port.Write(new byte[] { 0x1D, 0x56, 0x00 }, 0, 3);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
        }

        // DLE EOT 4: 紙張感測狀態，0x60 = 缺紙；逾時未回應 = OFFLINE
        public PaperStatus CheckPaper()
        {
            // The status starts as OFFLINE, so any exception, including a read timeout, returns
            // OFFLINE. The open state on entry is kept so that a port the caller already had open
            // stays open.
            PaperStatus status = PaperStatus.OFFLINE;
            bool opened = Port.IsOpen;
            try
            {
                Open();
                // Stale input is dropped so that the next byte read is the reply to this request.
                Port.DiscardInBuffer();
                Port.Write(new byte[] { 0x10, 0x04, 0x04 }, 0, 3);
                int reply = Port.ReadByte();
                // Both bits of 0x60 must be set for OUT. For example, 0x72 & 0x60 = 0x60 gives
                // OUT, while 0x52 & 0x60 = 0x40 gives ON.
                status = (reply & 0x60) == 0x60 ? PaperStatus.OUT : PaperStatus.ON;
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
            if (!opened) Close();
            return status;
        }

        /// <summary>
        /// Unlike CheckPaper, Print closes the port at the end even if it was open before, and also
        /// after an error.
        /// </summary>
        public void Print(Format format)
        {
            try
            {
                Open();
                foreach (string line in format.GetLines())
                    Port.WriteLine(line);
                CutPaper();
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), format);
            }
            Close();
        }

        /// <summary>
        /// Subclasses return the whole receipt as lines; both subclasses here begin with Title
        /// followed by a one-space line.
        /// </summary>
        public abstract class Format
        {
            public string Title { get; set; }
            protected Format(string title)
            {
                Title = title;
            }
            public abstract List<string> GetLines();
        }

        // 兌換優惠收據
        public class PointFormat : Format
        {
            public uint Cash { get; set; }
            public uint Token { get; set; }
            public int Point { get; set; }
            public int LuckyDraw { get; set; }
            public string SerialNumber { get; set; } = "";
            public DateTime DateTime { get; set; }
            public MemberCard Card { get; set; }
            public string MachineSN { get; set; } = "";
            public string[] Description { get; set; } = new string[0];

            public PointFormat(string title) : base(title)
            {
            }

            /// <summary>
            /// The card line appears only when Card.Number is non-empty, and the points and draw
            /// lines only when the value is above zero. Amounts use N0 grouping under the current
            /// culture, so a Cash of 12000 prints as 12,000 with comma grouping. Description lines
            /// come last, after a one-space separator.
            /// </summary>
            public override List<string> GetLines()
            {
                var lines = new List<string> { Title, " " };
                lines.Add($"機台編號: {MachineSN}");
                lines.Add($"單據序號: {SerialNumber}");
                // If DateTime was never set, this line prints 0001-01-01 00:00:00.
                lines.Add($"時間: {DateTime:yyyy-MM-dd HH:mm:ss}");
                if (!string.IsNullOrEmpty(Card?.Number)) lines.Add($"卡號: {Card.Number}");
                lines.Add($"金額: {Cash:N0}");
                lines.Add($"代幣: {Token:N0}");
                if (Point > 0) lines.Add($"點數: {Point:N0}");
                if (LuckyDraw > 0) lines.Add($"抽獎次數: {LuckyDraw:N0}");
                lines.Add(" ");
                lines.AddRange(Description);
                return lines;
            }
        }

        // 遊戲贈品收據
        public class GiftFormat : Format
        {
            public string Gift { get; set; } = "";
            public string SerialNumber { get; set; } = "";
            public string Device { get; set; } = "";
            public string CardNumber { get; set; } = "";
            public string AwardDate { get; set; } = "";
            public string Time { get; set; } = "";

            public GiftFormat(string title) : base(title)
            {
            }

            /// <summary>
            /// AwardDate and Time are joined with a space exactly as given, with no date
            /// formatting. The card line is added only when CardNumber is non-empty.
            /// </summary>
            public override List<string> GetLines()
            {
                var lines = new List<string> { Title, " " };
                lines.Add($"贈品: {Gift}");
                lines.Add($"單據序號: {SerialNumber}");
                lines.Add($"機台編號: {Device}");
                if (!string.IsNullOrEmpty(CardNumber)) lines.Add($"卡號: {CardNumber}");
                lines.Add($"得獎日期: {AwardDate} {Time}");
                return lines;
            }
        }
    }
}
