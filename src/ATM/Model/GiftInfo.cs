/*
 * Describes a prize line with its number, title and token value, and keeps a subtotal in step with
 * the count.
 */
namespace ATM
{
  class GiftInfo
  {
    public int Number { get; set; }
    public string Title { get; set; }
    public string NumberTitle { get; set; }
    int count { get; set; }
    public int Count
    {
      get => count;
      set
      {
        count = value;
        // SubTotal is only recomputed when Count is set; with Token 5 and Count 3 it is 15, and
        // with Token 0 and Count 3 it is 3. Changing Token afterwards leaves SubTotal as it was.
        if (Token > 0) SubTotal = count * Token;
        else SubTotal = count;
      }
    }
    public int Token { get; set; }
    public int SubTotal { get; protected set; }



    public GiftInfo(int number, string title, int token = 0)
    {
      Number = number;
      Title = title;
      // Token is set before Count so that the first subtotal uses it.
      Token = token;
      Count = 1;
      NumberTitle = string.Format("{0}獎 {1}", number, title);
    }
  }
}
