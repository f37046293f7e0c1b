/*
 * Loads per-language message tables from JSON files in the import folder into one static
 * dictionary that every instance shares, then formats messages from it. Each constructor first
 * sets the current language, either English for the parameterless one or whatever the base class
 * derives from its argument, and then calls LoadLanguageDictionary. Only the first call reads
 * files; later instances reuse the filled table. Each file name without extension is turned into a
 * language by the base class's GetLanguage. Load and lookup failures are passed to
 * AtmForm.NewException, and a failed lookup returns an empty string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using MultiLanguage;
using System.Reflection;

namespace ATM
{
  public class Language: JsonFormat
  {
    public int id { get; set; } = 1;
    public string inline { get; set; } = "English";
    public string tag { get; set; } = "en";
    public bool default_language { get; set; } = true;
  }

  public class ClientMultiLanguageController : MultiLanguageController
  {
    public string path = AtmForm.LanguageFolder + "Import\\";
    /// <summary>
    /// Static and null until the first load, so the import folder is read once per process,
    /// whichever constructor runs first.
    /// </summary>
    static IDictionary<Languages, IDictionary<string, string>> LanguageDictionary;


    public ClientMultiLanguageController()
    {
      SetLanguage(GetDefaultLanguages());
      LoadLanguageDictionary();
    }

    public ClientMultiLanguageController(Languages language) : base(language)
    {
      LoadLanguageDictionary();
    }

    public ClientMultiLanguageController(string cultureName) : base(cultureName)
    {
      LoadLanguageDictionary();
    }

    public ClientMultiLanguageController(int languageCode) : base(languageCode)
    {
      LoadLanguageDictionary();
    }
    public void CatchException(Exception ex, MethodBase method, params object[] args)
    {
      AtmForm.NewException?.Invoke(ex, method, args);
    }
    public void LoadLanguageDictionary()
    {
      if (LanguageDictionary == null)
      {
        // CreateDirectory returns the existing folder when it is already there, so an empty or new
        // folder yields an empty table rather than an exception.
        DirectoryInfo directory = Directory.CreateDirectory(path);
        LanguageDictionary = new Dictionary<Languages, IDictionary<string, string>>();
        foreach (FileInfo file in directory.GetFiles())
        {
          // Each file has its own try, so a file that fails to parse, has an unknown language name
          // or repeats a language already added (Add throws) is reported and skipped while the
          // rest still load.
          try
          {
            Languages lng = GetLanguage(Path.GetFileNameWithoutExtension(file.FullName));
            LanguageDictionary.Add(lng, JObjectToDictionary(LoadLanguageJsonFile(file.FullName)));
          }
          catch (Exception ex)
          {
            CatchException(ex, MethodBase.GetCurrentMethod());
          }
        }
      }
    }

    public static Dictionary<string, string> JObjectToDictionary(JObject jo)
    {
      // Every value must convert to a string, so a nested object or array in a language file makes
      // this throw and that file is skipped.
      return jo.ToObject<Dictionary<string, string>>();
    }

    public JObject LoadLanguageJsonFile(string fullPath)
    {
      using (StreamReader sr = File.OpenText(fullPath))
      {
        // The cast throws if the file's root is not a JSON object, for example an array.
        return (JObject)JToken.ReadFrom(new JsonTextReader(sr));
      }
    }

    public Languages GetDefaultLanguages()
    {
      return Languages.English;
    }

    public override string GetMessage(Languages language, string key, params object[] para)
    {
      try
      {
        // An unloaded language or missing key throws KeyNotFoundException, and too few arguments
        // for the placeholders throw FormatException; both end in the empty string below.
        return string.Format(LanguageDictionary[language][key], para);
      }
      catch (Exception ex)
      {
        CatchException(ex, MethodBase.GetCurrentMethod());
      }
      return string.Empty;
    }

    public override string GetMessage(string key, params object[] para)
    {
      return GetMessage(language, key, para);
    }

    public string GetMessage(int code, MessageType type, params object[] para)
    {
      // The enum value formats as its member name and the code is padded to at least four digits,
      // so a member X with code 12 gives key "X0012", and code 12345 gives "X12345".
      string key = string.Format("{0}{1:D4}", type, code);
      return GetMessage(language, key, para);
    }

    public override string GetMessageDefault(string key, params object[] para)
    {
      return GetMessage(defaultLanguage, key, para);
    }

    public string GetMessageDefault(int code, MessageType type, params object[] para)
    {
      string key = string.Format("{0}{1:D4}", type, code);
      return GetMessage(defaultLanguage, key, para);
    }
  }
}
