/*
 * Asks the server for this machine's external IP. On a successful reply, SetIP stores data["ip"]
 * into MainForm.ExternalIP.
 */
using ATM;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Miteren
{
	public class GetIP : API
	{
		public override string action { get; set; } = Actions.GetIP;
		public string uuid { get; set; }
		public GetIP()
		{
			uuid = MainForm.UUID;
		}
		public override Task<Reply> Send(int timeout = 5000)
		{
			HttpSuccess = SetIP;
			return base.Send(timeout);
		}
		public void SetIP(Reply reply)
		{
			try
			{
				if (reply.success)
				{
					MainForm.ExternalIP = reply.data["ip"].ToString();
				}
			}
			catch (Exception ex)
			{
				MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), reply);
			}
		}
	}
}
