using ATM.OtherForm;
using Token;
using IpSocket;
using Microsoft.CSharp.RuntimeBinder;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ATM
{
	public partial class AtmForm : Form
	{
		public static string TokenFolder
		{
			get;
			set;
		} = Environment.CurrentDirectory + "\\Token\\";

		private static string RuleTxt = AtmForm.TokenFolder + "Rule.txt";

		private static string ProductRuleTxt = AtmForm.TokenFolder + "ProductRule.txt";

		private static string TokenINtxt = AtmForm.TokenFolder + "TokenIN.txt";

		public static string LanguageFolder
		{
			get;
			set;
		} = Environment.CurrentDirectory + "\\Languages\\";

		public static string LanguageListTxt
		{
			get;
			set;
		} = AtmForm.LanguageFolder + "LanguageList.txt";

		public static string MediaTxt
		{
			get;
			set;
		} = AtmForm.LanguageFolder + "Media.txt";




		public static List<string> NotLogActions = new List<string>
		{
			"9001"
		};

		public JArray GetOrderProducts(JObject jOrder)
		{
			JArray jarray = new JArray();
			try
			{
				Order order = Order.Parse(jOrder.ToString());
				uint num = order.cash;
				int num2 = this.ProductList.Find((Product x) => x.ToSale == OnSale.Point)?.Price ?? 0;
				foreach (Payment payment in order.payments.FindAll((Payment x) => x.payment_type_id == Pay.Point))
				{
					num += Convert.ToUInt32(payment.amount * num2);
				}
				Dictionary<OnSale, uint> dictionary = new Dictionary<OnSale, uint>();
				dictionary[OnSale.Token] = num;
				dictionary[OnSale.Point] = 0U;
				dictionary[OnSale.Game] = 0U;
				dictionary[OnSale.Lucky_Draw] = 0U;
				using (Dictionary<OnSale, uint>.KeyCollection.Enumerator enumerator = dictionary.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OnSale key = enumerator.Current;
						string text = key.ToString().ToLower();
						if (jOrder.ContainsKey(text))
						{
							int num3 = Convert.ToInt32(jOrder[text]);
							if (num3 > 0)
							{
								Product product = this.ProductList.Find((Product x) => x.ToSale == key);
								if (product != null)
								{
									dynamic dynamic = new JObject();
									dynamic.type = product.Type;
									dynamic.id = product.ID;
									dynamic.product_name = product.Title;
									dynamic.price = dictionary[key];
									dynamic.quantity = num3;
									dynamic.sub_total = dictionary[key];
									dynamic.sale_price = dictionary[key];
									dynamic.discount_off = 0;
									dynamic.discount = 0;
									jarray.Add(dynamic);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodBase.GetCurrentMethod(), new object[]
				{
					jOrder
				});
			}
			return jarray;
		}

		public bool CheckUnsentOrder()
		{
			bool result;
			try
			{
				List<string> list = new List<string>();
				list.AddRange(Directory.GetFiles(this.Exchange.OrderLog.Folder));
				list.AddRange(Directory.GetFiles(this.Exchange.ErrorLog.Folder));
				int count = list.Count;
				if (count > 0)
				{
					list.ForEach(delegate(string path)
					{
						string text = File.ReadAllText(path);
						if (!Global.IsValidJson(text))
						{
							this.Exchange.InvalidJson.MoveFrom(path);
						}
						else
						{
							try
							{
								Order order = Order.Parse(text);
								if (order.sent >= order.token)
								{
									this.Upload.TEMP.MoveFrom(path);
								}
							}
							catch
							{
								this.Exchange.InvalidJson.MoveFrom(path);
							}
						}
					});
					Task.Delay(100);
					list.Clear();
					list.AddRange(Directory.GetFiles(this.Exchange.OrderLog.Folder));
					list.AddRange(Directory.GetFiles(this.Exchange.ErrorLog.Folder));
					count = list.Count;
				}
				if (count == 0)
				{
					this.Exchange.OrderQueue.Clear();
					this.Exchange.OrderCard.Clear();
					result = true;
				}
				else
				{
					string messageDefault = this.MultiLanguage.GetMessageDefault(46, MessageType.M, new object[]
					{
						this.SettingForm.btnTokenJam.Text
					});
					if (this.SettingForm?.Visible ?? false)
					{
						if (!(this.SettingForm.TypeOfDialog == typeof(OtherForm.TokenMakeupForm)))
						{
							AtmDialog.Show(messageDefault, MessageBoxButtons.OK);
						}
					}
					else if (!this.OutOfService)
					{
						this.CallAttendant(messageDefault, null);
					}
					result = false;
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodBase.GetCurrentMethod(), Array.Empty<object>());
				result = false;
			}
			return result;
		}

	}
}
