/*
 * Turns an order into product line items and checks the order and error log folders for orders
 * still waiting to be handled. CheckUnsentOrder moves unreadable files to the invalid JSON folder
 * and fully dispensed orders to the upload temp folder, then counts the files again. Only when
 * both folders are empty does it clear the order queue and card and return true.
 */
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

		/// <summary>
		/// Set once when the type is initialized, from TokenFolder's starting value; assigning
		/// TokenFolder later changes neither this path nor the two below.
		/// </summary>
		private static string RuleTxt = AtmForm.TokenFolder + "Rule.txt";

		private static string ProductRuleTxt = AtmForm.TokenFolder + "ProductRule.txt";

		private static string TokenINtxt = AtmForm.TokenFolder + "TokenIN.txt";

		public static string LanguageFolder
		{
			get;
			set;
		} = Environment.CurrentDirectory + "\\Languages\\";

		/// <summary>
		/// Like the token paths, this is built from LanguageFolder's starting value, so changing
		/// LanguageFolder later leaves it unchanged.
		/// </summary>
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
			JArray products = new JArray();
			try
			{
				Order order = Order.Parse(jOrder.ToString());
				// The total starts as the cash paid, and each point payment adds its amount times
				// the point product's price, or 0 if there is no point product. Example: cash 100
				// plus a point payment of 2 at price 50 gives 200.
				uint total = order.cash;
				int pointPrice = this.ProductList.Find((Product x) => x.ToSale == OnSale.Point)?.Price ?? 0;
				foreach (Payment payment in order.payments.FindAll((Payment x) => x.payment_type_id == Pay.Point))
				{
					total += Convert.ToUInt32(payment.amount * pointPrice);
				}
				// Only the token line carries the order total; the other sale types are priced at
				// 0.
				Dictionary<OnSale, uint> priceOf = new Dictionary<OnSale, uint>();
				priceOf[OnSale.Token] = total;
				priceOf[OnSale.Point] = 0U;
				priceOf[OnSale.Game] = 0U;
				priceOf[OnSale.Lucky_Draw] = 0U;
				using (Dictionary<OnSale, uint>.KeyCollection.Enumerator enumerator = priceOf.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						OnSale key = enumerator.Current;
						string name = key.ToString().ToLower();
						// A line is added only when the lowercased sale type is a key in the order
						// with a positive quantity and a matching product exists; price and
						// sub_total do not scale with quantity.
						if (jOrder.ContainsKey(name))
						{
							int quantity = Convert.ToInt32(jOrder[name]);
							if (quantity > 0)
							{
								Product product = this.ProductList.Find((Product x) => x.ToSale == key);
								if (product != null)
								{
									dynamic item = new JObject();
									item.type = product.Type;
									item.id = product.ID;
									item.product_name = product.Title;
									item.price = priceOf[key];
									item.quantity = quantity;
									item.sub_total = priceOf[key];
									item.sale_price = priceOf[key];
									item.discount_off = 0;
									item.discount = 0;
									products.Add(item);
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
			return products;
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
								// An order whose sent count has reached its token count is
								// complete and moves out; others stay and count as unsent.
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
					// The recount sees only the files still left in the folders, and these decide
					// the result.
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
					string message = this.MultiLanguage.GetMessageDefault(46, MessageType.M, new object[]
					{
						this.SettingForm.btnTokenJam.Text
					});
					// Inside the settings form a dialog is shown unless the token makeup dialog is
					// open; outside it an attendant is called unless the machine is out of
					// service.
					if (this.SettingForm?.Visible ?? false)
					{
						if (!(this.SettingForm.TypeOfDialog == typeof(OtherForm.TokenMakeupForm)))
						{
							AtmDialog.Show(message, MessageBoxButtons.OK);
						}
					}
					else if (!this.OutOfService)
					{
						this.CallAttendant(message, null);
					}
					result = false;
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodBase.GetCurrentMethod());
				result = false;
			}
			return result;
		}

	}
}
