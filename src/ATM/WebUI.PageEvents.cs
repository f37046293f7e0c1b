/*
 * Handles kiosk web UI events: a member card being read, a dialog button press and an idle timer
 * firing. ReadCard picks the next page from the last home-screen button, and DialogClick picks it
 * from the current page; both change page through Redirect, sometimes after a MainForm action. Any
 * exception in either handler goes to CatchException, along with the method and its argument.
 * IdleTimeout only sets the Idle status.
 */
using System;
using System.Drawing;
using System.Management.Instrumentation;
using System.Media;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.WebSocket;
namespace ATM
{
public partial class WebUI
{
	public class Font
	{
		public int Size { get; set; } = 96;
		public AlignTo Align { get; set; } = AlignTo.Center;
	}
	public class DialogStyle :JsonFormat
	{
		public ShowButton Buttons { get; set; }
		public DialogColor Color { get; set; } = DialogColor.Red;
		public Font TitleFont { get; set; } = new Font { Size = 96 };
		public Font SubtitleFont { get; set; } = new Font { Size = 27 };
	}
	/// <summary>
	/// Static, so every WebUI instance shares this port; it defaults to 8084.
	/// </summary>
	public static int Port { get; set; } = 8084;
	public void ReadCard(MemberCard card)
	{
		try
		{
			// A card with a positive game number read on the Scan page causes no redirect here.
			if (card.Game > 0 && CurrentPage == Page.Scan) { return; }
			switch (HomeClick)
			{
				case Button.TopUp:
					// A failed storage check leaves the current page unchanged.
					if (!MainForm.StorageCheckOK(null))
					{
						return;
					}
					if (StorageType == Storage.Cash)
					{
						Redirect(Page.CashToCard);
					}
					else if (StorageType == Storage.Token)
					{
						Redirect(Page.TokenToCard);
					}
					else
					{
						Redirect(Page.Home);
					}
					break;
				case Button.PickUp:
					Redirect(Page.CardPickUp);
					break;
				case Button.GiveToken:
					// Giving tokens takes two card reads: Scan goes to ScanReceiveCard, then a
					// second read goes to CardGiveToken. On any other page nothing happens.
					if (CurrentPage == Page.Scan)
					{
						Redirect(Page.ScanReceiveCard);
					}
					else if (CurrentPage == Page.ScanReceiveCard)
					{
						Redirect(Page.CardGiveToken);
					}
					break;
				case Button.Check:
					card.Transaction.Type = "logs";
					Redirect(Page.CheckCard);
					break;
				case Button.ProductExchange:
					Redirect(Page.ProductExchange);
					break;
				default:
					Redirect(Page.Home);
					break;
			}
		}
		catch (Exception ex)
		{
			CatchException(ex, MethodBase.GetCurrentMethod(), card);
		}
	}
	private void DialogClick(DialogButton click)
	{
		try
		{
			switch (CurrentPage)
			{
				case Page.TokenToCard:
					if (click != DialogButton.OK)
					{
						Redirect(Page.Home);
					}
					break;
				case Page.Scan:
					if (click == DialogButton.OK)
					{
						int Game = MainForm.Card.Game;
						MainForm.Exchange.Game = new Token.Game(Game);
						MainForm.PlayGame(Game, RaffleType.ExchangeGame);
					}
					break;
				case Page.Game:
					if (click == DialogButton.Cancel)
					{
						Redirect(Page.Home);
					}
					break;
				case Page.CardPickUp:
					switch (click)
					{
						case DialogButton.OK:
							Redirect(Page.PickUpResult);
							break;
						// Cancel keeps the pick-up page open, while any button other than OK or
						// Cancel returns Home.
						case DialogButton.Cancel:
							break;
						default:
							Redirect(Page.Home);
							break;
					}
					break;
				case Page.ProductExchange:
					if (click != DialogButton.Cancel)
					{
						Redirect(Page.Home);
					}
					break;
				case Page.Promo:
					if (click == DialogButton.OK)
					{
						MainForm.Promo.Avail();
						Task task = new Task(() =>
						{
							// Polls every millisecond until token sending leaves the Doing step,
							// then shows HomePage. The caller waits at most 3000 ms; after that
							// the task keeps polling and redirects later.
							while (MainForm.Exchange.Sending.Status == Token.Sending.Step.Doing)
							{
								Task.Delay(1).Wait();
							}
							Redirect(HomePage);
						});
						task.Start();
						task.Wait(3000);
					}
					else if (click == DialogButton.Cancel)
					{
						// Cancel switches devices for the current page and does not redirect.
						MainForm.DeviceOnOff(CurrentPage);
						break;
					}
					else
					{
						Redirect(HomePage);
					}
					break;
				default:
					Redirect(Page.Home);
					break;
			}
		}
		catch (Exception ex)
		{
			CatchException(ex, MethodBase.GetCurrentMethod(), click);
		}
	}
	protected void IdleTimeout(object sender, EventArgs e)
	{
		try
		{
			// The StopIdleTimer sender or a paused MainForm gives Stop; any other timer gives
			// Timeout.
			if (sender == StopIdleTimer || MainForm.Paused)
			{
				Idle = IdleStatus.Stop;
			}
			else
			{
				Idle = IdleStatus.Timeout;
			}
		}
		catch (Exception ex)
		{
			CatchException(ex, MethodBase.GetCurrentMethod());
		}
	}
}
}
