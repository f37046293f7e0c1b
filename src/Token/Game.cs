/*
 * Counts the game rounds of one order and signals their end through a static Over delegate shared
 * by every instance.
 */
using ATM;
using Newtonsoft.Json.Linq;

namespace Token
{
    /// <summary>
    /// 股票雲端遊戲
    /// </summary>
    public class Game
    {
        public ATM.RaffleType Raffle { get; set; }
        /// <summary>
        /// 可玩遊戲機的總局數
        /// </summary>
        public int PlayChance { get; set; }
        /// <summary>
        /// 剩餘未玩的局數
        /// </summary>
        public int LeftChance { get; set; }
        private bool over { get; set; }
        /// <summary>
        /// Over fires only when isOver turns from false to true; setting true again does nothing.
        /// </summary>
        public bool isOver
        {
            get
            {
                return over;
            }
            set
            {
                bool previous = over;
                over = value;
                if (over && over != previous)
                {
                    Over?.Invoke(this);
                }
            }
        }
        /// <summary>
        /// 抽中的奖品清单
        /// </summary>
        public JArray GiftLogs { get; set; }
        public delegate void Trigger(Game game);
        public static Trigger Over;
        /// <summary>
        /// 股票雲端遊戲
        /// </summary>
        /// <param name="chance">可玩遊戲機的總局數</param>
        public Game(int chance)
        {
            PlayChance = chance;
            LeftChance = chance;
            // Zero or negative rounds end the game at once, raising Over during construction.
            if (LeftChance <= 0) { isOver = true; }
        }
        /// <summary>
        /// 局數扣除一局
        /// </summary>
        public Game Play()
        {
            // Play never sets isOver, so callers must end the game when LeftChance reaches zero.
            LeftChance--;
            return this;
        }
    }
}
