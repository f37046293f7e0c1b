/*
 * Fetches a gift for the current raffle and returns it as a Reply whose data also carries how many
 * chances are left. For an exchange game with no card, it first looks for an unsent gift log whose
 * sale number matches the current order and replays that log instead of asking the server.
 * Otherwise it builds a JSON request from the raffle, shift and card (and possibly order) details
 * and sends it through QueryServer. On success it stores the reply in Gift and sets the remaining
 * chance count; on failure it shows error 15.
 */
using AForge.Video.DirectShow;
using IpSocket;
using MultiLanguage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;

namespace ATM
{
    public partial class AtmForm : Form
    {
        public Reply GetGift()
        {
            // Declared dynamic so action, success and data can be set freely; for a raffle type
            // matching neither case, this empty Reply is what gets returned.
            dynamic res = new Reply();
            try
            {
                switch (Raffle.type)
                {
                    case RaffleType.ExchangeGame:

                        if (Card == NoCard)
                        {
                            var files = new List<string>(Directory.GetFiles(Token.Gift.UnsentLog.Folder));
                            // Find stops at the first match, so the files before it are each read
                            // and parsed in turn.
                            var unsentLog = files.Find(x => JObject.Parse(File.ReadAllText(x))["sale_number"].ToString() == Exchange.CurrentOrder?.sale_number);
                            if (unsentLog != null)
                            {
                                Gift.Load(unsentLog);
                                res.action = ServerAction.GetGift;
                                res.success = true;
                                res.data = Gift.Data;
                                // The left count comes from calling Exchange.Game.Play(), the same
                                // call used after a server reply.
                                res.data.left = Exchange.Game.Play().LeftChance;
                                return res;
                            }
                        }

                        dynamic data = new JObject();
                        data.action = ServerAction.GetGift;
                        data.data = new JObject();
                        // Set to empty first so the field exists even when no order is copied in;
                        // order fields are copied only while the game isn't over and an order
                        // exists.
                        data.data.sale_number = string.Empty;
                        if (!Exchange.Game.isOver)
                        {
                            if (Exchange.CurrentOrder != null)
                            {
                                Exchange.CurrentOrder.CopyTo(data.data, Set.Intersect);
                            }
                        }
                        data.data.raffle_id = Raffle.ID;
                        data.data.shift_id = Shift.ID;
                        Card.CopyTo(data.data);
                        res = QueryServer(data);
                        if (res?.success ?? false)
                        {
                            Gift = new Token.Gift(res.data);
                            if (Card == NoCard)
                            {
                                res.data.left = Exchange.Game.Play().LeftChance;
                            }
                            else
                            {
                                // Pre-decrement reports the new value: a Card.Game of 3 becomes 2,
                                // and 2 is sent back as left.
                                res.data.left = --Card.Game;
                            }
                        }
                        else
                        {
                            // res is still returned and may be null, which the ?. check above
                            // allows for.
                            Web.ShowError(15, ShowButton.Cancel);
                        }

                        break;
                    case RaffleType.ExtraToken:
                        {
                            dynamic request = new JObject();
                            request.action = ServerAction.GetGift;
                            request.data = new JObject();
                            request.data.raffle_id = Raffle.ID;
                            request.data.shift_id = Shift.ID;
                            // Extra-token requests never carry order data, only these card fields.
                            request.data.sale_number = "";
                            request.data.card_number = Card.Number;
                            request.data.card_serno = Card.SerialNumber;
                            request.data.last_code = Card.LastCode;

                            res = QueryServer(request);

                            if (res?.success ?? false)
                            {
                                Gift = new Token.Gift(res.data);
                                res.data.left = ExtraToken.Play().LeftChance;
                            }
                            else
                            {
                                Web.ShowError(15, ShowButton.Cancel);
                            }

                            break;
                        }
                }
            }
            catch (Exception e)
            {
                // The exception is handed off, and res is returned as it stood when the exception
                // was thrown.
                CatchException(e, MethodBase.GetCurrentMethod());
            }

            return res;
        }

    }
}
