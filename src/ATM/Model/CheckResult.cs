/*
 * Holds one pass or fail flag per checked device, with no logic of its own.
 */
namespace ATM
{
  public class CheckResult
  {
    public bool IoBoard;
    public bool CoinAcceptor;
    public bool BillAcceptor;
    public bool TokenAcceptor;
    public bool Tokens;
    public bool Hopper;
    public bool CardReader;
    public bool Printer;
  }
}
