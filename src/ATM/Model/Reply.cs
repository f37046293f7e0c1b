/*
 * Reply holds a server response parsed from JSON. Parse turns null or empty text into a reply
 * flagged Empty, and a JSON null into a reply with default values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATM
{
    public class Reply : JsonFormat
    {
        /// <summary>
        /// Internal, so Newtonsoft neither reads nor writes it by default; only Parse sets it.
        /// </summary>
        internal bool Empty { get; set; }
        public bool success { get; set; }
        public int code { get; set; }
        public string action { get; set; } = "-1";
        public string message { get; set; } = "";
        public JObject data { get; set; } = new JObject();

        public static new Reply Parse(string json)
        {
            if (json == null || json.Length == 0)
            {
                return new Reply()
                {
                    Empty = true,
                    message = "No Reply."
                };
            }
            // Malformed JSON throws here, and this method does not catch it.
            var reply = JsonConvert.DeserializeObject<Reply>(json);
            if (reply == null)
            {
                reply = new Reply();
            }
            return reply;
        }
    }
}
