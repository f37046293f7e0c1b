/*
 * Writes, files and tidies log files under a folder built from the current directory, the class's
 * namespace and a subfolder. Files go either straight into that folder or into year\month\day
 * subfolders, chosen by InDateFolder. Write names each file by timestamp. MoveFrom and CopyFrom
 * take an existing JSON file and place it under the day taken from its content. ProcessDirectory
 * removes empty subfolders whenever a Log is constructed. Errors are passed to the main form's
 * CatchException and are not rethrown, so methods return whatever path they had built.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Token
{
    public class Log
    {
        /// <summary>
        /// 日誌格式 yyyy-MM-dd_HHmm_ss.fff。
        /// </summary>
        public string TimeFormat = "yyyy-MM-dd_HHmm_ss.fff";
        /// <summary>
        /// 日誌資料夾。
        /// </summary>
        public string Folder { get; protected set; }
        /// <summary>
        /// 日誌是否放到日期的子資料夾。
        /// </summary>
        public Boolean InDateFolder { get; set; }
        /// <summary>
        /// 主表單。
        /// </summary>
        private ATM.AtmForm MainForm { get; set; }



        /// <summary>
        /// MainForm is assigned first because the catch block reports through it.
        /// </summary>
        public Log(ATM.AtmForm atm, string subDirectory = null, bool inDateFolder = true)
        {
            try
            {
                this.MainForm = atm;
                // GetType().Namespace is the runtime type's namespace, so a derived class in
                // another namespace logs under a different root.
                Folder = Environment.CurrentDirectory + @"\" + this.GetType().Namespace + @"\";
                if (subDirectory == null)
                {
                    // By default the subfolder is named after the class of the method that called
                    // this constructor.
                    subDirectory = new StackFrame(1).GetMethod().ReflectedType.Name;
                }
                Folder = Folder + @"\" + subDirectory + @"\";
                // Empty leftover subfolders are pruned before the root is ensured to exist. The
                // root itself is never deleted by the prune.
                this.ProcessDirectory();
                if (Directory.Exists(Folder) == false)
                {
                    Directory.CreateDirectory(Folder);
                }
                this.InDateFolder = inDateFolder;
            }
            catch (Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), atm, subDirectory, inDateFolder);
            }
        }

        public string GetFolderOfToday()
        {
            string path = Folder;
            try
            {
                if (this.InDateFolder == false)
                {
                    return Folder;
                }

                // The day comes from the form's AccountDay, not the system clock. Month 3, day 5
                // gives a path ending in \03\05.
                var now = MainForm.AccountDay;
                path = path + @"\" + now.Year.ToString();
                path = path + @"\" + now.Month.ToString("D2");
                path = path + @"\" + now.Day.ToString("D2");
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return path;
        }

        public string GetFolderOf(DateTime date)
        {
            string path = Folder;
            try
            {
                if (this.InDateFolder == false)
                {
                    return Folder;
                }

                path = path + @"\" + date.Year.ToString();
                path = path + @"\" + date.Month.ToString("D2");
                path = path + @"\" + date.Day.ToString("D2");
                // CreateDirectory does nothing if the folder already exists, so no existence check
                // is needed.
                Directory.CreateDirectory(path); // 當日尚無紀錄時, 補點與遊戲補玩仍可列出檔案
            }
            catch (Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return path;
        }

        public string Write(string message, string mark = null, string filePath = null)
        {
            try
            {
                if (filePath == null)
                {
                    var path = this.GetFolderOfToday();
                    // The timestamp, plus an optional "_mark" suffix, forms the name. Two writes
                    // with the same mark in the same millisecond target the same file.
                    var name = DateTime.Now.ToString(TimeFormat);
                    if (mark != null) { name = name + "_" + mark; }
                    name += ".txt";
                    filePath = path + @"\" + name;
                }

                // OpenWrite keeps existing content. SetLength then cuts off any tail left from a
                // longer previous file. Flush(true) forces the bytes to disk before the stream is
                // closed.
                using (FileStream filestream = File.OpenWrite(filePath))
                {
                    byte[] logMsg = Encoding.UTF8.GetBytes(message);
                    filestream.Write(logMsg, 0, logMsg.Length);
                    filestream.SetLength(logMsg.Length);
                    filestream.Flush(true);
                    filestream.Close();
                }

            }
            catch (Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), message, mark, filePath);
            }
            return filePath;
        }

        public string MoveFrom(String source)
        {
            var result = "";
            try
            {
                var fileName = Path.GetFileName(source);
                String folderName = "";
                if (InDateFolder)
                {
                    try
                    {
                        dynamic obj = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(source));
                        // The date prefers a top-level account_day, then created_at, then the
                        // current time. Any account_day or created_at inside the nested data
                        // object overrides it.
                        DateTime date = obj?.account_day?? obj?.created_at?? DateTime.Now;
                        dynamic data = obj.data;
                        date = data?.account_day ?? data?.created_at ?? date;
                        folderName = $"\\{date.ToString("yyyy")}\\{date.ToString("MM")}\\{date.ToString("dd")}\\";
                    }
                    catch (Exception ex)
                    {
                        // When the content cannot be parsed, folderName stays empty and the file
                        // goes directly under Folder.
                        MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
                    }
                }
                if (!Directory.Exists(Folder + folderName)) Directory.CreateDirectory(Folder + folderName);
                result = Folder + folderName + fileName;
                // Returning early keeps the delete below from removing a file that is already in
                // place.
                if (result == source)
                {
                    return source;
                }
                if (File.Exists(source))
                {
                    if (File.Exists(result))
                    {
                        File.Delete(result);
                    }
                    File.Copy(source, result);
                    // The source is deleted only when the copy's text matches it, so a failed or
                    // partial copy leaves the original.
                    if (File.ReadAllText(source) == File.ReadAllText(result))
                    {
                        File.Delete(source);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return result;
        }
        /// <summary>
        /// This places the file like MoveFrom but keeps the source. It reads the date only from
        /// top-level fields and silently falls back to the root folder when parsing fails.
        /// </summary>
        public string CopyFrom(string source)
        {
            var result = "";
            try
            {
                var fileName = Path.GetFileName(source);
                String folderName = "";
                if (InDateFolder)
                {
                    try
                    {
                        dynamic obj = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(source));
                        DateTime date = obj?.account_day ?? obj?.created_at ?? DateTime.Now;
                        folderName = $"\\{date.ToString("yyyy")}\\{date.ToString("MM")}\\{date.ToString("dd")}\\";
                    }
                    catch { }
                }
                if (!Directory.Exists(Folder + folderName)) Directory.CreateDirectory(Folder + folderName);
                result = Folder + folderName + fileName;

                if (File.Exists(source))
                {
                    if (File.Exists(result))
                    {
                        File.Delete(result);
                    }
                    File.Copy(source, result);
                }
            }
            catch (System.Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), source);
            }
            return result;
        }
        /// <summary>
        /// 建立檔案時，預設會用另一個 StreamReader 開啟檔案，導致發生衝突。
        /// close 後會讀寫檔案，就不會衝突了。
        /// </summary>
        /// <param name="filePath"></param>
        protected void CreateDirectory(string filePath)
        {
            try
            {
                if (Directory.Exists(Folder) == false)
                {
                    Directory.CreateDirectory(Folder);
                }
                if (File.Exists(filePath) == false)
                {
                    File.Create(filePath).Close();
                    // With Encoding.UTF8, the new file holds the UTF-8 preamble followed by a
                    // single line break.
                    using (StreamWriter w = new StreamWriter(filePath, false, Encoding.UTF8))
                    {
                        w.WriteLine("");
                    }
                }
            }
            catch (Exception ex)
            {
                MainForm.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), filePath);
            }
        }

        public void ProcessDirectory(string startLocation = null)
        {
            try
            {
                if (startLocation == null) startLocation = Folder;
                if (!Directory.Exists(startLocation)) return;
                // The traversal is depth-first, so children are emptied and removed before their
                // parent is tested. A whole chain of empty folders therefore disappears in one
                // pass.
                foreach (var directory in Directory.GetDirectories(startLocation))
                {
                    ProcessDirectory(directory);
                    // The delete is non-recursive and happens only when the folder has neither
                    // files nor subfolders.
                    if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0)
                        Directory.Delete(directory, false);
                }
            }
            catch (Exception ex)
            {
                // The null-conditional call keeps a failing prune from throwing when no form was
                // supplied.
                MainForm?.CatchException(ex, System.Reflection.MethodBase.GetCurrentMethod(), startLocation);
            }
        }



    }
}
