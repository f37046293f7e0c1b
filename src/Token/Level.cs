/*
 * Keeps a persisted unsigned counter for one consumable and judges it against a low and a high
 * limit. The constructor loads Level, Max and Min from one INI section and writes them straight
 * back. SetLevel and the arithmetic operators change Value in place and then call CheckOK. Each of
 * those calls writes the new Level back to the same section. CheckOK sets OK and Message, raises
 * LowAlert or FullAlert, and then has RefreshUI redraw the bound control. Every member catches its
 * own exceptions and reports them through ATM.AtmForm.NewException instead of throwing.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Token
{
    public class Level
    {
        public static explicit operator uint(Level level)
        {
            return level.Value;
        }

        /// <summary>
        /// Fallbacks used when the INI section lacks a key. With Min 0 and Max 0xFFFFFFFF, Low and
        /// Full can never be true, so a fresh section always checks OK until real limits are set.
        /// </summary>
        public static class Initial
        {
            public const UInt32 Max = 0xFFFFFFFF;
            public const UInt32 Min = 0;
            public const UInt32 Value = 0;
        }

        #region Data

        /// <summary>
        /// Holds the value store for the file opened in the constructor. The operators and setters
        /// write through it, so a Level whose constructor failed has a null INI, and its writes end
        /// up in the catch blocks.
        /// </summary>
        private io.api.clsIni INI { get; set; }
        private string iniSection { get; set; }

        public io.api.DeviceID Device { get; protected set; } 

        public UInt32 Value { get; protected set; } 

        public UInt32 Max { get; protected set; } 

        public UInt32 Min { get; protected set; }

        /// <summary>
        /// Both limits are exclusive. With Min 10 and Max 100, a Value of 100 is still OK, 101 is
        /// Full, and 9 is Low.
        /// </summary>
        public bool Full { get { return Value > this.Max; } }

        public bool Low { get { return Value < this.Min; } }

        public bool OK { get; set; }

        /// <summary>
        /// Receives the localized, trimmed message and the Level that raised it.
        /// </summary>
        public delegate void AlertCallBack(string message, Level level);
        public event AlertCallBack FullAlert;
        public event AlertCallBack LowAlert;

        public Control ControlUI { get; set; }


        public string Message { get; set; } = "";
        public bool ShowPercent { get; set; }

        /// <summary>
        /// 多國語系。
        /// </summary>
        public static ATM.ClientMultiLanguageController MultiLanguage { get; set; }
        #endregion Data

        /// <summary>
        /// 耗材等級，回應機型容量。
        /// </summary>
        /// <param name="iniSection">寫入設定檔用的 Section。</param>
        public Level(string iniSection = "TOKEN", io.api.DeviceID device = io.api.DeviceID.Flat100A)
        {
            try
            {
                var fileNameOld = Environment.CurrentDirectory + @"\DeviceLevel.ini";
                var fileName = Environment.CurrentDirectory + @"\Token\DeviceLevel.ini";

                try { ATM.Global.CopyFrom(fileName, new string[] { fileNameOld }); }
                catch (Exception ex)
                {
                    ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
                }

                // Device is assigned before CheckOK because CheckOK uses it for the message lookup
                // and to strip the device prefix.
                this.INI = new io.api.clsIni(fileName);
                this.iniSection = iniSection;
                this.Value = INI.ReadUnsignedInteger(iniSection, "Level", Initial.Value);
                this.Max = INI.ReadUnsignedInteger(iniSection, "Max", Initial.Max);
                this.Min = INI.ReadUnsignedInteger(iniSection, "Min", Initial.Min);
                // The values just read, which may be the defaults, are written back so that later
                // edits of the file find the keys present.
                INI.WriteUnsignedInteger(iniSection, "Level", Value);
                INI.WriteUnsignedInteger(iniSection, "Max", this.Max);
                INI.WriteUnsignedInteger(iniSection, "Min", this.Min);
                this.Device = device;
                this.CheckOK();
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), iniSection, device);
            }
        }

        /// <summary>
        /// This hides object.ToString rather than overriding it, so it runs only when the static
        /// type is Level. It formats with group separators: 12345 gives "12,345" under a culture
        /// that uses commas.
        /// </summary>
        public new string ToString()
        {
            return Value.ToString("N0");
        }

        /// <summary>
        ///直接設定值。
        /// </summary>
        public void SetLevel(UInt32 level)
        {
            try
            {
                this.Value = level;
                this.CheckOK();
                INI.WriteUnsignedInteger(iniSection, "Level", Value);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
        }

        /// <summary>
        /// This stores and persists the new limits but does not call CheckOK. OK, Message and the
        /// control keep their old state until the level next changes.
        /// </summary>
        public void SetLimit(UInt32 min, UInt32 max)
        {
            try
            {
                this.Max = max;
                this.Min = min;
                INI.WriteUnsignedInteger(iniSection, "Max", Max);
                INI.WriteUnsignedInteger(iniSection, "Min", Min);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), min, max);
            }
        }

        /// <summary>
        /// The increment saturates at UInt32.MaxValue instead of wrapping. Like every arithmetic
        /// operator here, it mutates the instance passed in and returns that same object. Any other
        /// reference to the Level therefore sees the change.
        /// </summary>
        public static Level operator ++(Level level)
        {
            try
            {
                if (level.Value < UInt32.MaxValue)
                {
                    level.Value++;
                }
                level.CheckOK();
                level.INI.WriteUnsignedInteger(level.iniSection, "Level", level.Value);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return level;
        }
        public static Level operator --(Level level)
        {
            try
            {
                // The decrement stops at 0 rather than wrapping to UInt32.MaxValue.
                if (level.Value > 0)
                {
                    level.Value--;
                }
                level.CheckOK();
                level.INI.WriteUnsignedInteger(level.iniSection, "Level", level.Value);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return level;
        }
        public static Level operator +(Level level, UInt32 add)
        {
            try
            {
                if (level.Value + add <= UInt32.MaxValue)
                {
                    level.Value += add;
                }
                else
                {
                    level.Value = UInt32.MaxValue;
                }
                level.CheckOK();
                level.INI.WriteUnsignedInteger(level.iniSection, "Level", level.Value);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return level;
        }
        /// <summary>
        /// If the subtraction would go below zero, it clamps to 0. A Value of 3 minus 5 gives 0.
        /// </summary>
        public static Level operator -(Level level, UInt32 minus)
        {
            try
            {
                if (level.Value >= minus)
                {
                    level.Value -= minus;
                }
                else
                {
                    level.Value = 0;
                }
                level.CheckOK();
                level.INI.WriteUnsignedInteger(level.iniSection, "Level", level.Value);
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return level;
        }

        /// <summary>
        /// A null level is caught and yields false. That is why, for a null level, both `&gt;` and
        /// `&lt;=` return false.
        /// </summary>
        public static bool operator >(Level level, UInt32 value)
        {
            var result = false;
            try
            {
                result = level.Value > value;
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return result;
        }

        public static bool operator <(Level level, UInt32 value)
        {
            var result = false;
            try
            {
                result = level.Value < value;
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return result;
        }

        public static bool operator >=(Level level, UInt32 value)
        {
            var result = false;
            try
            {
                result = level.Value >= value;
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return result;
        }

        public static bool operator <=(Level level, UInt32 value)
        {
            var result = false;
            try
            {
                result = level.Value <= value;
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), level);
            }
            return result;
        }
        public bool CheckOK()
        {
            try
            {
                // OK is cleared first, so if the message lookup throws, for example while
                // MultiLanguage is unset, the method reports not OK.
                this.OK = false;
                if (Low)
                {
                    this.Message = MultiLanguage.GetMessageDefault(74, ATM.MessageType.M, Device).Trim();
                    if (this.LowAlert != null)
                    {
                        this.LowAlert(this.Message, this);
                    }
                }
                else if (Full)
                {
                    this.Message = MultiLanguage.GetMessageDefault(75, ATM.MessageType.M, Device).Trim();
                    if (this.FullAlert != null)
                    {
                        this.FullAlert(this.Message, this);
                    }
                }
                else
                {
                    this.OK = true;
                    this.Message = "NORMAL";
                }
                // This removes the device name followed by a space from the localized text. For
                // the "NORMAL" case it normally changes nothing.
                this.Message = this.Message.Replace(string.Format("{0} ", Device), "");
                // The control is refreshed on every check, including the constructor's check,
                // before any caller can act on the alert.
                this.RefreshUI();
                return this.OK;
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return this.OK;
        }

        public void RefreshUI()
        {
            try
            {
                if (this.ControlUI != null)
                {
                    if (ShowPercent)
                    {
                        double currentvalue = Value;
                        double maxvalue = Max;
                        // The ratio is rounded up to whole percent before P0 formatting. Value 37
                        // and Max 200 give 0.185, then 18.5 becomes 19, then 0.19, shown as "19%".
                        double fillRate = Math.Ceiling((currentvalue / maxvalue) * 100) / 100;
                        this.ControlUI.Text = fillRate.ToString("P0");
                    }
                    else
                    {
                        this.ControlUI.Text = this.ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
        }
    }
}
