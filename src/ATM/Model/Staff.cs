/*
 * Holds one staff record; setting the write-only MainForm creates a fresh Token.Setting bound to
 * that form and this staff.
 */
namespace ATM
{
    public class Staff
    {
        //員工資料庫
        public string ID { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public bool Protect { get; set; }

        public Token.Setting Setting { get; set; }

        public AtmForm MainForm 
        { set 
            { 
                Setting = new Token.Setting(value, this); 
            } 
        }
    }
}
