/*
 * Drives a card reader through four native vbar.dll calls. Connect opens a channel, starts a
 * background thread that polls for incoming frames, and enables scanning. The public command
 * methods build frames that start with 0x55 0xAA and end in an XOR checksum, then push them out
 * through SendData. ReadData cuts each received frame to its declared length, and the polling
 * thread hands it to OnReadData; fully sent frames are echoed to OnSendData. The channel handle in
 * dev is shared by all of these, so Close must stop and join the polling thread before the handle
 * is released.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Elnevio
{
    /// <summary>
    /// Elnevio TX200 C# Reader Function
    /// </summary>
    public class TX200
    {
        /// <summary>
        /// Loading vbar.dll
        /// </summary>
        [DllImport("vbar.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr vbar_channel_open(int type, long parm);

        /// <summary>
        /// Returns the byte count the native side reports as sent; SendData treats anything short
        /// of the full array as failure.
        /// </summary>
        [DllImport("vbar.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int vbar_channel_send(IntPtr dev, byte[] data, int length);

        /// <summary>
        /// Fills the buffer up to size bytes, waiting at most the given milliseconds; ReadData
        /// passes 1024 bytes and 200 ms and relies on the frame header rather than on the returned
        /// count.
        /// </summary>
        [DllImport("vbar.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int vbar_channel_recv(IntPtr dev, byte[] buffer, int size, int milliseconds);

        /// <summary>
        /// Only closeDevice calls this, and only while dev is non-zero.
        /// </summary>
        [DllImport("vbar.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void vbar_channel_close(IntPtr dev);

        /// <summary>
        /// Reader 存取金鑰定義
        /// </summary>
        public enum Key : byte
        {
            /// <summary>不指明</summary>
            None = 0,
            /// <summary>金鑰 A</summary>
            A = 0x60,
            /// <summary>金鑰 B</summary>
            B = 0x61
        };

        /// <summary>
        /// Reader 讀卡模式
        /// </summary>
        public enum ReadMode : byte
        {
            /// <summary>主動模式，讀到卡片後，即送出卡號</summary>
            Active = 0x00,
            /// <summary>被動模式，讀到卡片後，刷LED後須等待指令，才送出卡號</summary>
            Cmd = 0x01
        };

        /// <summary>
        /// Reader 金鑰型態
        /// </summary>
        public Key KeyType { get; set; }

        /// <summary>
        /// Reader 讀卡模式
        /// </summary>
        public ReadMode ReadingMode { get; set; }

        /// <summary>
        /// 是否正在持續讀取資料
        /// </summary>
        public bool Reading { get; set; }

        /// <summary>
        /// Native channel handle; IntPtr.Zero means closed, and the send and control methods skip
        /// the device while it is zero. It is written by openDevice and closeDevice and read by the
        /// polling thread, which is why Close joins that thread before closing.
        /// </summary>
        private IntPtr dev = IntPtr.Zero;
        /// <summary>設定參數緩衝區</summary>
        protected byte[] iSetByte_ctl = new byte[64];
        /// <summary>設定參數緩衝區</summary>
        protected byte[] iSetByte = new byte[64];
        /// <summary>
        /// Reader 回傳資料
        /// </summary>
        /// <param name="data"></param>
        public delegate void ShowData(byte[] data);
        
        /// <summary>
        /// Reader 收到資料
        /// </summary>
        public event ShowData OnReadData;
        /// <summary>
        /// Reader 發出資料結果
        /// </summary>
        public event ShowData OnSendData;

        /// <summary>
        /// 開啟多執行緒中持續讀入資料
        /// </summary>
        public static Thread ReadThread;

        /// <summary>
        /// Constructor
        /// </summary>
        public TX200()
        {
            // Key B goes into byte 5 of every block read and write frame until changed; polling
            // stays off until Connect starts it.
            KeyType = Key.B;
            ReadingMode = ReadMode.Active;
            Reading = false;
        }

        /// <summary>
        /// 開啟 Reader
        /// </summary>
        /// <returns>設定狀態。true:成功 false:失敗</returns>
        protected bool openDevice()
        {
            // The arguments 1 and 0x01 pass straight to the native open, and a zero handle means
            // it failed. An exception, such as the DLL failing to load, is shown in a message box
            // and turned into false instead of being thrown to the caller.
            try
            {
                dev = vbar_channel_open(1, 0x01);
                if (dev == IntPtr.Zero)
                {
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "掃碼機開啟失敗");
            }
            return false;
        }

        /// <summary>
        /// 關閉 Reader
        /// </summary>
        protected void closeDevice()
        {
            // Resetting dev after the close makes a second call do nothing and makes the guarded
            // send methods skip the device.
            if (dev != IntPtr.Zero)
            {
                vbar_channel_close(dev);
                dev = IntPtr.Zero;

            }
        }

        /// <summary>
        /// 對讀卡機發出開啟/關閉掃描模組的指令
        /// </summary>
        /// <param name="cswitch">true:開啟掃瞄 false:關閉掃瞄</param>
        protected void controlScan(bool cswitch)
        {
            // Only the first seven bytes of the shared 64-byte buffer are ever written, but all 64
            // are sent, so the rest go out as zeros. Byte 6 is the XOR of bytes 0 to 5:
            // 0x55^0xAA^0x05^0x01^0x00^0x00 = 0xFB to switch on, and 0xFA when byte 5 is 0x01 to
            // switch off.
            if (dev != IntPtr.Zero)
            {
                if (cswitch)
                {
                    iSetByte_ctl[0] = 0x55;
                    iSetByte_ctl[1] = 0xAA;
                    iSetByte_ctl[2] = 0x05; // Command byte
                    iSetByte_ctl[3] = 1; // Data length
                    iSetByte_ctl[4] = 0x00;
                    iSetByte_ctl[5] = 0x00; // 2byte data
                    iSetByte_ctl[6] = 0xFB;
                }
                else
                {
                    iSetByte_ctl[0] = 0x55;
                    iSetByte_ctl[1] = 0xAA;
                    iSetByte_ctl[2] = 0x05; // Command byte
                    iSetByte_ctl[3] = 1; // Data length
                    iSetByte_ctl[4] = 0x00;
                    iSetByte_ctl[5] = 0x01; // 2byte data
                    iSetByte_ctl[6] = 0xFA;
                }

                vbar_channel_send(dev, iSetByte_ctl, 64);
            }
        }

        /// <summary>
        /// 對讀卡機發出開啟/關閉燈號的指令
        /// </summary>
        /// <param name="bswitch">true:開啟燈號 false:關閉燈號</param>
        protected void backlight(bool bswitch)
        {
            // Same seven-byte frame with command 0x24 in its own 64-byte buffer. Here byte 5 is
            // 0x01 for on and 0x00 for off, the reverse of controlScan, which gives checksums 0xDB
            // and 0xDA.
            if (dev != IntPtr.Zero)
            {
                if (bswitch)
                {
                    iSetByte[0] = 0x55;
                    iSetByte[1] = 0xAA;
                    iSetByte[2] = 0x24; // Command byte
                    iSetByte[3] = 1; // Data length
                    iSetByte[4] = 0x00;
                    iSetByte[5] = 0x01; // 2byte data
                    iSetByte[6] = 0xDB;
                }
                else
                {
                    iSetByte[0] = 0x55;
                    iSetByte[1] = 0xAA;
                    iSetByte[2] = 0x24; // Command byte
                    iSetByte[3] = 1; // Data length
                    iSetByte[4] = 0x00;
                    iSetByte[5] = 0x00; // 2byte data
                    iSetByte[6] = 0xDA;
                }
                vbar_channel_send(dev, iSetByte, 64);
            }
        }

        /// <summary>
        /// 連接 TX200 Reader
        /// </summary>
        /// <returns>連線狀態</returns>
        public bool Connect()
        {
            // The polling thread is started before the scan-enable frame goes out, so a reply to
            // it is already being read. On failure only Reading is cleared, since no thread was
            // started.
            bool bResult = openDevice();

            if (bResult)
            {
                StartReadThread();
                controlScan(true);
                return bResult;
            }
            StopReadThread();
            return bResult;
        }

        /// <summary>
        /// 關閉 TX200 Reader
        /// </summary>
        public void Close()
        {
            // Clearing Reading lets the polling loop end after its current receive, which waits up
            // to 200 ms. Join is skipped when Close runs on the polling thread itself, for example
            // from an OnReadData handler, because a thread joining itself would block forever. The
            // handle is closed only after the thread has left vbar_channel_recv.
            StopReadThread();
            if (ReadThread != Thread.CurrentThread) ReadThread?.Join(); // 等讀取執行緒離開接收後才關閉

            closeDevice();
        }

        /// <summary>
        /// 讀取指定的區塊
        /// </summary>
        /// <param name="block">指定區塊號碼</param>
        /// <param name="key">金鑰內容</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool ReadNfcBlock(byte block, byte[] key = null)
        {
            // A missing or short key becomes six zero bytes; a longer key contributes only its
            // first six.
            if (key == null || key.Length < 6) { key = new byte[6]; }
            // Frame layout: 0x55 0xAA, command, then a two-byte length with the low byte at 3 and
            // the high byte at 4, which counts the bytes between this five-byte head and the final
            // checksum. Key type, block and six key bytes make a length of 8, so the frame is 8 +
            // 6 = 14 bytes, the same sum ReadData uses.
            byte[] byteSndCmd = new byte[14];

                byteSndCmd[0] = 0x55;
                byteSndCmd[1] = 0xAA;
                byteSndCmd[2] = 0x51; // 讀卡指定區域
                byteSndCmd[3] = 0x08;
                byteSndCmd[4] = 0x00;
                byteSndCmd[5] = (byte)KeyType;
                byteSndCmd[6] = block;
                byteSndCmd[7] = key[0];
                byteSndCmd[8] = key[1];
                byteSndCmd[9] = key[2];
                byteSndCmd[10] = key[3];
                byteSndCmd[11] = key[4];
                byteSndCmd[12] = key[5];
                // GetCheckSum runs over the whole array while its last byte is still zero, so the
                // result equals the XOR of bytes 0 to 12. It must be computed before that slot is
                // filled.
                byteSndCmd[13] = GetCheckSum(byteSndCmd);

            // True only means the frame was fully handed to the device; any reply arrives on the
            // polling thread through OnReadData.
            return SendData(byteSndCmd);
        }

        /// <summary>
        /// 寫入資料到指定的區塊
        /// </summary>
        /// <param name="block">指定區塊號碼</param>
        /// <param name="data">存入資料</param>
        /// <param name="key">金鑰內容</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool WriteNfcBlock(byte block, byte[] data, byte[] key = null)
        {
            // Anything other than exactly 16 data bytes is rejected before a frame is built or
            // sent.
            if (data == null || data.Length != 16) { return false; }
            if (key == null || key.Length < 6) { key = new byte[6]; }

            // 30 bytes = 5 head + 24 payload (key type, block, 6 key bytes, 16 data bytes) + 1
            // checksum, matching the 24 written to byte 3.
            byte[] byteSndCmd = new byte[30];

            byteSndCmd[0] = 0x55;
            byteSndCmd[1] = 0xAA;
            byteSndCmd[2] = 0x52; // 寫卡指定區域
            byteSndCmd[3] = 24;
            byteSndCmd[4] = 0x00;
            byteSndCmd[5] = (byte)KeyType;
            byteSndCmd[6] = block;
            for (int i = 0; i < key.Length; i++)
            {
                byteSndCmd[7 + i] = key[i];
            }

            // Fill write data. 16bytes
            for (int i = 0; i < data.Length; i++)
            {
                byteSndCmd[13 + i] = data[i];
            }

            // As in ReadNfcBlock, the checksum slot is still zero while the XOR runs, so it adds
            // nothing to the result.
            byteSndCmd[29] = GetCheckSum(byteSndCmd);

            return SendData(byteSndCmd);

        }

        /// <summary>
        /// 設定讀卡模式
        /// </summary>
        /// <param name="mode">讀卡模式 主動模式或被動模式</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool SetReadMode(ReadMode mode)
        {
            // Fixed checksums follow the XOR rule: 0x55^0xAA^0x53^0x01^0x00 = 0xAD with data byte
            // 0x00, and 0xAC with data byte 0x01.
            byte[] byteSndCmd = new byte[7];

            byteSndCmd[0] = 0x55;
            byteSndCmd[1] = 0xAA;
            byteSndCmd[2] = 0x53; // 設定讀卡模式
            byteSndCmd[3] = 0x01;
            byteSndCmd[4] = 0x0;

            // ReadingMode changes as soon as the frame is built, whether or not the send below
            // succeeds.
            if (mode == ReadMode.Cmd)
            {
                byteSndCmd[5] = 0x01;
                byteSndCmd[6] = 0xAC;

                ReadingMode = ReadMode.Cmd;
            }
            else
            {
                byteSndCmd[5] = 0x00;
                byteSndCmd[6] = 0xAD;

                ReadingMode = ReadMode.Active;
            }

            return SendData(byteSndCmd);
        }

        /// <summary>
        /// LED 燈控制
        /// </summary>
        /// <param name="white">白燈</param>
        /// <param name="red">紅燈</param>
        /// <param name="green">綠燈</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool TurnBackLight(bool white, bool red, bool green)
        {
            byte[] led = new byte[7];

            led[0] = 0x55;
            led[1] = 0xAA;
            led[2] = 0x24; // LED 控制
            led[3] = 0x01;
            led[4] = 0x00;
            // Each colour sets one bit of the data byte: white 1, red 2, green 4. For example,
            // white and green give 5, and all off gives 0.
            byte bLED = 0;
            if (white) { bLED++; }
            if (red) { bLED += 2; }
            if (green) { bLED += 4; }
            led[5] = bLED;
            led[6] = GetCheckSum(led);
            return SendData(led);
        }

        /// <summary>
        /// Buzzer 控制
        /// </summary>
        /// <param name="OnOff">true:開啟Buzzer false:關Buzzer</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool TurnBuzzer(bool OnOff)
        {
            byte[] buzzer = new byte[7];

            buzzer[0] = 0x55;
            buzzer[1] = 0xAA;
            buzzer[2] = 0x25; // Buzzer 控制
            buzzer[3] = 0x01;
            buzzer[4] = 0x00;
            // The data byte starts at zero, so the increment yields 1 for on and leaves 0 for off.
            // Buzzer on gives 0x55^0xAA^0x25^0x01^0x00^0x01 = 0xDA.
            if (OnOff) { buzzer[5]++; }
            buzzer[6] = GetCheckSum(buzzer);
            return SendData(buzzer);
        }

        /// <summary>
        /// 掃描模式控制
        /// </summary>
        /// <param name="OnOff">true:啟用掃描模式 false:關閉掃描模式</param>
        /// <returns>傳送狀態。true:成功 false:失敗</returns>
        public bool TurnScan(bool OnOff)
        {
            byte[] scanMode = new byte[7];

            scanMode[0] = 0x55;
            scanMode[1] = 0xAA;
            scanMode[2] = 0x05; // 掃描模式控制
            scanMode[3] = 0x01;
            scanMode[4] = 0x00;
            // The polarity is inverted compared with the buzzer: on sends 0 and off sends 1. These
            // are the same seven bytes controlScan writes, but sent at their own length and
            // through SendData, so OnSendData is raised.
            if (!OnOff) { scanMode[5]++; }
            scanMode[6] = GetCheckSum(scanMode);
            return SendData(scanMode);
        }

        /// <summary>
        /// 讀取緩衝區的資料
        /// </summary>
        /// <returns>讀到的資料</returns>
        protected byte[] ReadData()
        {
            // Returns null when the buffer does not start with 0x55 0xAA or when the declared
            // length does not fit. A new zero-filled buffer is used for every call, so bytes from
            // an earlier frame cannot pass the header test.
            byte[] readBuffer = null;
            byte[] byteRecValue = new byte[1024];

            // This 200 ms wait bounds each loop turn, which is how the polling thread notices
            // Reading turning false.
            vbar_channel_recv(dev, byteRecValue, 1024, 200);

            if (byteRecValue[0] == 0x55 && byteRecValue[1] == 0xAA)
            {
                // The length is read low byte first from bytes 3 and 4, then 5 head bytes and 1
                // checksum are added. A block-read frame with byte 3 = 8 and byte 4 = 0 gives 14.
                // The largest value, 255 + 65280 + 6 = 65541, exceeds the 1024-byte buffer and is
                // rejected below.
                int iMaxLength = byteRecValue[3] + (byteRecValue[4] << 8);
                iMaxLength += 6;//head 5byte, checksum 1byte

                if (iMaxLength > byteRecValue.Length)
                {
                    return null;
                }

                // Only the declared frame length is copied out; anything after it in the buffer is
                // discarded.
                readBuffer = new byte[iMaxLength];

                for (int i = 0; i < iMaxLength; i++)
                {
                    readBuffer[i] = byteRecValue[i];
                }
            }
            return readBuffer;
        }

        /// <summary>
        /// 傳送資料到 Reader
        /// </summary>
        /// <param name="data">準備傳送的資料</param>
        /// <returns>傳送狀態</returns>
        public bool SendData(byte[] data)
        {
            // Success means the native send reported the whole array; only then is OnSendData
            // raised, synchronously on the caller's thread. A closed device returns false without
            // touching data, while an open one throws on a null array.
            bool bResult = false;
            if (dev != IntPtr.Zero)
            {
                if (vbar_channel_send(dev, data, data.Length) == data.Length)
                {
                    bResult = true;
                    OnSendData?.Invoke(data);
                }
            }
            return bResult;

        }

        /// <summary>
        /// 計算送、收資料時的檢查碼
        /// </summary>
        /// <param name="byteData">資料</param>
        /// <returns>檢查碼</returns>
        public static byte GetCheckSum(byte[] byteData)
        {
            // XOR of every byte, so zero bytes leave the result unchanged; callers rely on this by
            // running it while the checksum slot is still zero. For example, 0x55^0xAA = 0xFF.
            byte checkSum = 0;
            for (int i = 0; i < byteData.Length; i++)
            {
                checkSum ^= byteData[i];
            }
            return checkSum;
        }

        /// <summary>
        /// 啟動 Reader 持續接收資料的執行緒
        /// </summary>
        protected void StartReadThread()
        {
            // Reading is set before the thread starts so its exit test sees true. As a background
            // thread it does not keep the process alive. ReadThread is static, so every instance
            // shares it, and Close joins whichever thread was stored last.
            Reading = true;
            ReadThread = new Thread(new ThreadStart(ReadThreadMethod));
            ReadThread.IsBackground = true;
            ReadThread.Start();
        }

        /// <summary>
        /// 停止 Reader 持續接收資料的執行緒
        /// </summary>
        protected void StopReadThread()
        {
            // This only signals; the loop ends after its current ReadData returns, so a caller
            // that must wait has to join the thread as Close does.
            Reading = false;
        }

        /// <summary>
        /// 讀取 Reader 資料的執行緒
        /// </summary>
        protected void ReadThreadMethod()
        {
            // A do/while loop, so ReadData runs once even if Reading is already false.
            do
            {
                byte[] receivedData = ReadData();
                if (receivedData != null)
                {
                    // Byte 2 is the command: a 0x30 frame switches ReadingMode to Cmd, and 0x51,
                    // 0x52 and 0x53 need no handling here. Every frame, whatever its command, is
                    // then passed to OnReadData.
                    switch (receivedData[2])
                    {
                        case 0x30: // 被動模式操作確認 LED && 啟用掃描模式(CMDX06、CMDX0A)
                            ReadingMode = ReadMode.Cmd;
                            break;
                        case 0x51: // 讀卡指定區域 CMDX01
                            break;
                        case 0x52: // 寫卡指定區域 CMDX02
                            break;
                        case 0x53: // 設定讀卡模式 CMDX03
                            break;
                    }

                    // Handlers run on this background thread, so any Windows Forms control they
                    // update must be reached through Invoke.
                    OnReadData?.Invoke(receivedData);

                    receivedData = null;
                }
            } while (Reading);
        }
    }
}
