/*
 * Base for requests to the Miteren server. A subclass sets action and its own JSON fields, and
 * Send posts the whole object as JSON to the configured origin's api path. Send logs the request,
 * and a background task logs the reply or its absence. Query blocks on Send.
 */
using ATM;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Miteren
{
	public abstract class API : JsonFormat
	{
		public delegate void TextIN(string text, string mark = null, long timeTicks = long.MinValue);
		public static TextIN WriteLog;

		public abstract string action { get; set; }
		internal Action<Reply> HttpSuccess { get; set; }
		internal Action<HttpResponseMessage> HttpFailed { get; set; }

		public static AtmForm MainForm { get; set; }
		protected static Uri URI { get; set; }
		/// <summary>
		/// Returns the posting task without waiting for it. If anything throws before that, the
		/// exception goes to CatchException and null is returned.
		/// </summary>
		public virtual Task<Reply> Send(int timeout = 5000)
		{
			Task<Reply> task;
			string prefix;
			string act;

			try
			{
				act = Global.GetPropertyName(typeof(Actions), action);
				prefix = $"Send To Miteren[{act}]:\r\n";
				WriteLog?.Invoke(prefix + ToString(true), action);

				URI = new UriBuilder(Config.Miteren.Origin.Get()) { Path = "api" }.Uri;
				task = Global.HttpPostJson<Reply>(URI, ToString(false), HttpSuccess, HttpFailed);

				// Logging runs on its own task so the caller is not blocked. It waits up to
				// timeout milliseconds, separately from any wait done by the caller.
				new Task(() =>
				{
					if (task.Wait(timeout))
					{
						prefix = $"Received From Miteren[{act}]:\r\n";
						WriteLog?.Invoke(prefix + task.Result, action);
					}
					else
					{
						string text = $"No Response From Miteren[{act}]\r\n";
						text += $"Posted:\r\n";
						text += ToString(true);

						WriteLog?.Invoke(text, action);
					}
				}).Start();
				return task;
			}
			catch (Exception ex)
			{
				CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), timeout);
			}
			return null;
		}
		/// <summary>
		/// Blocks up to timeout milliseconds. A timeout, a null task from Send, or any exception
		/// all yield a Reply with Empty set.
		/// </summary>
		public virtual Reply Query(int timeout = 5000)
		{
			try
			{
				Task<Reply> task = Send(timeout);
				if (task.Wait(timeout))
				{
					return task.Result;
				}
			}
			catch
			{
			}
			return new Reply() { Empty = true };
		}
	}
}
