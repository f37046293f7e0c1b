/*
 * Holds one product from the server and builds a product list from a server reply. Key mirrors the
 * ToSale enum as lowercase text. ConvertToList reads only the products of the first type in the
 * reply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace ATM
{
    public class Product
    {
        public OnSale ToSale { get; set; }
        /// <summary>
        /// The getter lowercases the enum name. The setter compares case-insensitively against
        /// every OnSale value and stops at the first match. Unmatched text leaves ToSale unchanged.
        /// </summary>
        public string Key { get { return ToSale.ToString().ToLower(); } set
            {
                foreach (OnSale sale in Enum.GetValues(typeof(OnSale)))
                {
                    if (value.ToLower() == sale.ToString().ToLower())
                    {
                        ToSale = sale;
                        return;
                    }
                }
            }
        }
        public string Title { get; set; }
        public int ID { get; set; }
        public int Type { get; set; }
        public int Price { get; set; }

        public static List<Product> ConvertToList(AtmForm atm, string strReceive)
        {
            var _result = new List<Product>();
            try
            {
                dynamic _json = JObject.Parse(strReceive); 
                // The product array is read from data.types[0].product. A parse error or a missing
                // path goes to atm's CatchException (skipped when atm is null), and the empty list
                // is returned.
                _result = JsonConvert.DeserializeObject<List<Product>>(((JArray)_json.data.types[0].product).ToString());
            }
            catch (Exception ex) { atm?.CatchException(ex, MethodBase.GetCurrentMethod() , atm, strReceive); }

            return _result;
        }

    }
}
