using MultiLanguage;
using System.Collections.Generic;
using System.Linq;

namespace ATM
{
  /// <summary>
  /// Keeps a static list of active pauses, each with a title, message and dialog style, and exposes
  /// their messages as a list.
  /// </summary>
  public class Pause : JsonFormat
  {
    public static List<Pause> List { get; set; } = new List<Pause>();
    public static List<string> MessageList => List?.Select(p => p.Message).ToList();
    public string Title { get; set; }
    public string Message { get; set; }
    public WebUI.DialogStyle Dialog { get; set; }

    /// <summary>
    /// Compares only Message and Title and ignores Dialog. The class neither overrides
    /// object.Equals nor implements IEquatable, so List.Contains and Remove still compare by
    /// reference.
    /// </summary>
    public bool Equals(Pause p)
    {
      return Message == p.Message && Title == p.Title;
    }
  }
}
