/*
 * Builds a JSON status packet from four health flags, sends it as text through Send, and passes
 * any exception to CatchException along with the flag values.
 */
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
				dynamic packet = new JObject();
				packet.action = AtmAction.Status;
				packet.data = new JObject();
				packet.data.status = new JObject();
				// Every field starts at 1 and is set to 0 only when its flag is true, so 0 means
				// healthy; for example, serverOK false leaves server at 1.
				packet.data.status.server = 1;
				packet.data.status.sensor = 1;
				packet.data.status.token = 1;
				packet.data.status.coin = 1;
				packet.data.status.cash = 1;
				if (serverOK)
				{
					packet.data.status.server = 0;
				}
				if (sensorOK)
				{
					packet.data.status.sensor = 0;
				}
				if (tokenOK)
				{
					packet.data.status.token = 0;
				}
				// The cashOK flag sets both the coin field here and the cash field below.
				if (cashOK)
				{
					packet.data.status.coin = 0;
				}
				if (cashOK)
				{
					packet.data.status.cash = 0;
				}
				Send(packet.ToString());
			}
			catch (Exception ex)
			{
				CatchException(ex, MethodBase.GetCurrentMethod(), new object[4] { serverOK, tokenOK, cashOK, sensorOK });
			}
		}
	}
}
