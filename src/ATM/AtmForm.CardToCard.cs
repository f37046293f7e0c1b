/*
 * Builds a JSON request that moves tokens from one member card to another, sends it to the server,
 * and shows the outcome in the web view.
 */
using System;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;

namespace ATM
{
	public partial class AtmForm : Form
	{
		public void CardToCard(MemberCard giver, MemberCard receiver)
		{
			try
			{
				dynamic para = new JObject();
				para.action = ServerAction.CardToCard;
				dynamic member = new JObject();
				member.giver = new JObject();
				member.giver.card_number = giver.Number;
				member.giver.card_serno = giver.SerialNumber;
				member.giver.last_code = giver.LastCode;
				member.giver.out_token = giver.TokenGive;
				dynamic receiverData = new JObject();
				receiverData.card_number = receiver.Number;
				receiverData.card_serno = receiver.SerialNumber;
				receiverData.last_code = receiver.LastCode;
				// The receiver's incoming amount is taken from the giver's outgoing token count,
				// so both sides carry the same value.
				receiverData.in_token = giver.TokenGive;
				member.receiver = receiverData;
				member.shift_id = Shift.ID;
				member.account_day = AccountDay.ToString(Global.DateFormat);
				member.created_at = DateTime.Now.ToString(Global.TimeFormat);
				para.data = member;
				// Success opens the completion page and failure shows error 7 with only a Cancel
				// button.
				Reply reply = QueryServer(para);
				if (reply.success)
				{
					Web.Redirect(WebUI.Page.CardGiveTokenDone);
				}
				else
				{
					Web.ShowError(7, ShowButton.Cancel);
				}
				if (Web != null)
				{
					// The raw reply goes to the page whichever branch ran.
					Web.Send(reply.ToString(false));
				}
			}
			catch (Exception ex)
			{
				// Any exception is handed on together with this method and both cards.
				CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), giver, receiver);
			}
		}
	}
}
