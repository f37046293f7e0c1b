using System;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace ATM
{
	public partial class WebUI
	{
		public void ShowStatus(bool serverOK, bool tokenOK, bool cashOK, bool sensorOK)
		{
			try
			{
				dynamic b = new JObject();
				b.action = AtmAction.Status;
				b.data = new JObject();
				b.data.status = new JObject();
				b.data.status.server = 1;
				b.data.status.sensor = 1;
				b.data.status.token = 1;
				b.data.status.coin = 1;
				b.data.status.cash = 1;
				if (serverOK)
				{
					b.data.status.server = 0;
				}
				if (sensorOK)
				{
					b.data.status.sensor = 0;
				}
				if (tokenOK)
				{
					b.data.status.token = 0;
				}
				if (cashOK)
				{
					b.data.status.coin = 0;
				}
				if (cashOK)
				{
					b.data.status.cash = 0;
				}
				Send(b.ToString());
			}
			catch (Exception ex)
			{
				CatchException(ex, MethodBase.GetCurrentMethod(), new object[4] { serverOK, tokenOK, cashOK, sensorOK });
			}
		}
	}
}
