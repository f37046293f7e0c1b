/*
 * Tops up a member card with cash: builds a request from the current order and the card's
 * transaction, sends it to the server, copies the returned balances and transaction IDs onto the
 * card and order, then shows the balance or starts a game once no orders are queued.
 */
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
			bool success = false;
			try
			{
				DeviceOnOff(WebUI.Page.Unknown);
				dynamic query = new JObject();
				query.action = ServerAction.TopUp;
				dynamic order = Exchange.CurrentOrder.ToJObject();
				order.storage_type = 1;
				order.transaction_id = card.Transaction.ID;
				order.transaction_number = card.Transaction.Number;
				order.transaction_log_id = card.Transaction.LogID;
				// One cash payment carries the whole amount, and sale_total matches it; for
				// example, cash 500 gives one payment of 500 and a total of 500.
				order.payments = new JArray();
				order.payments.Add(new JObject());
				order.payments[0].payment_type_id = 1;
				order.payments[0].amount = cash;
				order.sale_total = cash;
				order.products = this.GetOrderProducts(order);
				query.data = order;
				dynamic reply = this.QueryServer(query);
				success = reply.success;
				if (success)
				{
					if (Web.StorageType == WebUI.Storage.Cash)
                    {
						// Only the reply changes here, so this action affects just the message
						// sent to the page below.
						reply.action = AtmAction.TopUpResult;
					}
					card.Token = reply.data.token;
					card.Point = reply.data.point;
					card.LuckyDraw = reply.data.lucky_draw;
					card.Game = reply.data.game;
					card.Transaction.ID = reply.data.transaction_id;
					card.Transaction.Number = reply.data.transaction_number;
					card.Transaction.LogID = reply.data.transaction_log_id;
					Order currentOrder = Exchange.CurrentOrder;
					currentOrder.sale_number = reply.data.sale_number;
					Exchange.CurrentOrder = currentOrder;
					// The result is shown only when no orders remain queued.
					if (Exchange.OrderQueue.Count == 0)
					{
						if (Card.Game == 0)
						{
							Web.Redirect(WebUI.Page.CardBlance);
							Web.Send(reply.ToString());
						}
						else if (Card.Game > 0)
						{
							PlayGame(Card.Game, RaffleType.ExchangeGame);
						}
					}
				}
				else
				{
					// On a rejected top-up the card keeps its old values and false is returned.
					Web.ShowError(7, ShowButton.Cancel);
				}
			}
			catch (Exception ex)
			{
				// If this throws after a successful reply, true is still returned because success
				// was already set.
				CatchException(ex, MethodBase.GetCurrentMethod(), cash);
			}
			return success;
		}
	}
}
