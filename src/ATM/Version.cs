/*
 * Holds the version strings the machine reports for its components. Each string starts as
 * NOT_DETECTED. ReadAssembly fills only ATM, IO_DLL and SOCKET_DLL, using the file version
 * resources of the running assembly and of two DLLs in the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ATM
{
    /// <summary>
    /// 七合一的版號，設備接上網路時送出的版號
    /// </summary>
    public static class Version
    {
        /// <summary>
        /// Read once, as each property's initial value when the class is first used. Changing this
        /// field later does not alter properties already initialized.
        /// </summary>
        public static string NOT_DETECTED = "NOT DETECTED";

        /// <summary>
        /// 主程式版號
        /// </summary>
        public static string ATM { get; set; } = NOT_DETECTED;

        /// <summary>
        /// 一體機 Web 版號
        /// </summary>
        public static string WEB { get; set; } = NOT_DETECTED;

        /// <summary>
        /// I/O主板
        /// </summary>
        public static string IO_BOARD { get; set; } = NOT_DETECTED;

        public static string IO_PRODUCT { get; set; } = NOT_DETECTED;

        /// <summary>
        /// ATM控制連接DLL
        /// 會隨著 I/O主板是否連接而更新為 偵測值 I/ODLL.DLL
        /// </summary>
        public static string IO_DLL { get; set; } = NOT_DETECTED;

        /// <summary>
        /// 點徽的型號與版號
        /// kopica15wPM.dll
        /// </summary>
        public static string BILL_ACCEPTOR { get; set; } = NOT_DETECTED;

        /// <summary>
        /// IpSocket.dll
        /// </summary>
        public static string SOCKET_DLL { get; set; } = NOT_DETECTED;

        /// <summary>
        /// 廠商欄位可填寫上新型號
        /// </summary>
        public static string Cabinet { get; set; } = NOT_DETECTED;

        /// <summary>
        /// 發卡器型號
        /// </summary>
        public static string TokenType { get; set; } = NOT_DETECTED;


        public static void ReadAssembly()
        {
            try
            {
                var _assembly = Assembly.GetExecutingAssembly();
                ATM = FileVersionInfo.GetVersionInfo(_assembly.Location).FileVersion;
                // The DLL paths are built with a backslash separator. The three reads share one
                // try, so if io.api.dll cannot be read, ATM is already set but SOCKET_DLL is never
                // read. The exception goes to AtmForm.NewException.
                IO_DLL = FileVersionInfo.GetVersionInfo(Path.GetDirectoryName(_assembly.Location) + @"\io.api.dll").FileVersion;
                SOCKET_DLL = FileVersionInfo.GetVersionInfo(Path.GetDirectoryName(_assembly.Location) + @"\IpSocket.dll").FileVersion;
            }
            catch (Exception ex) { AtmForm.NewException.Invoke(ex, MethodBase.GetCurrentMethod()); }
        }
    }
}
