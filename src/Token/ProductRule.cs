/*
 * Property bag for one product rule, with snake_case property names and a parameterless
 * constructor so a JSON deserializer can create and fill it.
 */
using ATM;


namespace Token
{
    public class ProductRule : JsonFormat
    {
        public int id { get; set; }
        public string title { get; set; }
        public int use_product_id { get; set; }
        public uint use_quantity { get; set; }
        public bool limit { get; set; }
        public int get_product_id { get; set; }
        public uint get_quantity { get; set; }
        public int exchange_id { get; set; }
        public int card_level_id { get; set; }
        public uint token { get; set; }
        public ProductRule()
        {
        }
    }
}
