/*
 * Models a scanned member card: balances, identifiers, level data and the transaction it belongs
 * to. Transactions and MemberCard.Copy read only the keys present in a JObject and leave defaults
 * in place for the rest. CopyTo writes the same card keys back, while transaction keys are written
 * separately by Transactions.CopyTo. GetWritingData builds the bytes to write to the card and lets
 * at most one call through in each window of about a second.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ATM
{
  public class MemberCard
  {
    public class Transactions
    {
      private string id = "";
      public object ID
      {
        get => id;
        // Any value is stored as its string text, and null keeps the previous value, so a JToken
        // from Merge ends up as its string form.
        set => id = value?.ToString() ?? id;
      }
      private string logID = "";
      public object LogID
      {
        get => logID;
        set => logID = value?.ToString() ?? logID;
      }
      private string number = "";
      public string Number
      {
        get => number;
        set => number = value ?? number;
      }
      private string type = "token";
      public string Type
      {
        get => type;
        set => type = value ?? type;
      }
      public Transactions Merge(JObject data)
      {
        // Only keys that are present are applied; missing ones keep the earlier values, initially
        // "" and "token".
        if (data.ContainsKey("transaction_id")) ID = data["transaction_id"];
        if (data.ContainsKey("transaction_log_id")) LogID = data["transaction_log_id"];
        if (data.ContainsKey("transaction_number")) Number = data["transaction_number"].ToString();
        if (data.ContainsKey("transaction_type")) Type = data["transaction_type"].ToString();
        return this;
      }

      public JObject CopyTo(JObject target)
      {
        if (target == null) target = new JObject();
        target["transaction_id"] = ID.ToString();
        target["transaction_log_id"] = LogID.ToString();
        target["transaction_number"] = Number;
        target["transaction_type"] = Type;
        return target;
      }
    }

    public class Levels
    {
      public int ID { get; set; }
      public int Type { get; set; }
      public string Title { get; set; } = "";
      public bool Protect { get; set; }
      public bool Online { get; set; }
    }

    public uint Token { get; set; }
    public int Point { get; set; }
    public int LuckyDraw { get; set; }
    public int Game { get; set; }
    public int TokenGive { get; set; }
    public string CardType { get; set; } = "";
    public string Number { get; set; } = "";
    public string SerialNumber { get; set; } = "";
    public uint MaxToken { get; set; } = 10000;
    public int LevelID { get; set; } = 1;
    public string LastCode { get; set; } = "";
    public DateTime ScanTime { get; set; }
    public DateTime WriteTime { get; set; }
    public Transactions Transaction { get; set; }
    public Levels Level { get; set; }
    public string ErrorMessage { get; set; } = "";
    public string ScanLogID { get; set; } = "";
    public MemberCard(string number = "", string sn = "")
    {
      Number = number;
      SerialNumber = sn;
      Transaction = new Transactions();
    }
    private bool LastCodeWriting { get; set; }
    /// <summary>
    /// LastCodeWriting works as a gate: a second call while it is set gets an empty array and
    /// false.
    /// </summary>
    public bool GetWritingData(out byte[] data)
    {
      if (LastCodeWriting)
      {
        data = new byte[0];
        return false;
      }
      LastCodeWriting = true;
      // The outer task waits at most 1000 ms for an inner loop that only ends once the flag is
      // cleared. Only this task clears the flag, so the gate reopens about one second after a
      // successful call.
      new System.Threading.Tasks.Task(() =>
      {
        var t = new System.Threading.Tasks.Task(() =>
        {
          while (LastCodeWriting) System.Threading.Tasks.Task.Delay(1).Wait();
        });
        t.Start();
        t.Wait(1000);
        LastCodeWriting = false;

      }).Start();
      // The parts are joined as hex text before conversion, for example "0A", "1B" and "2C" give
      // "0A1B2C".
      var hex = Number + SerialNumber + LastCode;
      data = Global.HexToBytes(hex);
      return true;
    }
    public JObject CopyTo(JObject target)
    {
      if (target == null) target = new JObject();
      target["card_type"] = CardType;
      target["card_number"] = Number;
      target["card_serno"] = SerialNumber;
      target["last_code"] = LastCode;
      return target;
    }
    /// <summary>
    /// Transaction keys are read from the same object through Transaction.Merge, so one JObject can
    /// fill both the card and its transaction.
    /// </summary>
    public static MemberCard Copy(JObject data)
    {
      var card = new MemberCard();
      if (data.ContainsKey("card_type")) card.CardType = data["card_type"].ToString();
      if (data.ContainsKey("card_number")) card.Number = data["card_number"].ToString();
      if (data.ContainsKey("card_serno")) card.SerialNumber = data["card_serno"].ToString();
      if (data.ContainsKey("last_code")) card.LastCode = data["last_code"].ToString();
      card.Transaction.Merge(data);
      return card;
    }
  }
}
