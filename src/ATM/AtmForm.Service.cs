/*
 * Handles gift reporting, gift log lookup, the pause queue that takes the machine out of service,
 * and the token, bill and coin level checks for the form. Pause.List is the shared state.
 * CallAttendant adds to its end, CallOutOfService puts its entry at the front, ClearError removes
 * one entry and shows the next, and StartService empties it. Whatever pause is first in the list
 * is the one shown. The level checks raise pauses through CallAttendant. TokenInitialize must run
 * before CheckLevel or the alerts, because it creates the Level objects they read.
 */
using AForge.Video.DirectShow;
using io.api;
using IpSocket;
using Log;
using Microsoft.CSharp.RuntimeBinder;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ATM.MemberCard;

namespace ATM
{
	public partial class AtmForm : Form
	{
		/// <summary>
		/// Builds the gift request from Gift.Data and adds the account day, shift, time, sale
		/// number, card and transaction fields. It sends the request to the server and passes the
		/// reply data to Gift.Send on success. On an exception, the caller gets whatever result
		/// held at that point.
		/// </summary>
		public Reply ShowGift()
		{
			dynamic result = new Reply();
			try
			{
				string saleNumber = "";
				// A sale number is attached only while an exchange game is still running;
				// otherwise an empty string is sent.
				if (Raffle.type == RaffleType.ExchangeGame && !Exchange.Game.isOver)
				{
					saleNumber = Exchange.CurrentOrder?.sale_number ?? "";
				}
				DateTime now = DateTime.Now;
				dynamic data = this.Gift.Data;
				data.account_day = AccountDay.ToString(Global.DateFormat);
				data.shift_id = this.Shift.ID;
				data.created_at = now.ToString(Global.TimeFormat);
				data.sale_number = saleNumber;
				// CopyTo returns the object to keep using, so data is reassigned after each copy.
				data = this.Card.CopyTo(data);
				data = this.Card.Transaction.CopyTo(data);
				dynamic query = new JObject();
				query.action = ServerAction.ShowGift;
				query.data = data;
				result = this.QueryServer(query);
				// The reply is merged into the card's transaction before success is checked, so a
				// failed reply is merged too.
				if (this.Card != this.NoCard)
				{
					this.Card.Transaction.Merge(result.data);
				}
				if (result?.success ?? false)
				{
					data = result.data;
					this.Gift.Send(data);
				}
				else
				{
					this.Web.ShowError(15, ShowButton.Cancel);
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod());
			}
			return result;
		}

		/// <summary>
		/// Asks the server for the newest amount records, ordered by id descending. If the server
		/// fails, it rebuilds the list from the local gift log folders instead.
		/// </summary>
		public Reply GetGiftLog(int amount)
		{
			Reply reply = new Reply { action = ServerAction.GiftLog };
			try
			{
				var query = new
				{
					action = ServerAction.GiftLog,
					data = new
					{
						limit = amount.ToString(),
						offset = "0",
						order = new { column = "id", direction = "desc" }
					}
				};
				reply = this.QueryServer(JsonConvert.SerializeObject(query));
				if (!reply.success)
				{
					// The local fallback walks year, then month, then day folders, then files,
					// each sorted descending by path. It stops as soon as amount entries are
					// collected.
					JArray winners = new JArray();
					reply.data.Add("winners", winners);
					foreach (string year in from y in Directory.GetDirectories(Token.Gift.Log.Folder)
					orderby y descending
					select y)
					{
						foreach (string month in from d in Directory.GetDirectories(year)
						orderby d descending
						select d)
						{
							foreach (string day in from m in Directory.GetDirectories(month)
							orderby m descending
							select m)
							{
								foreach (string file in from f in Directory.GetFiles(day)
								orderby f descending
								select f)
								{
									try
									{
										JObject log = JObject.Parse(File.ReadAllText(file));
										winners.Add(log);
										// The count is checked after adding, so amount 0 still
										// returns one entry if any file parses.
										if (winners.Count >= amount)
										{
											reply.success = true;
											return reply;
										}
									}
									catch (Exception ex)
									{
										// A file that cannot be read or parsed is logged and
										// skipped; the walk goes on.
										this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
										{
											amount
										});
									}
								}
							}
						}
					}
					// Success is reported even when fewer than amount logs, or none, were found.
					reply.success = true;
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					amount
				});
			}
			return reply;
		}

		public bool Paused
		{
			get
			{
				// The machine counts as paused while any pause is queued.
				return Pause.List.Count > 0;
			}
		}

		public bool OutOfService
		{
			get
			{
				return Config.Staff.OutOfService.Get();
			}
			set
			{
				Config.Staff.OutOfService.Set(value);
			}
		}

		/// <summary>
		/// Holds the task that polls for the web UI to become ready; ShowDialogOf passes it to
		/// Global.RunOne.
		/// </summary>
		private Task WaitWeb { get; set; }

		/// <summary>
		/// 完全鎖機、整台機器當機呼叫服務 (room live、彩登、調分、異常登出)
		/// </summary>
		public void CallAttendant(string message, WebUI.DialogStyle style = null)
		{
			// Turns the devices off, queues the pause at the end unless an equal one exists, and
			// shows the oldest queued pause. Then it logs the message with every method name on
			// the call stack.
			try
			{
				this.DeviceOnOff(WebUI.Page.Unknown);
				string title = MultiLanguage?.GetMessageDefault(13, MessageType.M);
				Pause pause = new Pause
				{
					Title = title,
					Message = message,
					Dialog = style
				};
				if (!Pause.List.Exists((x) => x.Equals(pause)))
				{
                    Pause.List.Add(pause);
                }
				// The first entry is shown, not the new one, so an earlier pause keeps the screen.
				Pause first = Pause.List.First();
				ShowDialogOf(first);

				StackFrame[] callStack = new StackTrace().GetFrames();
				string information = "Message:" + pause.Message + Environment.NewLine;
				information += "Methods:";
				foreach (StackFrame method in callStack)
				{
					information += Environment.NewLine + method.GetMethod().Name;
				}
				Log.Write(information, "CallAttendant");
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					message,
					style
				});
			}
		}

		/// <summary>
		/// 擺機要影響畫面 只剩下interface (借分異常登出、短線超過限制時間)
		/// </summary>
		public void CallOutOfService(string message = "", WebUI.DialogStyle style = null)
		{
			// Unlike CallAttendant, it raises the service monitor alert, puts the pause at the
			// front, and shows this pause at once.
			try
			{
				this.DeviceOnOff(WebUI.Page.Unknown);
				string title = MultiLanguage.GetMessageDefault(41, MessageType.M);
				Monitor.Service.Trigger(true, title);
				Pause pause = new Pause
				{
					Title = title,
					Message = message,
					Dialog = style
				};
				if (!Pause.List.Exists((x) => x.Equals(pause)))
				{
					// If an equal pause is already queued, it is not moved to the front, but it is
					// still displayed below.
					Pause.List.Insert(0, pause);
				}
				ShowDialogOf(pause);
				
                StackFrame[] callStack = new StackTrace().GetFrames();
                string information = "Message:" + pause.Message + Environment.NewLine;
                information += "Methods:";
                foreach (StackFrame method in callStack)
                {
                    information += Environment.NewLine + method.GetMethod().Name;
                }
                Log.Write(information, "CallOutOfService");
            }
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					message,
					style
				});
			}
		}

		public void ShowDialogOf(Pause pause)
		{
			try
			{
				// While the web UI is missing or on an unknown page, this branch only starts a
				// loop that checks every 300 ms. No dialog is drawn here.
				if(Web == null || Web.CurrentPage == WebUI.Page.Unknown)
				{
					Action waitWeb = () =>
					{
						while(Web == null || Web.CurrentPage == WebUI.Page.Unknown)
						{
							Task.Delay(300).Wait();
						}
					};
					this.WaitWeb = Global.RunOne(this.WaitWeb, waitWeb);
				}
				else
				{
                    // A pause with no dialog style gets a default style with a subtitle font size
                    // of 36.
                    WebUI.DialogStyle dialog = pause?.Dialog ?? (new WebUI.DialogStyle
                    {
                        SubtitleFont = new WebUI.Font { Size = 36 }
                    });
                    this.Web.ShowColorDialog(pause.Title, pause.Message, dialog);
                }

			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					pause
				});
			}
		}

		/// <summary>
		/// Removes the first pause whose message matches msg. If that emptied the list from the
		/// front, service restarts; otherwise the new first pause is shown. For example, clearing A
		/// from [A, B] shows B. Clearing B from [A, B] shows A again.
		/// </summary>
		public void ClearError(string msg)
		{
			try
			{
				Pause pause = Pause.List.Find((x) => x.Message == msg);
				if (pause != null)
				{
					int index = Pause.List.IndexOf(pause);
					Pause.List.Remove(pause);
					// Index 0 with an empty list means the cleared pause was the only one queued.
					if (index == 0 && Pause.List.Count == 0)
					{
						this.StartService();
					}
					if (Pause.List.Count > 0)
					{
						Pause next = Pause.List.First<Pause>();
						this.ShowDialogOf(next);
					}
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					msg
				});
			}
		}

		/// <summary>
		/// Drops every queued pause. If the out-of-service setting is on, it goes straight back out
		/// of service. Otherwise it re-enables the devices for the current page, closes the dialog
		/// and clears the service monitor alert.
		/// </summary>
		public void StartService()
		{
			try
			{
				Pause.List.Clear();
				if (this.OutOfService)
				{
					this.CallOutOfService("", null);
				}
				else
				{
					WebUI.Page page = (this.Web != null) ? this.Web.CurrentPage : WebUI.Page.Unknown;
					this.DeviceOnOff(page);
					if (this.Web != null)
					{
						this.Web.CloseDialog();
					}
					this.Monitor.Service.Trigger(false, "");
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod());
			}
		}

		#region 遊戲幣使用判斷

		public bool TokenOnSale { get; set; }

		public Control TokenSentUI { get; set; }

        public Token.Level TokenLevel { get; set; }

		public Token.Level BillLevel { get; set; }

		public Token.Level CoinLevel { get; set; }

		public Token.Exchange Exchange { get; set; }

		public TokenFor TokenType { get; set; }

		public TokenFor MakeUpType { get; set; }

		/// <summary>
		/// Creates the token, bill and coin Level objects and subscribes each to both alert
		/// handlers. It then sets up the exchange, gift, extra token game and the sending timeout
		/// handler.
		/// </summary>
		private void TokenInitialize()
		{
			try
			{
				Token.Level.MultiLanguage = MultiLanguage;
				TokenLevel = new Token.Level("TOKEN", DeviceID.Hopper);
				TokenLevel.FullAlert += new Token.Level.AlertCallBack(FullLevelAlert);
				TokenLevel.LowAlert += new Token.Level.AlertCallBack(LowLevelAlert);
				BillLevel = new Token.Level("BILL", DeviceID.Note);
				BillLevel.FullAlert += new Token.Level.AlertCallBack(FullLevelAlert);
				BillLevel.LowAlert += new Token.Level.AlertCallBack(LowLevelAlert);
				BillLevel.ShowPercent = true;
				CoinLevel = new Token.Level("COIN", DeviceID.CoinHopper);
				CoinLevel.FullAlert += new Token.Level.AlertCallBack(FullLevelAlert);
				CoinLevel.LowAlert += new Token.Level.AlertCallBack(LowLevelAlert);
				CoinLevel.ShowPercent = true;

				// A minimum of 0 or a maximum of uint.MaxValue is treated as unset and replaced
				// with a default. The defaults are token 300 to 6000, bill max 400 and coin max
				// 2000.
				if (TokenLevel.Min == 0)
					TokenLevel.SetLimit(300, TokenLevel.Max);
				if (TokenLevel.Max == uint.MaxValue)
					TokenLevel.SetLimit(TokenLevel.Min, 6000);
					
				if (BillLevel.Max == uint.MaxValue)
					BillLevel.SetLimit(BillLevel.Min, 400);
				if (CoinLevel.Max == uint.MaxValue)
					CoinLevel.SetLimit(CoinLevel.Min, 2000);
           
                #region 兌換券
                Exchange = new Token.Exchange(this);
				Exchange.CatchException += new Token.Exchange.NewException(CatchException);
				Exchange.AllEnd += new Token.Exchange.EndEvent(Exchange_AllEnd);
				#endregion
				#region 獎勵遊戲
				this.Gift = new Token.Gift(this, new JObject());
                ExtraToken = new Token.Game(0);
				#endregion

				#region 格擋式投幣器
				Token.Sending.Timeout += SendingTimeout;
				#endregion
			}
			catch (Exception ex)
			{
				CatchException(ex, MethodInfo.GetCurrentMethod());
			}
		}

		private void FullLevelAlert(string message, Token.Level level)
		{
			try
			{
				// The hopper uses a fixed monitor text; the coin hopper and note levels forward
				// the alert message.
				switch (level.Device)
				{
					case DeviceID.Hopper:
						this.Monitor.TokenIN.Trigger(true, "DISABLED DUE TO HOPPER FULL");
						break;
					case DeviceID.CoinHopper:
						this.Monitor.CoinLevel.Trigger(true, message);
						break;
					case DeviceID.Note:
						this.Monitor.NoteLevel.Trigger(true, message);
						break;
				}
				// The attendant is called only while Initializing is true; otherwise only the
				// monitor is triggered.
				if (this.Initializing)
				{
					this.CallAttendant(message, null);
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					message,
					level
				});
			}
		}

		private void LowLevelAlert(string message, Token.Level level)
		{
			try
			{
				// Only the hopper raises a monitor flag for a low level; the note and coin hopper
				// cases do nothing.
				switch (level.Device)
				{
					case DeviceID.Hopper:
						this.Monitor.TokenLevel.Trigger(true, message);
						break;
					case DeviceID.Note:
						break;
					case DeviceID.CoinHopper:
						break;
				}
				if (this.Initializing)
				{
					this.CallAttendant(message, null);
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod(), new object[]
				{
					message,
					level
				});
			}
		}

		/// <summary>
		/// Sets the token-in monitor from the hopper full state. Low token, bill full or low, and
		/// coin full or low each add their message plus a &lt;br&gt;. For example, token low and
		/// coin full give messages 69 and 72, each followed by &lt;br&gt;.
		/// </summary>
		public void CheckLevel(bool callAttendant = true)
		{
			try
			{
				string text = "";
				if (TokenLevel.Full)
				{
					this.Monitor.TokenIN.Trigger(true, "DISABLED DUE TO HOPPER FULL");
				}
				else
				{
					this.Monitor.TokenIN.Trigger(false, "");
				}
				if (TokenLevel.Low)
				{
					text += string.Format("{0}{1}", this.MultiLanguage.GetMessageDefault(69, MessageType.M).Trim(), "<br>");
				}
				if (BillLevel.Full)
				{
					text += string.Format("{0}{1}", this.MultiLanguage.GetMessageDefault(70, MessageType.M).Trim(), "<br>");
				}
				if (BillLevel.Low)
				{
					text += string.Format("{0}{1}", this.MultiLanguage.GetMessageDefault(71, MessageType.M).Trim(), "<br>");
				}
				if (CoinLevel.Full)
				{
					text += string.Format("{0}{1}", this.MultiLanguage.GetMessageDefault(72, MessageType.M).Trim(), "<br>");
				}
				if (CoinLevel.Low)
				{
					text += string.Format("{0}{1}", this.MultiLanguage.GetMessageDefault(73, MessageType.M).Trim(), "<br>");
				}
				// A full hopper adds no text, so on its own it never calls the attendant here.
				if (text.Length > 0 & callAttendant)
				{
					this.CallAttendant(text, null);
				}
			}
			catch (Exception ex)
			{
				this.CatchException(ex, MethodInfo.GetCurrentMethod());
			}
		}
		#endregion
	}
}
