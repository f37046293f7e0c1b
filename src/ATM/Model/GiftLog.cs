/*
 * Serializable record of a gift's title and its token value.
 */
using MultiLanguage;

namespace ATM
{
  public class GiftLog : JsonFormat
  {
    public string title { get; set; }
    public uint token { get; set; }
  }
}
