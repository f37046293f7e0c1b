/*
 * Data model for a raffle and its gifts, products and display parameters, filled from JSON through
 * the JsonFormat base. Strings, lists and the parameters object start non-null, so JSON that omits
 * them leaves empty values rather than nulls.
 */
using System;
using System.Collections.Generic;

namespace ATM
{

    public class Raffles : JsonFormat
    {
        public int ID { get; set; }
        public string title { get; set; } = "";
        public string name { get; set; } = "";
        public RaffleType type { get; set; }
        /// <summary>
        /// Left at DateTime.MinValue when the JSON omits them.
        /// </summary>
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int online { get; set; }
        public int numbers { get; set; }
        
        /// <summary>
        /// Newtonsoft reuses an existing list and adds to it, so the deserialized gifts are placed
        /// in this empty list.
        /// </summary>
        public List<Gift> gifts { get; set; } = new List<Gift>();
        public Parameters parameters { get; set; } = new Parameters();

        public class Gift : JsonFormat
        {
            public int id { get; set; }
            public string title { get; set; } = "";
            public string name { get; set; } = "";
            public int gift_number { get; set; }
            public string image { get; set; } = "";

            public List<Product> products { get; set; } = new List<Product>();
        }
        public class Product : JsonFormat
        {
            public int id { get; set; }
            public string title { get; set; } = "";
            public string name { get; set; } = "";
            public int quantity { get; set; }
        }


        public class Parameters : JsonFormat
        {
            public int id { get; set; }
            public int raffle_id { get; set; }
            /// <summary>
            /// These defaults apply to any field the JSON omits. A raffle whose JSON has no
            /// parameters object keeps all of them.
            /// </summary>
            public int pattern { get; set; } = 1;
            public int gift_quantity { get; set; } = 16;
            public int direction { get; set; } = 1;
            public int speed { get; set; } = 1;
            public string bgm { get; set; } = "super_mario";

        }
    }
}
