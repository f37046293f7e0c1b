/*
 * Maps a JSON exchange scheme: an id, a start and end time, a protect value, and per card level
 * type an image and a list of rules. Each rule pairs an amount with token, point, lucky draw and
 * game values.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
namespace ATM
{
    public class Exchanges : JsonFormat
    {
        public int id { get; set; }
        public DateTime start_datetime { get; set; }
        public DateTime end_datetime { get; set; }
        public int protect { get; set; }
        /// <summary>
        /// Starts as an empty list, so a scheme whose JSON has no cards key can still be enumerated
        /// without a null check.
        /// </summary>
        public List<Card> cards { get; set; } = new List<Card>();

        public class Card
        {
          public int card_level_type { get; set; }
          public string image { get; set; } = "";
          public List<Rule> rules { get; set; } = new List<Rule>();
          public class Rule
          {
            public uint  amount { get; set; }
            public uint token { get; set; }
            public int point { get; set; }
            public int lucky_draw { get; set; }
            public int game { get; set; }
          }
        }
    }

    
}
