/*
 * Records token refills and emptyings by staff as JSON log entries, and totals today's entries for
 * the day and for the current shift. Increase and Empty set the code and amount, then SaveLog
 * fills a Data record and writes it through Log. The record draws on the staff member, the shift,
 * the account day and, for an emptying, MainForm.Emptying. GetSum reads each file in today's log
 * folder back into Data.
 */
using ATM;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;

namespace Token
{
	public class Setting
	{
		public enum Set
		{
			None,
			Increase,
			Empty = 4,
		}

		#region Data
		public class Data : JsonFormat
		{
			public string user_id { get; set; }
			public string user_name { get; set; }
			public string shift_id { get; set; }
			public string shift_title { get; set; }
			public Set   set { get; set; }
			public uint  in_token { get; set; }
			public uint  out_token { get; set; }
			public uint  book_target { get; set; }
			public int eh_difference { get; set; }
			public string created_at { get; set; }
			public string account_day { get; set; }
		}
		#endregion
		#region Sum
		public class SumOf
		{
			public int Increase { get; set; }
			public int Empty { get; set; }
			public int EH_Difference { get; set; }
		}
		public class Sum
		{
			public SumOf EOD { get; set; } = new SumOf();
			public SumOf Shift { get; set; } = new SumOf();
		}
		#endregion

		public Set SetCode { get; protected set; }
		public uint Value { get; protected set; }
		public Log Log { get; protected set; }
		public Level TokenLevel { get; set; }

		public Staff Staff { get; set; }
		ATM.AtmForm MainForm { get; set; }

		public Setting(AtmForm atm, Staff staff)
		{
			MainForm = atm;
			Staff = staff;
			TokenLevel = atm.TokenLevel;
			Log = new Log(MainForm, null, true);
		}
		public Setting Empty(uint tokenOut)
		{
			try
			{
				SetCode = Set.Empty;
				Value = tokenOut;
				SaveLog();
			}
			catch (Exception ex)
			{
				MainForm.CatchException(ex, MethodBase.GetCurrentMethod());
			}
			return this;
		}
		/// <summary>
		/// Only Increase adds to TokenLevel; Empty leaves it unchanged.
		/// </summary>
		public Setting Increase(uint tokenIn)
		{
			try
			{
				SetCode = Set.Increase;
				Value = tokenIn;
				TokenLevel += tokenIn;
				SaveLog();
			}
			catch (Exception ex)
			{
				MainForm.CatchException(ex, MethodBase.GetCurrentMethod());
			}
			return this;
		}
		/// <summary>
		/// Both token counts start at 0, so only the field matching SetCode is set. For example,
		/// Increase(50) logs in_token 50 and out_token 0, and leaves book_target and eh_difference
		/// at 0.
		/// </summary>
		void SaveLog()
		{
			try
			{
				Data log = new Data();
				log.user_id = Staff.ID;
				log.user_name = Staff.Name;
				log.shift_id = MainForm.Shift.ID;
				log.shift_title = MainForm.Shift.Title;
				log.set = SetCode;
				log.in_token = 0;
				log.out_token = 0;
				log.created_at = DateTime.Now.ToString(Global.TimeFormat);
				log.account_day = MainForm.AccountDay.ToString(Global.DateFormat);

				switch (SetCode)
				{
					case Set.Increase:
						log.in_token = Value;
						break;
					case Set.Empty:
						log.book_target = MainForm.Emptying.Total;
						log.out_token = Value;
						log.eh_difference = MainForm.Emptying.Difference;
						break;
				}
				string text = log.ToString(false);
				Log.Write(text, null, null);
			}
			catch (Exception ex)
			{
				MainForm.CatchException(ex, MethodBase.GetCurrentMethod());
			}
		}
		/// <summary>
		/// A file that fails to read or parse is reported and skipped, and the rest are still
		/// counted. If the folder cannot be listed, every total stays 0.
		/// </summary>
		public Sum GetSum()
		{
			Sum sum = new Sum();
			try
			{
				string[] files = Directory.GetFiles(Log.GetFolderOfToday());
				foreach (string file in files)
				{
					try
					{
						Data log = JsonConvert.DeserializeObject<Data>(File.ReadAllText(file));
						// EOD totals take every entry, while Shift totals take only entries whose
						// shift_id matches the current shift. For example, refills of 100 in this
						// shift and 30 in another give EOD.Increase 130 and Shift.Increase 100.
						bool isShift = log.shift_id == MainForm.Shift.ID;
						// Only Increase and Empty are counted; an entry with any other code is
						// parsed and then ignored.
						switch (log.set)
						{
							case Set.Increase:
								sum.EOD.Increase += (int)log.in_token;

								if (isShift)
								{
									sum.Shift.Increase += (int)log.in_token;
								}
								break;
							case Set.Empty:
								sum.EOD.Empty += (int)log.out_token;
								sum.EOD.EH_Difference += log.eh_difference;

								if (isShift)
								{
									sum.Shift.Empty += (int)log.out_token;
									sum.Shift.EH_Difference += log.eh_difference;
								}
								break;
						}
					}
					catch (Exception ex)
					{
						MainForm.CatchException(ex, MethodBase.GetCurrentMethod());
					}
				}
			}
			catch (Exception ex)
			{
				MainForm.CatchException(ex, MethodBase.GetCurrentMethod());
			}

			return sum;
		}

	}
}
