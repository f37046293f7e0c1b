/*
 * Provides a coin acceptor test screen. While the form is shown, each coin value passed to the
 * static CoinReceived callback is listed newest first with its time, along with a running count
 * and total. The device is switched to the coin-test page when the form is shown and switched back
 * when it closes.
 */
using System;
using System.Windows.Forms;

namespace ATM.OtherForm
{
    /// <summary>
    /// 投幣器測試：開啟投幣器，顯示收到的硬幣
    /// </summary>
    public class EquipmentForm : AtmThemeForm
    {
        // AtmForm 收到 110 (Coin Accepted) 時呼叫
        public static Action<uint> CoinReceived { get; set; }
        private ListBox listCoins;
        private Label labelTotal;
        private uint Total { get; set; }

        public EquipmentForm(AtmForm atm) : base(atm)
        {
            try
            {
                StatusBanner.Title = "Coin Acceptor Test";
                labelTotal = Add(new Label(), "0", 40, 130, 600, 40);
                listCoins = Add(new ListBox(), null, 40, 180, 600, 400);
                // CoinReceived is static, so only the most recently constructed form receives
                // coins, and closing that form clears the callback.
                CoinReceived = OnCoinReceived;
                Shown += (s, e) => MainForm.DeviceOnOff(WebUI.Page.CoinTest);
                FormClosed += (s, e) =>
                {
                    CoinReceived = null;
                    MainForm.DeviceOnOff();
                };
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm);
            }
        }

        private void OnCoinReceived(uint coin)
        {
            try
            {
                InvokeIfRequired(() =>
                {
                    // This runs on the UI thread whichever thread calls it. For example, coins of
                    // 10 and 50 show 2 coins, total 60.
                    Total += coin;
                    listCoins.Items.Insert(0, $"{DateTime.Now:HH:mm:ss}  {coin:N0}");
                    labelTotal.Text = $"{listCoins.Items.Count} coins, total {Total:N0}";
                });
            }
            catch (Exception ex)
            {
                CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), coin);
            }
        }
    }
}
