/*
 * Keeps the current language and its culture name for subclasses that look up messages by key.
 * Constructors route an enum, a culture name or an int code into SetLanguage, which updates both
 * fields together. If the language is unknown, the failure is reported and both fields stay at
 * English.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ATM;

namespace MultiLanguage
{
    // 值與語系清單(016)的 id 相同
    public enum Languages
    {
        English = 1,
        TraditionalChinese = 2,
        SimplifiedChinese = 3
    }

    public abstract class MultiLanguageController
    {
        // 語系 → 文化名稱(也是 Languages\Import 內語言檔的檔名)
        static readonly Dictionary<Languages, string> Cultures = new Dictionary<Languages, string>
        {
            { Languages.English, "en" },
            { Languages.TraditionalChinese, "zh-TW" },
            { Languages.SimplifiedChinese, "zh-CN" }
        };
        protected Languages language = Languages.English;
        protected Languages defaultLanguage = Languages.English;
        public string cultureName { get; protected set; } = "en";

        protected MultiLanguageController()
        {
        }

        protected MultiLanguageController(Languages language)
        {
            SetLanguage(language);
        }

        protected MultiLanguageController(string cultureName)
        {
            try
            {
                SetLanguage(GetLanguage(cultureName));
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), cultureName);
            }
        }

        /// <summary>
        /// The cast isn't checked: a code of 4 reaches SetLanguage, the dictionary lookup throws
        /// KeyNotFoundException, and the controller stays on English.
        /// </summary>
        protected MultiLanguageController(int languageCode)
        {
            SetLanguage((Languages)languageCode);
        }

        public void SetLanguage(Languages language)
        {
            try
            {
                // The indexer throws before either field is assigned, so cultureName and language
                // never disagree after a failed call.
                cultureName = Cultures[language];
                this.language = language;
            }
            catch (Exception ex)
            {
                AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), language);
            }
        }

        // 文化名稱或檔名 ("en", "zh-TW") → Languages; 不認得時丟出例外(載入語言檔時略過該檔)
        public Languages GetLanguage(string name)
        {
            // Matches culture names ignoring case, so "ZH-tw" gives TraditionalChinese.
            return Cultures.First(x => string.Equals(x.Value, name, StringComparison.OrdinalIgnoreCase)).Key;
        }

        public abstract string GetMessage(Languages language, string key, params object[] para);
        public abstract string GetMessage(string key, params object[] para);
        public abstract string GetMessageDefault(string key, params object[] para);

        // MessageX 的名稱就是語言檔的 key
        public string GetMessageDefault(MessageX key, MessageType type, params object[] para)
        {
            // The type argument isn't passed on, so M and U keys go through the same lookup.
            return GetMessageDefault(key.ToString(), para);
        }
    }
}
