/*
 * Wraps NLog in a static class that sets itself up from an INI-style NLog.cfg, read through the
 * Windows GetPrivateProfileString call. The static constructor reads the OutputType key and, for
 * file or database output, calls Initialize. Initialize builds the logging configuration in code:
 * either two daily text files split by level, or a SQLite insert target. It then turns logging on
 * and can purge old entries. Debug, Info and Exception share one logger and one lock, and write
 * nothing until an Initialize call has completed. ClearExpireDays and CutMassLogFile keep the Logs
 * folder or the applog table in check.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using NLog;

namespace NLog
{
    public class LogWrapper
    {
        /// <summary>
        /// Picks the sink: None leaves logging off, File writes Debug and Error text logs, and
        /// Database writes every level from Trace up into a SQLite table.
        /// </summary>
        public enum OutputType{
            None=0,
            File=1,
            Database=2
        }

        /// <summary>
        /// Reset to null at the start of Initialize, so an Initialize call that returns early or
        /// fails leaves no logger from an earlier setup behind.
        /// </summary>
        private static NLog.Logger logger = null;
        /// <summary>
        /// Master switch checked by every write method and by ClearExpireDays. It becomes true only
        /// near the end of a successful Initialize, or through the Enable setter.
        /// </summary>
        private static bool enable = false;
        /// <summary>
        /// Serializes calls into the shared logger across Debug, Info and Exception.
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// Kept so that Debug can apply the diagnostics gate and ClearExpireDays can choose between
        /// file cleanup and table cleanup.
        /// </summary>
        private static OutputType _OutputType = OutputType.None;
        /// <summary>
        /// Read only by Debug, and only in File mode. It starts false, so Debug writes in that mode
        /// are dropped until it is set.
        /// </summary>
        private static bool _DiagnosticsMode = false;
        public static bool DiagnosticsMode
        {
            get {
                return _DiagnosticsMode;
            }
            set {
                _DiagnosticsMode = value;
            }
        }
        /// <summary>
        /// Reads one value from an INI-style file into retVal. When the key is missing, the
        /// supplied default is copied instead.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
            string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Runs once, before the first use of any static member, so a first call to Debug already
        /// configures logging from NLog.cfg. With a missing or unknown OutputType, logging stays
        /// off until Initialize is called directly.
        /// </summary>
        static LogWrapper()
        {
            OutputType type = ReadOutputType();
            if (type != OutputType.None)
            {
                Initialize(type);
            }
        }
        /// <summary>
        /// 开启日志功能
        /// </summary>
        public static bool Enable
        {
            get { return enable; }
            // Setting this to true does not create a logger, so the write methods still need an
            // earlier successful Initialize to produce output.
            set { enable = value; }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        public static void Initialize(OutputType type)
        {
            // Uses the defaults of an immediate purge with a 30-day limit.
            Initialize(type,true,30);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="autoclear"></param>
        /// <param name="days"></param>
        public static void Initialize(OutputType type,bool autoclear,int days)
        {
            // Any exception during setup lands in the catch and leaves logging disabled.
            try
            {
                logger = null;
                enable = false;
                _OutputType = type;
                if (_OutputType == OutputType.None) return;
                StringBuilder disable = new StringBuilder(255);
                // A Disable value of 1 in the NLog section overrides OutputType. Any other value,
                // or a missing key, lets setup continue.
                GetPrivateProfileString("NLog", "Disable", "", disable, disable.Capacity, "./NLog.cfg");
                if (disable.ToString().Equals("1")) 
                {
                    enable = false;
                    return;
                }
                NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();
                if (type == OutputType.Database)
                {
                    // The template database is copied in only when the file is absent, so rows
                    // already in it survive a restart.
                    if (!System.IO.File.Exists(System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location) + "/Data/Logs.dat"))
                    {
                        CreateLogDB();
                    }
                    NLog.Targets.DatabaseTarget dbtarget = new NLog.Targets.DatabaseTarget();

                    dbtarget.DBProvider = "SQLITE";
                    dbtarget.Name = "Database";
                    // The database path is built from the assembly folder, as are the existence
                    // check and CreateLogDB.
                    dbtarget.ConnectionString = String.Format(
                        "data source={0}\\Data\\Logs.dat",
                        System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location));

                    // The columns must match the applog table in the embedded template.
                    // ClearExpireDays later filters this table on the timestamp column.
                    dbtarget.CommandText = "insert into applog(timestamp,loglevel,message,content) "
                    + "values(@timestamp,@loglevel,@message,@content)";
                    dbtarget.Parameters.Add(new NLog.Targets.DatabaseParameterInfo("@timestamp", "${longdate}"));
                    dbtarget.Parameters.Add(new NLog.Targets.DatabaseParameterInfo("@loglevel", "${level}"));
                    dbtarget.Parameters.Add(new NLog.Targets.DatabaseParameterInfo("@message", "${message}"));
                    // The content column holds a full multi-line record: timestamp, level and
                    // message again, plus identity, process, thread, call stack and exception
                    // details. The exception fields render empty for plain messages.
                    dbtarget.Parameters.Add(new NLog.Targets.DatabaseParameterInfo("@content",
                        "LogTime:${longdate}${newline}" +
                        "LogLevel:${level}${newline}" +
                        "ComputerInfo:${windows-identity}${newline}" +
                        "Process Info:${processid} | ${processname}${newline}" +
                        "Thread Info:${threadid} | ${threadname}${newline}" +
                        "CallStack:${stacktrace}${newline}" +
                        "Message:${message}${newline}=========${newline}" +
                        "ExceptionType:${exception:format=Type}${newline}" +
                        "Exception Method:${exception:format=Method}${newline}" +
                        "ExceptionMessage:${exception:format=Message}${newline}" +
                        "ExceptionStackTrace:${exception:format=StackTrace}"));
                    config.AddTarget("database", dbtarget);

                    // Trace is NLog's lowest level, so events of every level are written to the
                    // table.
                    NLog.Config.LoggingRule rule = new NLog.Config.LoggingRule("*", LogLevel.Trace, dbtarget);
                    config.LoggingRules.Add(rule);
                }
                else
                {
                    NLog.Targets.FileTarget dtarget = new NLog.Targets.FileTarget();
                    // Names each file Debug_ plus the day's short date. That is the part
                    // ClearExpireDays and CutMassLogFile parse back after stripping the prefix.
                    dtarget.FileName = "${nlogdir}/Logs/Debug_${shortdate}.log";
                    dtarget.Layout = "---------------------------------------------------${newline}" +
                        "LogTime:${longdate}${newline}" +
                        "LogType:${level}${newline}" +
                        "ComputerInfo:${windows-identity}${newline}" +
                        "ProcessInfo:${processid} | ${processname}${newline}" +
                        "ThreadInfo:${threadid} | ${threadname}${newline}" +
                        "StackTrace:${stacktrace}${newline}" +
                        "Content:${message}";
                    config.AddTarget("DebugLog", dtarget);

                    NLog.Targets.FileTarget etarget = new NLog.Targets.FileTarget();
                    etarget.FileName = "${nlogdir}/Logs/Error_${shortdate}.log";
                    etarget.Layout = "****************************************${newline}" +
                        "LogTime::${longdate}${newline}" +
                        "LogType:${level}${newline}" +
                        "ComputerInfo:${windows-identity}${newline}" +
                        "ProcessInfo:${processid} | ${processname}${newline}" +
                        "ThreadInfo:${threadid} | ${threadname}${newline}" +
                        "CallStack:${stacktrace}${newline}" +
                        "Content:${message}${newline}" +
                        "Exception--------------------------------${newline}" +
                        "ExceptionType:${exception:format=Type}${newline}" +
                        "ExceptionMethod:${exception:format=Method}${newline}" +
                        "ExceptionMessage:${exception:format=Message}${newline}" +
                        "ExceptionStackTrace:${exception:format=StackTrace}";
                    config.AddTarget("ErrorLog", etarget);

                    // EnableLoggingForLevel adds exactly one level, so this file gets Debug events
                    // only. Info also lands here because it writes at Debug level, while Trace,
                    // Warn and Fatal match neither file rule.
                    NLog.Config.LoggingRule drule = new NLog.Config.LoggingRule("*", dtarget);
                    drule.EnableLoggingForLevel(LogLevel.Debug);
                    config.LoggingRules.Add(drule);

                    NLog.Config.LoggingRule erule = new NLog.Config.LoggingRule("*", etarget);
                    // Only Error-level events go to this file, and Exception produces them.
                    erule.EnableLoggingForLevel(LogLevel.Error);
                    config.LoggingRules.Add(erule);
                }
                // Assigning the configuration replaces NLog's configuration for the whole process.
                LogManager.Configuration=config;
                logger = LogManager.GetLogger("SELVENOLogger");
                enable = true;
                // Clears only once logging is enabled, as ClearExpireDays returns while it is off.
                if (autoclear) ClearExpireDays(days);
            }
            catch
            {
                // The failure is swallowed. If it came after the logger was assigned, for example
                // from ClearExpireDays, enable is forced back to false so writes stay suppressed.
                enable = false;
            }
        }
        /// <summary>
        /// 记录调试日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Debug(string msg)
        {
            //调试日志是高频记录，因此文件模式必须设置诊断模式才写入，数据库模式不受此限制
            if (_OutputType == OutputType.File)
            {
                if (!_DiagnosticsMode) return;
            }
            if (enable && logger != null)
            {
                lock (lockobj)
                {
                    // The null-conditional call matters because Initialize sets logger to null
                    // without taking this lock, so logger can change between the check and this
                    // call.
                    logger?.Debug(msg);
                }
            }
        }

        public static void Info(string msg)
        {
            if (enable && logger != null)
            {
                lock (lockobj)
                {
                    // Writes at Debug level. Unlike Debug, it does not check diagnostics mode.
                    logger?.Debug(msg);
                }
            }
        }

        public static void Exception(Exception ex)
        {
            if (enable && logger != null)
            {
                lock (lockobj)
                {
                    // Logs at Error level with the exception attached, which fills the exception
                    // fields of the layouts. ex must not be null, since ex.Message is read first.
                    logger?.ErrorException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// 删除过期天数
        /// </summary>
        /// <param name="days"></param>
        public static void ClearExpireDays(int days)
        {
            // Does nothing while disabled, including after Initialize returned early for None or
            // Disable=1.
            if (!enable) return;
            if (_OutputType == OutputType.File)
            {
                string directory = System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Logs";
                if (!System.IO.Directory.Exists(directory)) System.IO.Directory.CreateDirectory(directory);
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
                System.IO.FileInfo[] fis = di.GetFiles("*.log");
                if (fis.Length == 0) return;
                foreach (System.IO.FileInfo fi in fis)
                {
                    // Strips both prefixes so only the date part is parsed. Files whose remaining
                    // name is not a date, such as GUID-named copies left by CutMassLogFile, are
                    // skipped.
                    string filename = System.IO.Path.GetFileNameWithoutExtension(fi.FullName);
                    string datestr = filename.Replace("Debug_", "");
                    datestr = datestr.Replace("Error_", "");
                    DateTime filedate = DateTime.Now;
                    // A parsed date is midnight of that day. With days 30, a file dated 31 days
                    // ago, checked at noon, is 31.5 days old and is deleted; one dated 30 days ago
                    // gives 30.5 and is deleted too.
                    if (DateTime.TryParse(datestr, out filedate) && (DateTime.Now - filedate).TotalDays > days)
                    {
                        try
                        {
                            // Delete failures are ignored so the rest of the files are still
                            // processed.
                            fi.Delete();
                        }
                        catch { }
                    }
                }
            }
            else if (_OutputType == OutputType.Database)
            {
                try
                {
                    // SQLite is loaded by reflection from the assembly folder, so no compile-time
                    // reference is needed.
                    System.Reflection.Assembly sqliteAssembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location) + "/System.Data.SQLite.dll");
                    // Passing true makes a missing type throw into the catch below, which skips
                    // the cleanup.
                    Type conType = sqliteAssembly.GetType("System.Data.SQLite.SQLiteConnection", true);
                    using (System.Data.IDbConnection dbcon = (System.Data.IDbConnection)Activator.CreateInstance(conType))
                    {
                        dbcon.ConnectionString = String.Format(
                            "data source={0}\\Data\\Logs.dat",
                            System.IO.Path.GetDirectoryName(
                            System.Reflection.Assembly.GetExecutingAssembly().Location));
                        dbcon.Open();
                        System.Data.IDbCommand cmd = dbcon.CreateCommand();
                        cmd.CommandText = "delete from applog where timestamp<@date";
                        System.Data.IDbDataParameter para = cmd.CreateParameter();
                        para.ParameterName = "@date";
                        para.DbType = System.Data.DbType.DateTime;
                        // The cutoff is today's midnight minus days-1. With days 30, rows stamped
                        // before the start of the day 29 days ago are removed, leaving 30 calendar
                        // days including today.
                        para.Value = DateTime.Now.Date.AddDays(-days + 1);
                        cmd.Parameters.Add(para);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 截断大日志文件
        /// </summary>
        public static void CutMassLogFile(int sizeMB)
        {
            // Unlike ClearExpireDays, this checks neither enable nor the output type, and it
            // returns instead of creating a missing folder.
            string directory = System.IO.Path.GetDirectoryName(
            System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Logs";
            if (!System.IO.Directory.Exists(directory)) return;
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(directory);
            System.IO.FileInfo[] fis = di.GetFiles("*.log");
            if (fis.Length == 0) return;
            foreach (System.IO.FileInfo fi in fis)
            {
                // Integer division rounds down. With sizeMB 10, a 10.9 MB file counts as 10 and is
                // trimmed, while a 9.9 MB file counts as 9 and is kept; a sizeMB of 0 or less
                // trims every dated file.
                if (fi.Length / 1024 / 1024 < sizeMB) continue;
                string filename = System.IO.Path.GetFileNameWithoutExtension(fi.FullName);
                string datestr = filename.Replace("Debug_", "");
                datestr = datestr.Replace("Error_", "");
                DateTime filedate = DateTime.Now;
                // Only files named with the Debug_ or Error_ date scheme are trimmed.
                if (DateTime.TryParse(datestr, out filedate))
                {
                    string destfilepath = di.FullName + "\\" + Guid.NewGuid().ToString() + ".log";
                    try
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(fi.FullName, System.IO.FileMode.Open))
                        {
                            // Keeps the second half of the file. For example, a 20 MB file is
                            // copied from byte 10 MB onward in 512 KB chunks, so the newest
                            // entries remain; the cut can fall in the middle of a record or a
                            // character.
                            fs.Seek(fs.Length / 2, System.IO.SeekOrigin.Begin);
                            using (System.IO.FileStream fsnew = new System.IO.FileStream(destfilepath, System.IO.FileMode.Create))
                            {
                                byte[] bt = new byte[512 * 1024];
                                int c = fs.Read(bt, 0, bt.Length);
                                while (c > 0)
                                {
                                    fsnew.Write(bt, 0, c);
                                    fsnew.Flush();
                                    c = fs.Read(bt, 0, bt.Length);
                                }
                            }
                        }
                        // The original is deleted before the rename because File.Move fails when
                        // the target already exists.
                        fi.Delete();
                        System.IO.File.Move(destfilepath, fi.FullName);
                    }
                    catch
                    {
                        // While the original remains, the trimmed copy is dropped; once it is gone,
                        // the copy is kept under its GUID name.
                        try { if (System.IO.File.Exists(fi.FullName)) System.IO.File.Delete(destfilepath); }
                        catch { }
                    }
                }
                
            }
        }

        #region 私有方法
        /// <summary>
        /// Copies the template database, embedded as resource NLog.Logs.dat, to Data/Logs.dat
        /// beside the assembly, replacing any file already there. It returns false on any failure;
        /// a missing resource fails when Length is read on the null stream.
        /// </summary>
        private static bool CreateLogDB()
        {
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                string resourceName = "NLog.Logs.dat";
                using System.IO.Stream resFilestream = assembly.GetManifestResourceStream(resourceName);
                // 通过大小确定缓冲区大小
                Int32 filesize = (Int32)resFilestream.Length;
                byte[] resourceBytes = new byte[filesize];
                resFilestream.Read(resourceBytes, 0, filesize);
                
                // 通过绝对路径，创建文件
                string datadir = System.IO.Path.GetDirectoryName(assembly.Location) + "/Data";
                if (!System.IO.Directory.Exists(datadir))
                {
                    System.IO.Directory.CreateDirectory(datadir);
                }
                using (System.IO.FileStream fs = new System.IO.FileStream(datadir + "/Logs.dat", System.IO.FileMode.Create))
                {
                    // 根据文件流，写出目标文件
                    fs.Write(resourceBytes, 0, resourceBytes.Length);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Matches the OutputType value case-insensitively against file or database. Anything else,
        /// including a missing key or a missing NLog.cfg, gives None.
        /// </summary>
        private static OutputType ReadOutputType()
        {
            StringBuilder result = new StringBuilder(255);

            GetPrivateProfileString("NLog", "OutputType", "", result, result.Capacity, "./NLog.cfg");
            string type = result.ToString().ToLower();
            if (type.Equals("file")) return OutputType.File;
            else if (type.Equals("database")) return OutputType.Database;
            else return OutputType.None;
        }
        #endregion
    }
}
