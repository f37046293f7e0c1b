/*
 * Maps a JSON reply describing an invalid exchange: the amount, a confirmation flag, a message and
 * a creation time kept as text.
 */
using Newtonsoft.Json;
using System;

namespace ATM
{
  public class ExchangeInvalid: JsonFormat
  {
    public uint payment_amount { get; set; }
    public bool confirmed { get; set; }
    public string message { get; set; }
    public string created_at { get; set; }
    public static ExchangeInvalid Parse(string json)
    {
      ExchangeInvalid invalid = null;
      try
      {
        invalid = JsonConvert.DeserializeObject<ExchangeInvalid>(json);
      }
      catch (Exception ex)
      {
        // On malformed JSON the error and the raw text go to the shared JsonFormat.CatchException
        // handler, and Parse returns null, so callers must check for null.
        CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), json);
      }
      return invalid;
    }

  }
}
