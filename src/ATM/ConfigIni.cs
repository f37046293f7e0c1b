/*
 * Typed access to an INI settings file shared by the whole program. Each setting is a static
 * Config.Parameters<T> that pairs a section and key with a cached value of type T. Reads go
 * through clsIni and Convert.ChangeType, and writes store the value's ToString form. Exceptions
 * are handed to AtmForm.NewException instead of being thrown. Load reads every setting once to
 * fill its cache, and writes most of them back so the file gains an entry for each key; later code
 * compares settings with == or calls Get, which re-read the file each time.
 */
using io.api;
using System;
using System.Net;
using System.Reflection;

namespace ATM
{
    public static class Config
    {
        /// <summary>
        /// Created when Config is first used. The path is built from the process's current working
        /// directory at that moment, not from the executable's folder, so which file is found
        /// depends on how the program was started.
        /// </summary>
        public static clsIni Ini { get; set; } = new clsIni(Environment.CurrentDirectory + "\\Config.ini");
        /// <summary>
        /// Reports the exception through the form's NewException delegate, along with the failing
        /// method and its arguments. When no handler is attached, ?.Invoke does nothing and the
        /// exception is dropped.
        /// </summary>
        private static void CatchException(Exception ex, MethodBase method, params object[] args)
        {
            AtmForm.NewException?.Invoke(ex, method, args);
        }

        /// <summary>
        /// Binds one INI key to type T. Value caches the last result of Get and serves as the
        /// fallback for the parameterless Get, so a fresh instance falls back to default(T).
        /// </summary>
        public class Parameters<T>
        {
            public string Section { get; set; }
            public string ID { get; set; }
            public T Value { get; set; }

            public Parameters(string section, string id)
            {
                try
                {
                    // The section and key are stored as the upper-cased result of SeparateBy, so
                    // the names in the file are that transformed form rather than the strings
                    // passed in. If this throws, Section and ID stay null and the failure is only
                    // reported.
                    Section = Global.SeparateBy(section, '_').ToUpper();
                    ID = Global.SeparateBy(id, '_').ToUpper();
                }
                catch (Exception ex)
                {
                    CatchException(ex, MethodBase.GetCurrentMethod(), section, id);
                }
            }
            public T Get()
            {
                // Uses the cached Value as the fallback. For a string parameter that has never
                // been read, Value is null, so the call below throws on ToString and null comes
                // back.
                return Get(Value);
            }
            public T Get(T defaultValue)
            {
                try
                {
                    // defaultValue must be non-null. A null throws here, lands in the catch and is
                    // returned unchanged.
                    var stringValue = defaultValue.ToString();
                    var read = Ini.ReadString(Section, ID, stringValue);
                    // ChangeType parses the text into T: bool accepts True or False in any letter
                    // case, and int takes a number in the current culture. Example: LogDays
                    // holding abc throws FormatException, so Value becomes the default 30 and the
                    // error is reported.
                    Value = (T)Convert.ChangeType(read, typeof(T));
                }
                catch (Exception ex)
                {
                    Value = defaultValue;
                    CatchException(ex, MethodBase.GetCurrentMethod(), defaultValue);
                }
                return Value;
            }

            public void Set(T value)
            {
                try
                {
                    // Stores the ToString form, so a bool is written as True or False, which
                    // ChangeType reads back. Value is not updated here, so the cache keeps the
                    // last read until the next Get.
                    Ini.WriteString(Section, ID, value.ToString());
                }
                catch (Exception ex)
                {
                    CatchException(ex, MethodBase.GetCurrentMethod(), value);
                }
            }
            /// <summary>
            /// Writes back whatever Get returned, so the file carries an entry for the key
            /// afterwards. If parsing failed, the default overwrites the unreadable text.
            /// </summary>
            public T GetSet(T defaultValue)
            {
                var value = Get(defaultValue);
                this.Set(value);
                return value;
            }

            /// <summary>
            /// Calls Get on every comparison, so each use re-reads the file and refreshes Value. A
            /// null left operand throws NullReferenceException, which is not caught here.
            /// </summary>
            public static bool operator ==(Parameters<T> left, T right)
            {
                return left.Get().Equals(right);
            }
            public static bool operator !=(Parameters<T> left, T right)
            {
                return !(left == right);
            }
            /// <summary>
            /// Equals and GetHashCode keep object identity; only the comparison against a T value
            /// reads the setting.
            /// </summary>
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        public static void Load()
        {
            try
            {
                //Debug
                Debug.Enabled.Get(false);
                // The Debug settings use Get only, so they are cached in memory but never written
                // to the file.
                Debug.UUID.Get("");
                Debug.MachineSN.Get("");
                Debug.Store.Get("");
                Debug.BranchID.Get("");
                Debug.ClientID.Get("");
                Debug.CashierID.Get("");

                //IOBoard
                IOBoard.LogDays.GetSet(30);
                IOBoard.FetchLightSec.GetSet(15);
                IOBoard.Currency.GetSet(io.api.Currency.TWD.ToString());
                IOBoard.UcaProtocol.GetSet(io.api.UCA.Vender.Tranysis.ToString());

                TokenIN.Enabled.GetSet(false);
                CardReader.Enabled.GetSet(false);

                //Miteren
                if (Debug.Enabled == true)
                {
                    // Debug.Enabled is read above before this check, so its cached value serves as
                    // the fallback when == re-reads it. Only the default passed to GetSet depends
                    // on the debug flag.
                    Miteren.Origin.GetSet("http://platform-test.example");
                }
                else
                {
                    Miteren.Origin.GetSet("http://platform.example:5000");
                }

                //LocalServer
                LocalServer.IP.GetSet("apserver.example");
                LocalServer.Port.GetSet(1234);
                LocalServer.PingSec.GetSet(10);

                //WebUI
                WebUI.URL.GetSet("http://localhost:8084/templates/quantum/1.html");
                WebUI.Folder.GetSet(@"C:\atm_web");
                WebUI.IdleSec.GetSet(300);
                WebUI.LongIdleSec.GetSet(3600);
                WebUI.HomePage.GetSet(1);

                //Cashier
                Cashier.IP.GetSet(IPAddress.Broadcast.ToString());
                Cashier.SendPort.GetSet(2235);
                Cashier.ListenPort.GetSet(2236);

                //Printer
                Printer.Com.GetSet("COM10");
                Printer.Enabled.GetSet(false);
                Printer.TargetEOD.GetSet(WinPosPrinter.Target.LOCAL_SERVER.ToString());

                //Language
                Language.Management.GetSet("en");
                Language.TimeDisplayFormat.GetSet(Global.TimeDisplayFormat);
                Language.DateDisplayFormat.GetSet(Global.DateDisplayFormat);

                //Staff
                Staff.OutOfService.GetSet(true);
                Staff.MultipleShifts.GetSet(false);
                Staff.AutoLogin.GetSet(true);
                Staff.EmptyBoxesAtEOD.GetSet(true);

                Promo.Visible.GetSet(true);
                Promo.Enabled.GetSet(false);
                Promo.Countdown.GetSet(60);
                // Checked after both Promo reads, so a hidden promo is stored as disabled even if
                // the file enabled it. Promo.Enabled's cached Value still holds the earlier read
                // until its next Get.
                if(Promo.Visible == false)
                {
                    Promo.Enabled.Set(false);
                }

                Game.ForExchange.GetSet(false);
                Game.ForExtraToken.GetSet(false);
            }
            catch (Exception ex)
            {
                // An exception that escapes the per-setting handlers stops the remaining settings
                // from loading.
                CatchException(ex, MethodBase.GetCurrentMethod());
            }
        }
        public static class Debug
        {
            /// <summary>
            /// Each group's Section is declared before its Parameters fields because static
            /// initializers run in textual order. If it were moved below them, it would still be
            /// null when passed to the constructors.
            /// </summary>
            public static string Section = "Debug";
            public static Parameters<bool> Enabled = new Parameters<bool>(Section, "Enabled");
            public static Parameters<string> UUID = new Parameters<string>(Section, "UUID");
            public static Parameters<string> MachineSN = new Parameters<string>(Section, "MachineSN");
            public static Parameters<string> Store = new Parameters<string>(Section, "Store");
            public static Parameters<string> BranchID = new Parameters<string>(Section, "BranchID");
            public static Parameters<string> ClientID = new Parameters<string>(Section, "ClientID");
            public static Parameters<string> CashierID = new Parameters<string>(Section, "CashierID");
        }
        public static class IOBoard
        {
            public static string Section = "IOBoard";
            public static Parameters<int> LogDays = new Parameters<int>(Section, "LogDays");
            public static Parameters<int> FetchLightSec = new Parameters<int>(Section, "FetchLightSec");
            public static Parameters<string> Currency = new Parameters<string>(Section, "Currency");
            /// <summary>
            /// The stored key comes from the constructor string UcaProtocal, not from the field
            /// name.
            /// </summary>
            public static Parameters<string> UcaProtocol = new Parameters<string>(Section, "UcaProtocal");
        }
        public static class TokenIN
        {
            public static string Section = "TokenIN";
            public static Parameters<bool> Enabled = new Parameters<bool>(Section, "Enabled");
        }
        public static class CardReader
        {
            public static string Section = "CardReader";
            public static Parameters<bool> Enabled = new Parameters<bool>(Section, "Enabled");
        }
        public static class Miteren
        {
            public static string Section = "Miteren";
            public static Parameters<string> Origin = new Parameters<string>(Section, "Origin");
        }
        public static class LocalServer
        {
            public static string Section = "LocalServer";
            public static Parameters<string> IP = new Parameters<string>(Section, "IP");
            public static Parameters<int> Port = new Parameters<int>(Section, "Port");
            public static Parameters<int> PingSec = new Parameters<int>(Section, "PingSec");
        }
        public static class WebUI
        {
            public static string Section = "WebUI";
            public static Parameters<string> URL = new Parameters<string>(Section, "URL");
            public static Parameters<string> Folder = new Parameters<string>(Section, "Folder");
            public static Parameters<int> IdleSec = new Parameters<int>(Section, "IdleSec");
            public static Parameters<int> LongIdleSec = new Parameters<int>(Section, "LongIdleSec");
            public static Parameters<int> HomePage = new Parameters<int>(Section, "HomePage");
        }
        public static class Cashier
        {
            public static string Section = "Cashier";
            public static Parameters<string> IP = new Parameters<string>(Section, "IP");
            public static Parameters<int> SendPort = new Parameters<int>(Section, "SendPort");
            public static Parameters<int> ListenPort = new Parameters<int>(Section, "ListenPort");
        }
        public static class Printer
        {
            public static string Section = "Printer";
            public static Parameters<string> Com = new Parameters<string>(Section, "Com");
            public static Parameters<bool> Enabled = new Parameters<bool>(Section, "Enabled");
            public static Parameters<string> TargetEOD = new Parameters<string>(Section, "TargetEOD");
        }
        public static class Language
        {
            public static string Section = "Language";
            public static Parameters<string> Management = new Parameters<string>(Section, "Management");
            public static Parameters<string> TimeDisplayFormat = new Parameters<string>(Section, "TimeDisplayFormat");
            public static Parameters<string> DateDisplayFormat = new Parameters<string>(Section, "DateDisplayFormat");
        }
        public static class Staff
        {
            public static string Section = "Staff";
            public static Parameters<bool> OutOfService = new Parameters<bool>(Section, "OutOfService");
            public static Parameters<bool> MultipleShifts = new Parameters<bool>(Section, "MultipleShifts");
            public static Parameters<bool> AutoLogin = new Parameters<bool>(Section, "AutoLogin");
            public static Parameters<bool> EmptyBoxesAtEOD = new Parameters<bool>(Section, "EmptyBoxesAtEOD");
        }
        public static class Promo
        {
            public static string Section = "Promo";
            public static Parameters<bool> Visible = new Parameters<bool>(Section, "Visible");
            public static Parameters<bool> Enabled = new Parameters<bool>(Section, "Enabled");
            public static Parameters<int> Countdown = new Parameters<int>(Section, "Countdown");
        }
        public static class Game
        {
            public static string Section = "Game";
            public static Parameters<bool> ForExchange = new Parameters<bool>(Section, "ForExchange");
            public static Parameters<bool> ForExtraToken = new Parameters<bool>(Section, "ForExtraToken");
        }
    }
}
