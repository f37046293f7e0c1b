using System;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Management;
using IpSocket;
using MultiLanguage;

namespace ATM
{
	public partial class AtmForm : Form
	{
		public bool CashToCard(uint cash, MemberCard card)
		{
			bool flag = false;
			try
			{
				DeviceOnOff(WebUI.Page.Unknown);
				dynamic jobject = new JObject();
				jobject.action = "523";
				dynamic jobject2 = Exchange.CurrentOrder.ToJObject();
				jobject2.storage_type = 1;
				jobject2.transaction_id = card.Transaction.ID;
				jobject2.transaction_number = card.Transaction.Number;
				jobject2.transaction_log_id = card.Transaction.LogID;
				jobject2.payments = new JArray();
				jobject2.payments.Add(new JObject());
				jobject2.payments[0].payment_type_id = 1;
				jobject2.payments[0].amount = cash;
				jobject2.sale_total = cash;
				jobject2.products = this.GetOrderProducts(jobject2);
				jobject.data = jobject2;
				dynamic obj = this.QueryServer(jobject);
				flag = obj.success;
				if (flag)
				{
					if (Web.StorageType == WebUI.Storage.Cash)
                    {
						obj.action = "513";
					}
					card.Token = obj.data.token;
					card.Point = obj.data.point;
					card.LuckyDraw = obj.data.lucky_draw;
					card.Game = obj.data.game;
					card.Transaction.ID = obj.data.transaction_id;
					card.Transaction.Number = obj.data.transaction_number;
					card.Transaction.LogID = obj.data.transaction_log_id;
					Order currentOrder = Exchange.CurrentOrder;
					currentOrder.sale_number = obj.data.sale_number;
					Exchange.CurrentOrder = currentOrder;
					if (Exchange.OrderQueue.Count == 0)
					{
						if (Card.Game == 0)
						{
							Web.Redirect(WebUI.Page.CardBlance);
							Web.Send(obj.ToString());
						}
						else if (Card.Game > 0)
						{
							PlayGame(Card.Game, RaffleType.ExchangeGame);
						}
					}
				}
				else
				{
					Web.ShowError(7, ShowButton.Cancel);
				}
			}
			catch (Exception ex)
			{
				CatchException(ex, MethodBase.GetCurrentMethod(), new object[] { cash });
			}
			return flag;
		}
	}
}
