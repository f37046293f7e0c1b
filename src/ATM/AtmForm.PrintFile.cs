/*
 * Builds the Shift or end-of-day report text file for AccountDay and returns its path. The mode
 * comes from comparing the passed ini with ShiftIni and EODini by reference. Balance totals are
 * read from that ini, per-token order counts from today's upload JSON files, gift counts from
 * today's gift logs, and token increase and empty history from GetTokenData. Align lays out each
 * section as columns, and the lines are kept in lists until the end. Then all sections are
 * appended to PrintTxt in an order set by the card-reader and game options. Any exception goes to
 * CatchException, and PrintTxt is still returned.
 */
using Newtonsoft.Json.Linq;
using io.api;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;

namespace ATM
{
    public partial class AtmForm : Form
    {
        /// <summary>
        /// The result is the PrintTxt field, which is only reassigned when ini is ShiftIni or
        /// EODini. For any other ini the sections are appended to whatever path PrintTxt already
        /// held, using a default SumOf.
        /// </summary>
        public string SavePrintFile(clsIni ini)
        {
            try
            {
                string PrintFile = AccountDay.ToString("yyyyMMdd");
                // There is one subfolder per year of the account day, and EodHistoryForm finds the
                // EOD files in these subfolders by searching recursively.
                string folder = $"{Shift.PrintFolder}\\{AccountDay.Year}\\";
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }


                // These two flags control which optional rows and sections are written. Game rows
                // appear if either the exchange or the extra-token game option is on.
                bool UseCardReader = Config.CardReader.Enabled.Get();
                bool UseGame = Config.Game.ForExchange.Get() || Config.Game.ForExtraToken.Get();

                Token.Setting.SumOf SumOf = new Token.Setting.SumOf();
                // WriteAllText with an empty string creates or truncates the file. Running the
                // report again for the same shift or day therefore replaces the earlier one
                // instead of adding to it.
                if (ini == ShiftIni)
                {
                    PrintFile = $"{AccountDay:yyyyMMdd}_Shift_{Shift.ID}.txt";
                    PrintTxt = folder + PrintFile;
                    File.WriteAllText(PrintTxt, "");
                    // The title is right-aligned to 24 characters and followed by a blank line.
                    string[] title = { MultiLanguage.GetMessageDefault(122, MessageType.U).PadLeft(24), " " };
                    File.AppendAllLines(PrintTxt, title);
                    SumOf = Staff.Setting.GetSum().Shift;
                }
                else if (ini == EODini)
                {
                    // The _EOD.txt suffix is the pattern that EodHistoryForm lists.
                    PrintFile = $"{AccountDay:yyyyMMdd}_EOD.txt";
                    PrintTxt = folder + PrintFile;
                    File.WriteAllText(PrintTxt, "");
                    string[] title = { MultiLanguage.GetMessageDefault(123, MessageType.U).PadLeft(24), " " };
                    File.AppendAllLines(PrintTxt, title);
                    SumOf = Staff.Setting.GetSum().EOD;
                }

                // get information of balance
                Dictionary<string, string> infoDict = new Dictionary<string, string>();
                // Rows are label/value pairs. Add throws on a repeated key, which is why the
                // spacer rows use keys of one, two and three spaces. A duplicated translated label
                // would abort the report through the outer catch.
                infoDict.Add(MultiLanguage.GetMessageDefault(124, MessageType.U), Store);
                infoDict.Add(MultiLanguage.GetMessageDefault(125, MessageType.U), MachineSN);
                infoDict.Add(MultiLanguage.GetMessageDefault(126, MessageType.U), AccountDay.ToString(Global.DateDisplayFormat));
                infoDict.Add(MultiLanguage.GetMessageDefault(127, MessageType.U), Global.DayOfWeekIn(MultiLanguage.cultureName, AccountDay));
                if (ini == ShiftIni)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(128, MessageType.U), Shift.Title);
                }
                infoDict.Add(MultiLanguage.GetMessageDefault(130, MessageType.U), DateTime.Now.ToString(Global.TimeDisplayFormat));
                if (Config.Staff.AutoLogin == false)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(129, MessageType.U), Staff.Name);
                }
                infoDict.Add(" ", " ");
                // ReadInteger falls back to 0 when the section or key is missing. N0 adds group
                // separators, so 12345 prints as 12,345 under an English culture.
                infoDict.Add(MultiLanguage.GetMessageDefault(131, MessageType.U), $"{ini.ReadInteger("BILLS", "TOTAL", 0):N0}");
                infoDict.Add(MultiLanguage.GetMessageDefault(132, MessageType.U), $"{ini.ReadInteger("COINS", "TOTAL", 0):N0}");
                infoDict.Add(MultiLanguage.GetMessageDefault(133, MessageType.U), $"{ini.ReadInteger("GENERAL", "TOTAL_AMOUNT", 0):N0}");
                infoDict.Add("  ", "  ");
                infoDict.Add(MultiLanguage.GetMessageDefault(134, MessageType.U), $"{SumOf.Increase:N0}");
                // Exchange and make-up tokens share one row; for example, 100 exchange and 20
                // make-up print as 120.
                infoDict.Add(MultiLanguage.GetMessageDefault(136, MessageType.U), $"{ini.ReadInteger("TOKENS", TokenFor.EXCHANGE.ToString(), 0) + ini.ReadInteger("TOKENS", TokenFor.MAKEUP.ToString(), 0):N0}");

                infoDict.Add(MultiLanguage.GetMessageDefault(135, MessageType.U), $"{SumOf.Empty:N0}");

                // The difference total appears only in the EOD report.
                if (ini == EODini)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(159, MessageType.U), $"{SumOf.EH_Difference:N0}");
                }

                if (UseCardReader)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(137, MessageType.U), $"{ini.ReadInteger("TOKENS", "TOPUP", 0):N0}");
                    infoDict.Add(MultiLanguage.GetMessageDefault(138, MessageType.U), $"{ini.ReadInteger("TOKENS", TokenFor.PICK_UP.ToString(), 0):N0}");
                }
                if (UseGame)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(139, MessageType.U), $"{ini.ReadInteger("TOKENS", TokenFor.GAME.ToString(), 0):N0}");
                }
                // The current token level is listed only when boxes are not emptied at EOD.
                if (Config.Staff.EmptyBoxesAtEOD == false)
                {
                    infoDict.Add(MultiLanguage.GetMessageDefault(140, MessageType.U), $"{TokenLevel.Value:N0}");
                }
                infoDict.Add("   ", "  ");
                // Only the last six digits of the odometer are printed: 12,345,678 becomes
                // 345,678.
                infoDict.Add(MultiLanguage.GetMessageDefault(163, MessageType.U), $"{TokenODO % 1000000:N0}");


                // The balance block has no middle column, so Align gets an empty list for it. Keys
                // and Values enumerate in matching order, which keeps each label beside its value.
                List<string> key = infoDict.Keys.ToList();
                List<string> ds = new List<string>();
                List<string> val = infoDict.Values.ToList();
                List<string> lines = Align(key, ds, val);
                // A separate copy is kept because lines is reassigned for every later section.
                List<string> balancesData = new List<string>(lines);

                // get upload jsons
                List<string> jsons = new List<string>();
                // Order files from today's TEMP and Order folders are counted together.
                folder = Upload.TEMP.GetFolderOfToday();
                jsons.AddRange(Directory.GetFiles(folder));
                folder = Upload.Order.GetFolderOfToday();
                jsons.AddRange(Directory.GetFiles(folder));


                string[] jsonFiles = jsons.ToArray();

                // Every configured exchange-rate token starts at 0, so each denomination gets a
                // row even with no orders. The sorted dictionaries list rows in ascending token
                // order, and two rates with the same Token would make Add throw.
                SortedDictionary<uint, int> notCard = new SortedDictionary<uint, int>();
                SortedDictionary<uint, int> hasCard = new SortedDictionary<uint, int>();
                foreach (Token.Exchange.RateOf rate in Exchange.Rate.Values)
                {
                    notCard.Add(rate.Token, 0);
                    hasCard.Add(rate.Token, 0);
                }

                foreach (string file in jsonFiles)
                {
                    // The empty catch skips any file that cannot be read, parsed or converted, so
                    // one bad file does not stop the report.
                    try
                    {
                        dynamic json = JObject.Parse(File.ReadAllText(file));
                        // In Shift mode only orders tagged with the current shift ID are counted;
                        // EOD counts every file.
                        if (ini == ShiftIni)
                        {
                            string SHIFT_ID = json.shift_id;
                            if (Shift.ID != SHIFT_ID)
                            {
                                continue;
                            }
                        }

                        // Card number and serial are concatenated, with nulls treated as empty
                        // text. An order therefore counts as a card order if either field has any
                        // text.
                        string CardNumber = "";
                        CardNumber += json.card_number ?? "";
                        CardNumber += json.card_serno ?? "";

                        // A token value that is not among the exchange rates still gets its own
                        // row, added with a count of 1.
                        uint token = json.token;
                        if (CardNumber.Length > 0)
                        {
                            if (hasCard.ContainsKey(token))
                            {
                                ++hasCard[token];
                            }
                            else
                            {
                                hasCard.Add(token, 1);
                            }
                        }
                        else
                        {
                            if (notCard.ContainsKey(token))
                            {
                                ++notCard[token];
                            }
                            else
                            {
                                notCard.Add(token, 1);
                            }
                        }


                    }
                    catch (Exception ex) { }
                }


                // Each row holds the label, the order count, and count times token; for example,
                // token 50 with 3 orders gives 3 and 150. The header texts are then inserted at
                // index 0 of all three lists so the columns stay in step.
                key = hasCard.Keys.Select(x => MultiLanguage.GetMessageDefault(143, MessageType.U, x.ToString("N0"))).ToList();
                ds = hasCard.Values.Select(x => x.ToString("N0")).ToList();
                val = hasCard.Keys.Select(x => (hasCard[x] * x).ToString("N0")).ToList();
                key.Insert(0, MultiLanguage.GetMessageDefault(144, MessageType.U));
                ds.Insert(0, MultiLanguage.GetMessageDefault(145, MessageType.U));
                val.Insert(0, MultiLanguage.GetMessageDefault(146, MessageType.U));
                lines = Align(key, ds, val);
                List<string> cardHasOrders = new List<string>();
                cardHasOrders.Add(" ");
                cardHasOrders.Add($"[{MultiLanguage.GetMessageDefault(141, MessageType.U)}]");
                cardHasOrders.AddRange(lines);
                // A blank line, the title and a single aligned line mean there are no data rows,
                // so a placeholder line is added.
                if (cardHasOrders.Count < 4)
                {
                    string s = " " + MultiLanguage.GetMessageDefault(150, MessageType.U);
                    cardHasOrders.Add(s);
                }

                // This uses the same layout as the card section, for orders with no card number or
                // serial.
                key = notCard.Keys.Select(x => MultiLanguage.GetMessageDefault(143, MessageType.U, x.ToString("N0"))).ToList();
                ds = notCard.Values.Select(x => x.ToString("N0")).ToList();
                val = notCard.Keys.Select(x => (notCard[x] * x).ToString("N0")).ToList();
                key.Insert(0, MultiLanguage.GetMessageDefault(144, MessageType.U));
                ds.Insert(0, MultiLanguage.GetMessageDefault(145, MessageType.U));
                val.Insert(0, MultiLanguage.GetMessageDefault(146, MessageType.U));
                lines = Align(key, ds, val);
                List<string> cardNotHasOrders = new List<string>();
                cardNotHasOrders.Add(" ");
                cardNotHasOrders.Add($"[{MultiLanguage.GetMessageDefault(142, MessageType.U)}]");
                cardNotHasOrders.AddRange(lines);
                if (cardNotHasOrders.Count < 4)
                {
                    string s = " " + MultiLanguage.GetMessageDefault(150, MessageType.U);
                    cardNotHasOrders.Add(s);
                }

                // gift orders
                folder = Token.Gift.Log.GetFolderOfToday();
                jsonFiles = Directory.GetFiles(folder);
                // Gift log entries are grouped by GiftID in ascending order. Entries with a card
                // number or serial go to giftEmpty and the rest to giftSold. The first entry for
                // an ID fixes its number, title and token; later ones only increment Count.
                SortedDictionary<int, GiftInfo> giftSold = new SortedDictionary<int, GiftInfo>();
                SortedDictionary<int, GiftInfo> giftEmpty = new SortedDictionary<int, GiftInfo>();

                foreach (string file in jsonFiles)
                {
                    try
                    {
                        dynamic json = JObject.Parse(File.ReadAllText(file));

                        if (ini == ShiftIni)
                        {
                            string SHIFT_ID = json.shift_id;

                            if (Shift.ID != SHIFT_ID)
                            {
                                continue;
                            }
                        }

                        string CardNumber = "";
                        CardNumber += json.card_number ?? "";
                        CardNumber += json.card_serno ?? "";

                        // These dynamic conversions throw if a field is missing or not numeric,
                        // which skips that file.
                        int GiftID = json.gift_id;
                        int GiftNumber = json.gift_number;
                        string GiftTitle = json.gift_title;
                        int GiftToken = json.token;


                        if (CardNumber.Length > 0)
                        {
                            if (giftEmpty.ContainsKey(GiftID))
                            {
                                ++giftEmpty[GiftID].Count;
                            }
                            else
                            {
                                giftEmpty.Add(GiftID, new GiftInfo(GiftNumber, GiftTitle, GiftToken));
                            }
                        }
                        else
                        {
                            if (giftSold.ContainsKey(GiftID))
                            {
                                ++giftSold[GiftID].Count;
                            }
                            else
                            {
                                giftSold.Add(GiftID, new GiftInfo(GiftNumber, GiftTitle, GiftToken));
                            }
                        }

                    }
                    catch (Exception ex) { }
                }

                // The columns are NumberTitle, Count and SubTotal from GiftInfo, under the same
                // kind of header row as the order sections.
                key = giftEmpty.Values.Select(x => x.NumberTitle).ToList();
                ds = giftEmpty.Values.Select(x => x.Count.ToString("N0")).ToList();
                val = giftEmpty.Values.Select(x => x.SubTotal.ToString("N0")).ToList();
                key.Insert(0, MultiLanguage.GetMessageDefault(147, MessageType.U));
                ds.Insert(0, MultiLanguage.GetMessageDefault(145, MessageType.U));
                val.Insert(0, MultiLanguage.GetMessageDefault(146, MessageType.U));
                lines = Align(key, ds, val);
                List<string> giftEmptyData = new List<string>();
                giftEmptyData.Add(" ");
                giftEmptyData.Add($"[{MultiLanguage.GetMessageDefault(148, MessageType.U)}]");
                giftEmptyData.AddRange(lines);
                if (giftEmptyData.Count < 4)
                {
                    string s = " " + MultiLanguage.GetMessageDefault(150, MessageType.U);
                    giftEmptyData.Add(s);
                }


                key = giftSold.Values.Select(x => x.NumberTitle).ToList();
                ds = giftSold.Values.Select(x => x.Count.ToString("N0")).ToList();
                val = giftSold.Values.Select(x => x.SubTotal.ToString("N0")).ToList();
                key.Insert(0, MultiLanguage.GetMessageDefault(147, MessageType.U));
                ds.Insert(0, MultiLanguage.GetMessageDefault(145, MessageType.U));
                val.Insert(0, MultiLanguage.GetMessageDefault(146, MessageType.U));
                lines = Align(key, ds, val);
                List<string> giftSoldData = new List<string>();
                giftSoldData.Add(" ");
                giftSoldData.Add($"[{MultiLanguage.GetMessageDefault(149, MessageType.U)}]");
                giftSoldData.AddRange(lines);
                if (giftSoldData.Count < 4)
                {
                    string s = " " + MultiLanguage.GetMessageDefault(150, MessageType.U);
                    giftSoldData.Add(s);
                }

                // get token history
                dynamic DataTokens = GetTokenData(Shift.ID);
                // EOD mode replaces the current shift's history with the full history.
                if (ini == EODini)
                {
                    DataTokens = GetTokenData("all");
                }

                key = new List<string>();
                ds = new List<string>();
                val = new List<string>();
                foreach (dynamic tr in DataTokens)
                {
                    // A missing set defaults to None. A row is listed when tokens went in or when
                    // it is flagged Increase, so a zero-token increase still appears with its
                    // time.
                    Token.Setting.Set set = tr.set ?? Token.Setting.Set.None;
                    uint t = tr.in_token;
                    string CreatedAt = Global.DisplayTime(tr.created_at);
                    if (t > 0 || set == Token.Setting.Set.Increase)
                    {
                        key.Add(CreatedAt);
                        val.Add(t.ToString("N0"));
                    }
                }

                lines = Align(key, ds, val);
                List<string> tokenIncreaseData = new List<string>();
                tokenIncreaseData.Add(" ");
                tokenIncreaseData.Add($"[{MultiLanguage.GetMessageDefault(151, MessageType.U)}]");
                tokenIncreaseData.AddRange(lines);
                // This block has no header row, so fewer than three lines means Align returned
                // nothing and a placeholder is added.
                if (tokenIncreaseData.Count < 3)
                {
                    tokenIncreaseData.Add(" " + MultiLanguage.GetMessageDefault(150, MessageType.U));
                }

                key = new List<string>();
                ds = new List<string>();
                val = new List<string>();
                foreach (dynamic tr in DataTokens)
                {
                    Token.Setting.Set set = tr.set ?? Token.Setting.Set.None;
                    int t = tr.out_token;
                    string CreatedAt = Global.DisplayTime(tr.created_at);

                    // Rows with tokens out, or flagged Empty, are listed with eh_difference in
                    // brackets, signed when positive. With 200 out, a difference of 5 prints 200
                    // (+5), -3 prints 200 (-3), and 0 prints 200 (0).
                    if (t > 0 || set == Token.Setting.Set.Empty)
                    {
                        int diff = tr.eh_difference;
                        string b = diff > 0 ? "+" : "";
                        b += $"{diff:N0}";
                        b = $"({b})";
                        key.Add(CreatedAt);
                        val.Add($"{t:N0} {b}");
                    }
                }

                lines = Align(key, ds, val);
                List<string> tokenEmptyData = new List<string>();
                tokenEmptyData.Add(" ");
                tokenEmptyData.Add($"[{MultiLanguage.GetMessageDefault(152, MessageType.U)}]");
                tokenEmptyData.AddRange(lines);
                if (tokenEmptyData.Count < 3)
                {
                    tokenEmptyData.Add(MultiLanguage.GetMessageDefault(150, MessageType.U));
                }

                // Sections are written in a fixed order: balances, token increases, card orders if
                // the card reader is on, and non-card orders. Gift sections follow if games are
                // on, and the card one also needs the card reader. Token empties come last.
                File.AppendAllLines(PrintTxt, balancesData);

                File.AppendAllLines(PrintTxt, tokenIncreaseData);
                if (UseCardReader)
                {
                    File.AppendAllLines(PrintTxt, cardHasOrders);
                }

                File.AppendAllLines(PrintTxt, cardNotHasOrders);
                if (UseGame)
                {
                    if (UseCardReader)
                    {
                        File.AppendAllLines(PrintTxt, giftEmptyData);
                    }

                    File.AppendAllLines(PrintTxt, giftSoldData);
                }
                File.AppendAllLines(PrintTxt, tokenEmptyData);
            }
            catch (Exception ex)
            {
                // A failure before the appends leaves only the title in the file, and a failure
                // during them leaves some sections. Either way the path is still returned.
                CatchException(ex, MethodBase.GetCurrentMethod(), ini);
            }

            return PrintTxt;
        }
    }
}
