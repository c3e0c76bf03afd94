/*
 * Drives the static LogWrapper through its file and SQLite outputs and checks what lands on disk.
 * File output gives dated log files under Logs beside the LogWrapper assembly; database output
 * gives applog rows in Data/Logs.dat there. LogWrapper keeps one global state, so each test resets
 * it first, through Initialize or by rerunning its static constructor. The working directory
 * changes only inside RunIn.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fact that needs SQLite.Interop.dll, which the package holds for x64 Linux only.
    /// </summary>
    public sealed class X64FactAttribute : FactAttribute
    {
        /// <summary>
        /// Setting Skip in the constructor makes xUnit report the test as skipped on any other
        /// architecture instead of running it.
        /// </summary>
        public X64FactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "SQLite.Interop.dll exists for x64 Linux only";
        }
    }

    public class LogWrapperTests
    {
        private static readonly string Folder = Path.GetDirectoryName(typeof(LogWrapper).Assembly.Location);
        private static readonly string Logs = Path.Combine(Folder, "Logs");

        private static string LogFile(string prefix, int daysAgo)
        {
            // Builds the name from the prefix, an underscore, the date daysAgo days before today
            // as yyyy-MM-dd, and .log. A daysAgo of 0 gives today's file.
            return Path.Combine(Logs, prefix + "_" + DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd") + ".log");
        }

        private static string MakeLog(string prefix, int daysAgo, string content = "old entries")
        {
            Directory.CreateDirectory(Logs);
            var path = LogFile(prefix, daysAgo);
            File.WriteAllText(path, content);
            return path;
        }

        private static string Read(string path)
        {
            // Flushes first so NLog's pending writes are on disk. ReadWrite sharing lets the open
            // succeed while NLog still holds the file for writing.
            LogManager.Flush();
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private static void RunIn(string workingDirectory, Action action)
        {
            var previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = workingDirectory;
            try
            {
                action();
            }
            finally
            {
                // Restored in the finally block, so a failing action does not leave later tests in
                // another directory.
                Environment.CurrentDirectory = previous;
            }
        }

        /// <summary>
        /// Runs LogWrapper's static constructor again, as a program's first use does.
        /// </summary>
        private static void RestartFrom(string workingDirectory)
        {
            // Invoking the type initializer by reflection reruns the static constructor, which
            // reads NLog.cfg from the working directory set here.
            RunIn(workingDirectory, () => typeof(LogWrapper).TypeInitializer.Invoke(null, null));
        }

        [Fact]
        public void StartsFromNLogCfg()
        {
            RestartFrom(Environment.CurrentDirectory);
            LogWrapper.DiagnosticsMode = true;
            var id = Guid.NewGuid().ToString();
            LogWrapper.Debug(id);
            Assert.Contains(id, Read(LogFile("Debug", 0)));

            var disabled = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), id)).FullName;
            // A config with Disable=1 is expected to leave LogWrapper disabled.
            File.WriteAllText(Path.Combine(disabled, "NLog.cfg"), "[NLog]\nOutputType=File\nDisable=1\n");
            RestartFrom(disabled);
            Assert.False(LogWrapper.Enable);
        }

        [Fact]
        public void FileModeWritesDebugOnlyInDiagnosticsModeAndExceptionsToTheErrorLog()
        {
            LogWrapper.Initialize(LogWrapper.OutputType.File, false, 30);
            var id = Guid.NewGuid().ToString();
            LogWrapper.DiagnosticsMode = false;
            // With DiagnosticsMode off, Debug writes nothing. Info shares the Debug file, and the
            // exception goes to the Error file.
            LogWrapper.Debug("hidden " + id);
            LogWrapper.DiagnosticsMode = true;
            LogWrapper.Debug("debug " + id);
            LogWrapper.Info("info " + id);
            LogWrapper.Exception(new InvalidOperationException("error " + id));

            var debug = Read(LogFile("Debug", 0));
            Assert.Contains("debug " + id, debug);
            Assert.Contains("info " + id, debug);
            Assert.DoesNotContain("hidden " + id, debug);
            Assert.Contains("error " + id, Read(LogFile("Error", 0)));
        }

        [X64Fact]
        public void DatabaseModeAddsRowsAndClearsOldOnesInTheProgramFolder()
        {
            var data = Path.Combine(Folder, "Data", "Logs.dat");
            // Deleted first, so the File.Exists check proves that Initialize created it.
            File.Delete(data);
            // From another working directory, the database is still the one in the program folder.
            RunIn(Path.GetTempPath(), () => LogWrapper.Initialize(LogWrapper.OutputType.Database, false, 30));
            Assert.True(File.Exists(data));
            var id = Guid.NewGuid().ToString();
            LogWrapper.Debug(id);
            LogWrapper.Info(id);
            LogWrapper.Exception(new InvalidOperationException(id));

            using (var db = new SQLiteConnection("data source=" + data))
            {
                db.Open();
                var insert = new SQLiteCommand("insert into applog(timestamp,loglevel,message,content) values(@timestamp,'Debug',@message,'')", db);
                // Plants a row dated 31 days back, which ClearExpireDays(30) is expected to
                // delete.
                insert.Parameters.AddWithValue("@timestamp", DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd HH:mm:ss.ffff"));
                insert.Parameters.AddWithValue("@message", "old " + id);
                insert.ExecuteNonQuery();

                RunIn(Path.GetTempPath(), () => LogWrapper.ClearExpireDays(30));

                var select = new SQLiteCommand("select loglevel, message from applog where message like @id order by rowid", db);
                select.Parameters.AddWithValue("@id", "%" + id);
                var rows = new List<string>();
                using (var reader = select.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(reader.GetString(0) + " " + reader.GetString(1));
                }
                // The pattern matches the three new rows and the planted one. Expected are Debug
                // for the Debug call, Debug also for the Info call, Error for the exception, and
                // no old row.
                Assert.Equal(new[] { "Debug " + id, "Debug " + id, "Error " + id }, rows);
            }
        }

        [Fact]
        public void ClearExpireDaysDeletesOnlyLogsOlderThanTheDays()
        {
            LogWrapper.Initialize(LogWrapper.OutputType.File, false, 30);
            var old = MakeLog("Error", 31);
            var recent = MakeLog("Debug", 29);

            // With 30 days, the 31-day-old file goes and the 29-day-old one stays, whatever its
            // prefix.
            LogWrapper.ClearExpireDays(30);

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }

        [Fact]
        public void InitializeClearsOldLogsOnlyWhenAutoclearIsSet()
        {
            var old = MakeLog("Debug", 40);
            LogWrapper.Initialize(LogWrapper.OutputType.File, false, 30);
            Assert.True(File.Exists(old));

            // Initialize with its defaults is expected to clear the 40-day-old log that the call
            // above kept.
            LogWrapper.Initialize(LogWrapper.OutputType.File);

            Assert.False(File.Exists(old));
        }

        [Fact]
        public void CutMassLogFileKeepsTheSecondHalfOfALargeLog()
        {
            // Before any log is written there is nothing to cut.
            if (Directory.Exists(Logs)) Directory.Delete(Logs, true);
            // Runs with no Logs folder and must not throw.
            LogWrapper.CutMassLogFile(2);

            const int half = 1024 * 1024;
            var path = MakeLog("Debug", 3, new string('a', half) + new string('b', half));

            LogWrapper.CutMassLogFile(2);

            // The file holds 2 MiB of one-byte characters, first a MiB of a and then a MiB of b.
            // After CutMassLogFile(2), only the b half remains.
            Assert.Equal(new string('b', half), File.ReadAllText(path));
        }
    }
}
