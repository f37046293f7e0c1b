/*
 * Order models a sale record exchanged as JSON, with its payments held as Payment entries. Parse
 * also accepts JSON that gives only a cash amount, turning it into a single cash payment before
 * Newtonsoft fills the object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public class Order : JsonFormat
    {
        public int day_order_number { get; set; }
        public List<Payment> payments { get; set; }
        public uint sale_total { get; set; }
        public uint cash { get; set; }
        public int discount { get; set; }
        public int point { get; set; }
        public int lucky_draw { get; set; }
        public int game { get; set; }
        public uint token { get; set; }
        public uint sent { get; set; }
        public uint unsent { get; set; }
        public uint token_level { get; set; }
        public string created_at { get; set; }
        public string shift_id { get; set; }
        public string account_day { get; set; }
        /// <summary>
        /// Starts as an empty string, which stays in place when the JSON has no sale_number.
        /// </summary>
        public string sale_number { get; set; } = "";
        public string card_number { get; set; }
        public string card_serno { get; set; }
        public string last_code { get; set; }
        public Token.Promo Promo { get; set; }

        public Order() { }

        public Order(Payment payment)
        {
            payments = new List<Payment> { payment };
        }

        /// <summary>
        /// Hides JsonFormat.Parse with a version that returns an Order. After reporting any
        /// failure, including malformed JSON, it returns null.
        /// </summary>
        public static new Order Parse(string json)
        {
            try
            {
                dynamic dynamicOrder = JObject.Parse(json);
                if (dynamicOrder.payments == null) // if no payment, create one.
                {
                    // Example: {"cash":100} becomes payments [{Cash, amount 100}] with sale_total
                    // 100. A missing cash member makes the uint cast fail, so Parse returns null.
                    var newPayment = new Payment()
                    {
                        payment_type_id = Pay.Cash,
                        amount = (uint)dynamicOrder.cash
                    };
                    var payments = new JArray();
                    payments.Add(newPayment.ToJObject());
                    dynamicOrder.payments = payments;
                    // sale_total is set from cash, replacing any value the JSON supplied.
                    dynamicOrder.sale_total = dynamicOrder.cash;
                }
                return JsonConvert.DeserializeObject<Order>(dynamicOrder.ToString());
            }
            catch (Exception ex)
            {
                CatchException?.Invoke(ex, System.Reflection.MethodBase.GetCurrentMethod(), json);
            }
            return null;
        }
    }

    /// <summary>
    /// These are public fields rather than properties; Newtonsoft serializes public fields as well,
    /// so both are read and written.
    /// </summary>
    public class Payment : JsonFormat
    {
        public Pay payment_type_id;
        public uint amount;
    }
}
