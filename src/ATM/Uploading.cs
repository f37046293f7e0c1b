/*
 * Uploads saved order files to the local server on a one-minute WinForms timer. The constructor
 * opens three logs (TEMP, Order, UploadError) and starts the timer. On each tick, if the socket is
 * connected, the previous task is not running and the form is logged in, a new background task
 * runs. If the Shift temp folder holds any file, that task only calls Shift.UploadStart. Otherwise
 * it passes up to five TEMP files, in name order, to Upload and stops at the first failure. Upload
 * sends one order, writes the server's sale number back into the file, and moves finished files
 * into the Order log.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ATM
{
    public class Uploading
    {
        [SuppressMessage("Style", "IDE1006:命名樣式", Justification = "<暫止>")]
        public Token.Log TEMP { get; set; }

        [SuppressMessage("Style", "IDE1006:命名樣式", Justification = "<暫止>")]
        public Token.Log Order { get; set; }

        [SuppressMessage("Style", "IDE1006:命名樣式", Justification = "<暫止>")]
        public Token.Log Error { get; set; }
        private Timer UploadTimer { get; set; }
        private Task UploadTask { get; set; }
        private AtmForm MainForm { get; set; }

        public delegate void NewException(Exception ex, MethodBase method, params object[] args);
        public event NewException CatchException;
        public Uploading(AtmForm atm)
        {
            MainForm = atm;
            TEMP = new Token.Log(MainForm, "TEMP", true);
            Order = new Token.Log(MainForm, "Order", true);
            Error = new Token.Log(MainForm, "UploadError", true);

            // This task is never started, so its status is Created rather than Running, and the
            // first tick can proceed.
            UploadTask = new Task(() => { });
            UploadTimer = new Timer();
            UploadTimer.Interval = 60 * 1000;
            UploadTimer.Tick += UploadTimer_Tick;
            UploadTimer.Start();
        }

        /// <summary>
        /// 1.將一個 TEMP 資料夾全部上傳完成後，才會處理下一個
        /// 2.存放上傳失敗檔：Token / UploadingError (單商品單交易、支付失敗交易)
        /// </summary>
        private void UploadTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The Running check keeps ticks from starting a second upload task while one is
                // still busy.
                if (!MainForm.LocalServerSyncSocket.Connected || UploadTask.Status == TaskStatus.Running) return;

                if (!MainForm.Logged)
                {
                    return;
                }

                UploadTask = new Task(() =>
                {

                    // Pending Shift files take the whole round. TEMP orders wait for a later tick.
                    if (Directory.GetFiles(Shift.Temp.Folder, "*", SearchOption.AllDirectories).Length > 0)
                    {
                        Shift.UploadStart();
                        return;
                    }

                    // Today's TEMP folder is tried first. When it is empty, the whole TEMP folder,
                    // all days, is searched.
                    var _files = new DirectoryInfo(TEMP.GetFolderOfToday()).GetFiles("*", SearchOption.AllDirectories);

                    if (_files.Length == 0)
                        _files = new DirectoryInfo(TEMP.Folder).GetFiles("*", SearchOption.AllDirectories);

                    var _uploadFiles = from paths in _files orderby paths.Name select paths; //檔案名稱排序上傳;

                    var _count = 5;
                    foreach (var _path in _uploadFiles)
                    {
                        // With pre-decrement, _count goes 4, 3, 2, 1, 0 for the first five files.
                        // The sixth file makes it -1 and ends the round.
                        if (--_count < 0)
                            return;
                        //上傳不成功 Return
                        if (!Upload(_path.FullName)) return;
                    }
                });
                UploadTask.Start();
            }
            catch (Exception ex) { CatchException?.Invoke(ex, MethodBase.GetCurrentMethod()); }
        }

        /// <summary>
        /// 成功 return true，外面的流程才會繼續
        /// 失敗 return false
        /// </summary>
        /// <param name="orderPath"></param>
        /// <returns></returns>
        public bool Upload(string orderPath)
        {
            // Stays false if anything throws before a reply is read.
            var _result = false;
            ATM.Order _order = null;

            try
            {
                // Returns before the filing step below, so the file stays in TEMP and is retried
                // on a later tick.
                if (!MainForm.LocalServerSyncSocket.Connected)
                {
                    return false;
                }

                dynamic _json = new JObject();
                _json.action = ServerAction.UploadOrder;
                _order = ATM.Order.Parse(File.ReadAllText(orderPath));
                _json.data = _order.ToJObject();
                // The products field is replaced by the list the form builds from the order.
                _json.data.products = MainForm.GetOrderProducts(_order.ToJObject());

                var _reply = (Reply)MainForm.QueryServer(_json);
                _result = _reply.success;


                // An empty reply or a dropped connection also skips filing, so the order stays in
                // TEMP.
                if (_reply.Empty || !MainForm.LocalServerSyncSocket.Connected)
                {
                    return false;
                }

                // Reply code 31 counts as success even when the success flag is false.
                if (_reply.code == 31)
                {
                    _result = true;
                }

                //保留訂單號碼，以防上傳到一半斷線，決定是否先寫入一次本地檔案
                if (_order.sale_number.Length == 0 && _result)
                {
                    // The sale number is written back only once, for an order that had none. A
                    // resend then carries it. Null reply data leaves it empty.
                    _order.sale_number = _reply.data == null ? "" : _reply.data["sale_number"].ToString();
                    File.WriteAllText(orderPath, _order.ToString(false));

                    // A no-card order returns here, before filing. It stays in TEMP, now holding
                    // its sale number, and is sent again on a later tick.
                    if (_order.card_number == MainForm.NoCard.Number)
                    {
                        return _result;
                    }
                }

                //交易過程
                if (MainForm.Card != MainForm.NoCard)
                {
                    // Reply data is merged into the current card's transaction only when a real
                    // card is present.
                    MainForm.Card.Transaction.Merge(_reply.data);
                }
            }
            catch (Exception ex)
            {
                CatchException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }

            try
            {
                var _errorNumber = _order?.sale_number.Trim();

                // Filing happens only when unsent is zero. That includes an unparseable file,
                // where _order is null and so counts as 0. A failed order is first copied to the
                // UploadError log, then every filed order is moved into the Order log.
                if ((_order?.unsent ?? 0) == 0)
                {
                    if (!_result) { Error.CopyFrom(orderPath); }
                    Order.MoveFrom(orderPath);
                }
            }
            catch (Exception ex)
            {
                CatchException?.Invoke(ex, MethodBase.GetCurrentMethod());

            }
            return _result;
        }
    }


}
