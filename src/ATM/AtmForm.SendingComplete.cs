/*
 * Finishes a token dispense once the hopper reports how many tokens went out. The count is taken
 * off the token level, added to the end-of-day and shift tallies and, except for emptying, to the
 * dispensed statistics. Then the steps for the current token purpose run: game, pickup, exchange,
 * emptying, make-up or top-up cancel. A status report follows, the web idle state is set, and the
 * hopper error flags are cleared. Any exception skips the remaining steps and goes to
 * CatchException together with the count.
 */
using io.api;
using IpSocket;
using MultiLanguage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp.RuntimeBinder;

namespace ATM
{
    public partial class AtmForm : Form
    {
        private void SendingComplete(uint sent)
		{
			try
			{
				// The level is lowered by the actual count before any branch, so a shortfall still
				// shows in the level.
				this.TokenLevel -= sent;
				// Emptying is compared by reference and is not ended here; its completion callback
				// runs in the EMPTYING case instead.
				if (this.CurrentSending != this.Emptying)
				{
					this.CurrentSending.Sent = sent;
					this.CurrentSending.End();
				}
				// Tallies are keyed by the upper-case token type name, so emptying is counted per
				// shift and per day but not as dispensed.
				this.EODini.AddInteger("TOKENS", this.TokenType.ToString().ToUpper(), (int)sent);
				this.ShiftIni.AddInteger("TOKENS", this.TokenType.ToString().ToUpper(), (int)sent);
				if (this.TokenType != TokenFor.EMPTYING)
				{
					this.StatisticsIni.AddInteger("TOKENS", "DISPENSED", (int)sent);
				}
				switch (this.TokenType)
				{
					case TokenFor.GAME:
						this.Gift.TokenOutEnd();
						// A short count, for example a total of 20 with 18 sent, clears the game
						// order, ends the game and calls an attendant.
						if (this.Gift.Sending.Total != sent)
						{
							SettingForm.GameOrder = null;
							this.NowGame.isOver = true;
							this.CallAttendant(this.MultiLanguage.GetMessageDefault(157, MessageType.U), null);
						}
						break;
					case TokenFor.PICK_UP:
						{
							this.TokenPickUp.End();
							dynamic stateJson = new JObject();
							stateJson.action = ServerAction.PickUp;
							stateJson.data = new JObject();
							stateJson.data.card_number = this.Card.Number;
							stateJson.data.card_serno = this.Card.SerialNumber;
							stateJson.data.last_code = this.Card.LastCode;
							// The token field takes the pickup sending's own Sent value, not the
							// parameter, and sent and unsent are posted as zero.
							stateJson.data.token = this.TokenPickUp.Sending.Sent;
							stateJson.data.sent = 0;
							stateJson.data.unsent = 0;
							stateJson.data.token_level = this.TokenLevel.Value;
							stateJson.data.shift_id = this.Shift.ID;
							stateJson.data.account_day = this.AccountDay.ToString(Global.DateFormat);
							stateJson.data.created_at = DateTime.Now.ToString(Global.TimeFormat);
							dynamic response = this.QueryServer(stateJson);
							if (response.success)
							{
								this.Card.Transaction.ID = response.data.transaction_id;
								this.Card.Transaction.Number = response.data.transaction_number;
								this.Card.Transaction.LogID = response.data.transaction_log_id;
								// The result page is shown only when the pickup reached Done;
								// otherwise error 9 reports how many tokens did go out.
								if (this.TokenPickUp.Status == global::Token.Sending.Step.Done)
								{
									this.Web.Redirect(WebUI.Page.PickUpResult);
								}
								else
								{
									this.Web.ShowTokenError(9, this.TokenPickUp.Sending.Sent, ShowButton.OK);
								}
							}
							else
							{
								this.CallAttendant(this.MultiLanguage.GetMessageDefault(158, MessageType.U), null);
							}
							break;
						}
					case TokenFor.EXCHANGE:
						this.Exchange.End();
						this.CheckLevel(true);
						switch (this.Exchange.PayMethod)
						{
							case Pay.Cash:
								{
									uint Cash = this.Exchange.Cash;
									// Rates are indexed by the cash amount, and a positive point
									// or lucky draw value triggers a receipt.
									int point = this.Exchange.Rate[Cash].Point;
									int luckyDraw = this.Exchange.Rate[Cash].LuckyDraw;
									if (point > 0 || luckyDraw > 0)
									{
										// A disabled printer only shows a dialog, and the count
										// check below still runs.
										if (!WinPosPrinter.Enabled)
										{
											string Message = "The Config of Printer is Not Enabled.";
											this.Web.ShowDialog(Message, ShowButton.OK);
										}
										else
										{
											WinPosPrinter.PointFormat receipt = new WinPosPrinter.PointFormat("金玉滿堂兌換優惠")
											{
												Cash = Cash,
												Token = this.Exchange.Rate[Cash].Token,
												Point = this.Exchange.Rate[Cash].Point,
												LuckyDraw = this.Exchange.Rate[Cash].LuckyDraw,
												SerialNumber = Gift.Data["serial_number"]?.ToString(),
												DateTime = this.Exchange.SaleTime,
												Card = this.Card,
												MachineSN = this.MachineSN,
												Description = new string[]
												{
													"注意事項:",
													"1.24小時內持此單到櫃台兌換。",
													"2.逾期或未能於期間內符合兌獎作業",
													"  方式者，視為其自動放棄其兌換優",
													"  惠之權利。",
													"3.兌換券禁止兌換現金或遊戲幣。",
													"4.妥善保存此單據, 遺失概不負責。"
												}
											};
											this.Printer.Print(receipt);
											this.FetchLight(-1);
										}
									}
									// Only a full count calls Exchange.Start; a short count calls
									// an attendant with message 156.
									if (this.Exchange.Sending.Total == sent)
									{
										this.Exchange.Start();
									}
									else
									{
										this.CallAttendant(this.MultiLanguage.GetMessageDefault(156, MessageType.U), null);
									}
									break;
								}
							case Pay.Point:
								if (this.Exchange.Sending.Total == sent)
								{
									this.Web.Redirect(WebUI.Page.ProductExchangeResult);
								}
								else
								{
									this.CallAttendant(this.MultiLanguage.GetMessageDefault(156, MessageType.U), null);
								}
								break;
						}
						break;
					case TokenFor.EMPTYING:
						{
							Action act = delegate ()
							{
								Token.Sending.CallBack completed = Token.Sending.Completed;
								if (completed != null)
								{
									completed(this.Emptying);
								}
							};
							// Invoke runs the completion callback on the form's UI thread and
							// waits for it to finish.
							base.Invoke(act);
							break;
						}
					case TokenFor.MAKEUP:
						// Make-up ends the exchange or game it completes, without comparing
						// counts.
						switch (this.MakeUpType)
						{
							case TokenFor.EXCHANGE:
								this.Exchange.End();
								break;
							case TokenFor.GAME:
								this.Gift.TokenOutEnd();
								break;
						}
						break;
					case TokenFor.CANCEL_TOPUP:
						System.IO.File.Delete(TokenINtxt); // 代幣已退回，不再補存
						break;
					default:
						{
							// Other purposes fire the completion callback with null.
							Token.Sending.CallBack completed2 = Token.Sending.Completed;
							if (completed2 != null)
							{
								completed2(null);
							}
							break;
						}
				}
				this.StatusReport();
				WebUI web = this.Web;
				if (web != null)
				{
					// Web may be null at this point, so the idle state is set only when it exists.
					web.Idle = WebUI.IdleStatus.Recounting;
				}
				// AND with the complement clears only the hopper bits and leaves other IO errors
				// set.
				this.OccurredIO &= ~MCU.ErrorCode.HOPPER;
				this.OccurredIO &= ~MCU.ErrorCode.HOPPER_BUSY;
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodBase.GetCurrentMethod(), new object[]
				{
					sent
				});
			}
		}
    }
}
