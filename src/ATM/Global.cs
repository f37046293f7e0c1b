/*
 * Static helpers used across the application: Big5-aware text measuring, UI-thread marshalling,
 * string, file and dictionary extensions, JSON checks and a JSON POST helper. The date helpers
 * pair storage formats (DateFormat, TimeFormat) with display formats. The parsers read storage or
 * display text, and DisplayTime and DisplayDate rewrite storage text in display form. Parse and
 * directory failures are reported through AtmForm.NewException when it is set, and a fallback
 * value is returned instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public static class Global
    {
        /// <summary>
        /// Reads two characters at a time as base-16, so "0AFF" yields {0x0A, 0xFF}; an odd
        /// trailing character is ignored, and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] HexToBytes(string hexString)
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < (hexString.Length / 2); i++)
            {
                result.Add(Convert.ToByte(hexString.Substring(2 * i, 2), 16));
            }
            return result.ToArray();
        }

        /// <summary>
        /// When called from another thread, Invoke blocks until the action finishes on the
        /// control's UI thread; on the UI thread the action runs inline.
        /// </summary>
        public static void InvokeIfRequired(this Control control, MethodInvoker action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action.Invoke();
            }
        }

        public static string DayOfWeekIn(string culture, DateTime inputDT)
        {
            string text = inputDT.ToString("dddd", new CultureInfo(culture));
            // Only the zh-TW name is cut to its final character; other cultures return the full
            // "dddd" weekday name.
            if (culture == "zh-TW")
            {
                //removes unnecessary strings from the cultureinfo class such as "星期"
                text = text.Substring(text.Length - 1);
            }
            return text;
        }

        /// <summary>
        /// Counts bytes in code page 950 (Big5), where ASCII takes one byte and Chinese characters
        /// take two, so "A中" measures 3 while its Length is 2.
        /// </summary>
        public static int GetBig5Width(string text)
        {
            return Encoding.GetEncoding(950).GetBytes(text).Length;
        }

        /// <summary>
        /// Counts chars in U+4E00 to U+9FA5, the basic CJK Unified Ideographs block; punctuation
        /// and fullwidth forms are not counted.
        /// </summary>
        public static int CountChineseChar(string text)
        {
            int result = 0;

            foreach (char chr in text)
            {
                int unicode = chr;
                if (0x4e00 <= unicode && unicode <= 0x9fa5)
                {
                    result += 1;
                }
            }

            return result;
        }

        public static int ChineseCharCount(this string text)
        {
            return CountChineseChar(text);
        }

        /// <summary>
        /// Searches public static fields only, not properties, and returns the name of the first
        /// field whose value's ToString equals value, or "" when none matches.
        /// </summary>
        public static string GetPropertyName(Type typeClass, string value)
        {
            List<FieldInfo> fields = typeClass.GetFields(BindingFlags.Static | BindingFlags.Public).ToList();
            FieldInfo field = fields.Find(x => x.GetValue(null).ToString() == value);

            return field?.Name ?? "";
        }

        /// <summary>
        /// Moves the first existing file in pathHistory to pathNew and stops. The source is deleted
        /// only after the copy succeeds, Copy throws if pathNew exists, and false means no
        /// candidate existed.
        /// </summary>
        public static bool CopyFrom(this string pathNew, IEnumerable<string> pathHistory)
        {
            foreach (var pathOld in pathHistory)
            {
                if (File.Exists(pathOld))
                {
                    File.Copy(pathOld, pathNew, false);
                    File.Delete(pathOld);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A still-running task is returned unchanged, so callers must keep the returned task for
        /// the next call to see it; IsCompleted is already true for canceled and faulted tasks.
        /// </summary>
        public static Task RunOne(this Task task, Action action)
        {
            if (task == null || task.IsCompleted || task.IsCanceled || task.IsFaulted)
            {
                task = Task.Run(action);
            }

            return task;
        }

        public static Dictionary<TKey, TValue> Set<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue value) 
        { 
            if(dic.ContainsKey(key)) 
            {
                dic[key] = value;
            }
            else
            {
                dic.Add(key, value);
            }
            return dic; 
        }

        public static string SeparateBy(this string source, char spacer)
        {
            // Wraps each capital-plus-lowercase run in spacers, trims the ends and collapses
            // doubles: "CashType" with '_' gives "_Cash__Type_", then "Cash_Type"; an all-caps run
            // stays joined, so "ATMForm" gives "ATM_Form".
            return Regex.Replace(source, "[A-Z]([a-z]+)", m => $"{spacer}{m}{spacer}").Trim(spacer).Replace($"{spacer}{spacer}", $"{spacer}");
        }

        /// <summary>
        /// The same pattern holds for all four parsers: exact parse with the invariant culture, and
        /// on a null source or a format mismatch the error is reported and DateTime.MinValue is
        /// returned.
        /// </summary>
        public static DateTime TimeOf(object source)
        {
            try
            {
                return DateTime.ParseExact(source.ToString(), TimeFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return DateTime.MinValue;
        }

        public static DateTime DateOf(object source)
        {
            try
            {
                return DateTime.ParseExact(source.ToString(), DateFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return DateTime.MinValue;
        }

        public static DateTime TimeOfDisplay(object source)
        {
            try
            {
                return DateTime.ParseExact(source.ToString(), TimeDisplayFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return DateTime.MinValue;
        }

        public static DateTime DateOfDisplay(object source)
        {
            try
            {
                return DateTime.ParseExact(source.ToString(), DateDisplayFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Reorders storage "yyyy-MM-dd HH:mm:ss" text into "MM-dd-yyyy HH:mm:ss"; unparseable
        /// input prints DateTime.MinValue in display form.
        /// </summary>
        public static string DisplayTime(object source)
        {
            return TimeOf(source).ToString(TimeDisplayFormat);
        }

        public static string DisplayDate(object source)
        {
            return DateOf(source).ToString(DateDisplayFormat);
        }

        /// <summary>
        /// Adds only immediate subdirectories; a missing path leaves the list unchanged, and access
        /// errors are reported, not thrown.
        /// </summary>
        public static List<string> AddSubDirectoryOf(this List<string> list, string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    list.AddRange(Directory.GetDirectories(path));
                }
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), list, path);
            }
            return list;
        }

        public static bool IsValidJson(this string text)
        {
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static T ToEnum<T>(this string text)
        {
            return (T)Enum.Parse(typeof(T), text);
        }

        /// <summary>
        /// The request is sent at once. The started task blocks until the response arrives, then on
        /// success deserializes the body, calls httpSuccess and returns the object, or on a
        /// non-success status calls httpFailed and yields default. Network or callback exceptions
        /// fault the task, and a setup exception makes the method return null.
        /// </summary>
        public static Task<TResponse> HttpPostJson<TResponse>(this Uri uri, string content, Action<TResponse> httpSuccess = null, Action<HttpResponseMessage> httpFailed = null)
        {
            Task<TResponse> task = null;
            Task<HttpResponseMessage> taskResponse;
            
            try
            {
                HttpClient client = new HttpClient();
                HttpRequestMessage message = new HttpRequestMessage();
                
                message.RequestUri = uri;
                message.Method = HttpMethod.Post;
                message.Content = new StringContent(content, Encoding.UTF8, "application/json");

                taskResponse = client.SendAsync(message);

                task = new Task<TResponse>(() =>
                {

                    taskResponse.Wait();
                    HttpResponseMessage response = taskResponse.Result;

                    if(response.IsSuccessStatusCode)
                    {
                        using (HttpContent hc = response.Content)
                        {
                            Task<string> result = hc.ReadAsStringAsync();
                            result.Wait();

                            TResponse tar_obj = JsonConvert.DeserializeObject<TResponse>(result.Result);

                            httpSuccess?.Invoke(tar_obj);

                            return tar_obj;
                        }
                    }
                    else
                    {
                        httpFailed?.Invoke(response);
                        return default(TResponse);
                    }

                });

                task.Start();

            }
            catch { }

            return task;
        }

        /// <summary>
        /// These static, settable formats govern every parse and display call, so changing one
        /// affects all callers.
        /// </summary>
        public static string DateFormat { get; set; } = "yyyy-MM-dd";
        public static string TimeFormat { get; set; } = "yyyy-MM-dd HH:mm:ss";

        public static string DateDisplayFormat { get; set; } = "MM-dd-yyyy";
        public static string TimeDisplayFormat { get; set; } = "MM-dd-yyyy HH:mm:ss";
    }
}
