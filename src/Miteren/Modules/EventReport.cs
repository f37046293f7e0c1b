/*
 * Request that sends a list of monitored device events together with this machine's UUID, read
 * from MainForm at construction.
 */
using ATM;
using Monitor = ATM.Monitor;
using System.Collections.Generic;

namespace Miteren
{
	public class EventReport : API
	{
		public class Data
		{
			public List<Monitor.Event> device_events { get; set; }
			public string client_uuid { get; set; } = "";
		}
		public override string action { get; set; } = Actions.EventReport;
		public Data data { get; set; }
		public EventReport(List<Monitor.Event> events)
		{
			data = new Data()
			{
				client_uuid = MainForm.UUID,
				device_events = events
			};
		}
	}
}
