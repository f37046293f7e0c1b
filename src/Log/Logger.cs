/*
 * Appends timestamped entries to one log file per day inside a folder, plus a per-mark file when a
 * mark is given. Write formats the entry, then under a per-instance lock recreates the folder,
 * runs Clean on the first write of each day and appends. Write swallows its own failures, while
 * the constructor and Clean report theirs through AtmForm.NewException when it is set.
 */
using System;
using System.IO;
using System.Reflection;

namespace Log
{
    // 每天一個記錄檔 (yyyyMMdd.log)，有 mark 時另寫一份 yyyyMMdd_mark.log；超過 days 天的檔案刪除
    public class Logger
    {
        public string Folder { get; protected set; }
        public int Days { get; protected set; }
        private DateTime CleanDay { get; set; }
        private readonly object WriteLock = new object();

        public Logger(string folder, int days = 30)
        {
            Folder = folder;
            Days = days;
            try
            {
                Directory.CreateDirectory(Folder);
            }
            catch (Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod(), folder, days);
            }
        }

        public void Write(string text, string mark = null, long timeTicks = long.MinValue)
        {
            try
            {
                // Passed ticks only change the printed time, since the file name comes from
                // DateTime.Today, so an entry stamped yesterday still lands in today's file.
                DateTime time = timeTicks == long.MinValue ? DateTime.Now : new DateTime(timeTicks);
                string entry = $"[{time:yyyy-MM-dd HH:mm:ss.fff}]{(mark == null ? "" : " " + mark)}\r\n{text}\r\n\r\n";
                string day = DateTime.Today.ToString("yyyyMMdd");
                lock (WriteLock)
                {
                    Directory.CreateDirectory(Folder);
                    // CleanDay starts at default(DateTime), so the first write after start runs
                    // Clean, then once per calendar day.
                    if (CleanDay != DateTime.Today) Clean();
                    File.AppendAllText(Folder + "\\" + day + ".log", entry);
                    // An empty mark writes no mark file, yet the header still gains a trailing
                    // space because only null is skipped there.
                    if (!string.IsNullOrEmpty(mark))
                        File.AppendAllText(Folder + $"\\{day}_{mark}.log", entry);
                }
            }
            catch (Exception ex)
            {
                // 不回呼 NewException: CatchException 本身會寫記錄
            }
        }

        // 刪除超過保留天數的記錄檔
        private void Clean()
        {
            try
            {
                CleanDay = DateTime.Today;
                foreach (string file in Directory.GetFiles(Folder))
                {
                    // Every file in the folder is checked, not just .log files; Days = 0 deletes
                    // anything last written before today's midnight.
                    if (File.GetLastWriteTime(file) < DateTime.Today.AddDays(-Days))
                        File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                ATM.AtmForm.NewException?.Invoke(ex, MethodBase.GetCurrentMethod());
            }
        }
    }
}
