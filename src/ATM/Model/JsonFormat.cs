/*
 * Base class for the JSON-mapped models: each subclass can serialize itself, turn itself into a
 * JObject and copy its properties into another JObject. Errors go to the static CatchException
 * delegate, shared by every subclass and skipped when unset, and each method then returns a
 * fallback: an empty string or an empty JObject. Media is one such subclass.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Xml.Serialization;
using static ATM.JsonFormat;

namespace ATM
{
  public class JsonFormat
  {
    public delegate void NewException(Exception ex, System.Reflection.MethodBase method, params object[] args);

    static public NewException CatchException;
    public JObject ToJObject()
    {
      try
      {
        // Goes through ToString(false), so the newline replacement below also applies before
        // parsing.
        return JObject.Parse(ToString(false));
      }
      catch (Exception ex)
      {
        CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
      }
      return new JObject();
    }

    public void CopyTo(JObject source, Set mode = Set.Union)
    {
      try
      {
        if (source == null) source = new JObject();
        // Union merges every property into source; under Merge's default settings scalar values
        // are replaced, nested objects are merged and arrays are concatenated.
        if (mode == Set.Union) source.Merge(ToJObject());
        else if (mode == Set.Intersect)
        {
          // Intersect only overwrites keys that source already has, and any other mode leaves
          // source unchanged.
          foreach(var p in ToJObject().Properties())
          {
            if (source.ContainsKey(p.Name)) source[p.Name] = p.Value;
          }
        }
      }
      catch (Exception ex)
      {
        CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
      }
    }
    public override string ToString()
    {
      try
      {
        return JsonConvert.SerializeObject(this);
      }
      catch (Exception ex)
      {
        CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
      }
      return "";
    }
    /// <summary>
    /// A call with no arguments resolves to the parameterless override above, not to this overload.
    /// </summary>
    public string ToString(bool indented = false)
    {
      string json = "";
      try
      {
        if (indented) json = JsonConvert.SerializeObject(this, Formatting.Indented);
        else json = JsonConvert.SerializeObject(this);
        // Turns the escaped two-character sequence backslash-r backslash-n inside string values
        // into the platform newline.
        json = json.Replace(@"\r\n", Environment.NewLine);
      }
      catch (Exception ex)
      {
        CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod());
      }
      return json;
    }
  }

  public class Media : JsonFormat
  {
    public enum Type
    {
      None,
      Image,
      Video,
      YouTube
    }

    public int id { get; set; }
    public string title { get; set; } = "";
    public DateTime start_datetime  { get; set; }
    public DateTime end_datetime { get; set; }
    public string photo { get; set; } = "";
    /// <summary>
    /// The type is written by name, such as "Image", instead of by its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public Type type { get; set; } = Type.Image;
  }
}
