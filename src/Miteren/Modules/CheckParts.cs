/*
 * Builds this machine's part inventory, posts it to the server and stores the part IDs the server
 * returns. The constructor gathers serial numbers from the IO board, the machine record and WMI,
 * then lists nine parts sorted by type. The static Load(RegistryKey) opens the part_id subkey and
 * seeds Part.ID_of from it. SetPartID writes back to that same Registry. Send installs SetPartID
 * as the success handler, so each successful reply refreshes both the dictionary and the registry.
 */
using ATM;
using io.api;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;

namespace Miteren
{
	public class Part
	{
		/// <summary>
		/// Server-assigned ID per part type. It is 0 where the registry or the last reply had none.
		/// </summary>
		internal static Dictionary<PartType, int> ID_of { get; set; }
		/// <summary>
		/// The getter is internal, so Json.NET reads id from replies but leaves it out when this
		/// part is sent.
		/// </summary>
		public string id { internal get; set; }
		public PartType type { get; set; }
		public string serial_number { get; set; } = "";
		public string product_number { get; set; } = "";
		public string version { get; set; } = "";
	}

	public class CheckParts : API
	{
		public class Data
		{
			public List<Part> parts { get; set; }
			public string client_uuid { get; set; } = "";
		}
		public class PartReply : Reply
		{
			public new class Data
			{
				public List<Part> parts { get; set; }
			}
			public new Data data { get; set; }
		}

		public override string action { get; set; } = Actions.CheckParts;
		public Data data { get; set; }
		/// <summary>
		/// Part types missing from this table, such as MACHINE, go out with an empty serial_number.
		/// </summary>
		Dictionary<PartType, string> SerialNumberOf { get; set; } = new Dictionary<PartType, string>()
		{
			{ PartType.ATM_MAIN_BOARD, ""},
			{ PartType.CPU, ""},
			{ PartType.HDD, ""},
			{ PartType.IO_BOARD, ""},
			{ PartType.ATM_MACHINE, ""}
		};

		public static RegistryKey Registry { get; set; }
		public CheckParts()
		{
			Load(MainForm);
		}
		/// <summary>
		/// An exception outside the inner WMI block is reported and can leave data null or only
		/// partly filled.
		/// </summary>
		public void Load(AtmForm atm)
		{
			try
			{
				ioBoard mcu = atm.IO;
				ManagementObjectSearcher queryBaseBoard = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
				ManagementObjectSearcher queryCPU = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
				ManagementObjectSearcher queryHDD = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");

				// These are set before the WMI queries, so a WMI failure in the inner try still
				// keeps them.
				SerialNumberOf[PartType.IO_BOARD] = mcu.SerialNumber;
				SerialNumberOf[PartType.ATM_MACHINE] = atm.MachineSN;

				try // WMI 只有 Windows 主機才有：取不到時序號留空，其餘零件照送
				{
				// When several WMI objects match, the last one wins. For example, with two disks
				// the HDD entry ends up holding the second drive's serial.
				foreach (ManagementBaseObject baseboard in queryBaseBoard.Get())
				{
					SerialNumberOf[PartType.ATM_MAIN_BOARD] = baseboard["SerialNumber"].ToString();
				}
				foreach (ManagementBaseObject cpu in queryCPU.Get())
				{
					SerialNumberOf[PartType.CPU] = cpu["ProcessorId"].ToString();
				}
				foreach (ManagementBaseObject hdd in queryHDD.Get())
				{
					SerialNumberOf[PartType.HDD] = hdd.GetPropertyValue("SerialNumber").ToString();
				}
				}
				catch (Exception ex)
				{
					CatchException?.Invoke(ex, MethodBase.GetCurrentMethod(), atm);
				}

				data = new Data()
				{
					client_uuid = atm.UUID,
					parts = new List<Part>()
				};

				data.parts.Add(new Part() { type = PartType.MACHINE });
				data.parts.Add(new Part() { type = PartType.ATM_MAIN_BOARD });
				data.parts.Add(new Part() { type = PartType.HDD });
				data.parts.Add(new Part() { type = PartType.CPU });
				// The product enum name has underscores turned into spaces, for example A_B
				// becomes A B.
				data.parts.Add(new Part() { type = mcu.Part, product_number = mcu.Product.ToString().Replace('_', ' '), version = mcu.RootType.Version });
				data.parts.Add(new Part() { type = mcu.NoteIN.Part, product_number = mcu.NoteIN.ProductNumber, version = mcu.NoteIN.Version });
				data.parts.Add(new Part() { type = mcu.CoinIN.Part, product_number = atm.GetCurrency().ToString() });
				data.parts.Add(new Part() { type = PartType.MITEREN_APP, version = ATM.Version.WEB });
				data.parts.Add(new Part() { type = PartType.ATM_MACHINE, product_number = "TOKEN ATM", version = ATM.Version.ATM });

				// This copies serials only for types that are keys in SerialNumberOf; every other
				// part keeps its empty default.
				data.parts.ForEach(part =>
				{
					if (SerialNumberOf.ContainsKey(part.type))
					{
						part.serial_number = SerialNumberOf[part.type];
					}
				});
				// Sorting by enum value makes the sent order independent of the Add order above.
				data.parts.Sort((x, y) => x.type.CompareTo(y.type));
			}
			catch (Exception ex)
			{
				CatchException?.Invoke(ex, MethodBase.GetCurrentMethod(), atm);
			}
		}
		/// <summary>
		/// Each PartType value defaults to 0 when the subkey has no entry under that name.
		/// </summary>
		public static void Load(RegistryKey key)
		{
			try
			{
				// CreateSubKey opens the subkey or creates it if absent, with write access so
				// SetPartID can store IDs later.
				Registry = key.CreateSubKey("part_id", true);
				Part.ID_of = new Dictionary<PartType, int>();

				foreach (PartType type in Enum.GetValues(typeof(PartType)))
				{
					var id = Registry.GetValue(type.ToString(), 0);
					Global.Set(Part.ID_of, type, Convert.ToInt32(id));
				}
			}
			catch (Exception ex)
			{
				CatchException?.Invoke(ex, MethodBase.GetCurrentMethod(), key);
			}
		}

		public override System.Threading.Tasks.Task<Reply> Send(int timeout = 5000)
		{
			// This must be set before base.Send, because Send hands HttpSuccess to the HTTP call.
			HttpSuccess = SetPartID;
			return base.Send(timeout);
		}
		/// <summary>
		/// The generic reply is re-parsed as PartReply to reach data.parts. If success is false,
		/// nothing changes. Otherwise every type is overwritten: one absent from the reply gets ID
		/// 0 in both the dictionary and the registry.
		/// </summary>
		public void SetPartID(Reply reply)
		{
			try
			{
				PartReply partReply = JsonConvert.DeserializeObject<PartReply>(reply.ToString(false));
				if (!partReply.success) return;

				var parts = partReply.data.parts;
				foreach (PartType type in Enum.GetValues(typeof(PartType)))
				{
					var part = parts.Find(x => x.type == type);
					Global.Set(Part.ID_of, type, Convert.ToInt32(part?.id));
					Registry.SetValue(type.ToString(), Part.ID_of[type]);
				}
			}
			catch (Exception ex)
			{
				MainForm?.CatchException(ex, MethodBase.GetCurrentMethod(), reply);
			}
		}
	}
}
