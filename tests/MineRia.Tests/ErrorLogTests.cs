/*
 * Exercises ErrorLog end to end: queued messages, the log file, the type filter, nesting of
 * exceptions, clearing and pruning of files, opening the log in notepad, and mail delivery. The
 * message queue is shared by the whole process, so most tests first drain it through Messages and
 * then count only their own lines. Tests that change the filter or the mail settings restore them
 * in finally, because later tests use the same static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace MineRia.Tests
{
    public class ErrorLogTests
    {
        /// <summary>
        /// The filter the tests expect to be in force and restore afterwards. As the filter test
        /// shows, debug and performance lines do not pass it.
        /// </summary>
        const ErrorLogType DefaultFilter = ErrorLogType.eError | ErrorLogType.eWarning | ErrorLogType.eInfo | ErrorLogType.eException;

        static string LogFile
        {
            // The log file sits in a logs folder under the common app path and carries the current
            // log file name.
            get { return Path.Combine(Utilities.BaseCommonAppPath(), "logs", ErrorLog.CurrentLogFileName); }
        }

        static List<string> Messages()
        {
            List<string> list = new List<string>();
            // GetNextMessage returns an empty string once the queue is empty, which ends the loop.
            for (string msg = ErrorLog.GetNextMessage(); msg != ""; msg = ErrorLog.GetNextMessage())
            {
                list.Add(msg);
            }
            return list;
        }

        [Fact]
        public void LoggedLineReachesQueueAndFileWithTypePrefix()
        {
            Messages();
            // A fresh id makes the assertions match only this run's lines, not lines that earlier
            // tests left in the file.
            string id = Guid.NewGuid().ToString("N");
            ErrorLog.Log(ErrorLogType.eError, "error " + id);
            ErrorLog.Log(ErrorLogType.eWarning, "Func", "warning " + id);
            ErrorLog.Log("info " + id);

            List<string> messages = Messages();
            Assert.Equal(3, messages.Count);
            // Each queued line ends with a tab, the type name and a colon, another tab and the
            // text. Passing a function name adds "In Func: " before the text.
            Assert.EndsWith("\tError: \terror " + id, messages[0]);
            Assert.EndsWith("\tWarning: \tIn Func: warning " + id, messages[1]);
            Assert.EndsWith("\tInfo: \tinfo " + id, messages[2]);
            // The three lines joined by newlines must appear together in the file, so the file
            // keeps them in queue order.
            Assert.Contains(string.Join(Environment.NewLine, messages), TestSupport.ReadShared(LogFile));
        }

        [Fact]
        public void FilterDropsDebugAndPerformanceUntilChanged()
        {
            Messages();
            ErrorLog.Log(ErrorLogType.eDebug, "debug");
            ErrorLog.Log(ErrorLogType.ePerformance, "performance");
            // Under the default filter neither line is queued.
            Assert.Empty(Messages());
            try
            {
                // Passing eDebug alone replaces the whole filter, so only one of the two lines
                // below is queued.
                ErrorLog.SetLogFilter(ErrorLogType.eDebug);
                ErrorLog.Log(ErrorLogType.eDebug, "debug");
                ErrorLog.Log(ErrorLogType.eError, "error");
                Assert.Single(Messages());

                // SetLogOptions takes the same flags as a raw uint. With performance alone, the
                // debug line is dropped and the single message carries the Performance prefix.
                ErrorLog.SetLogOptions((uint)ErrorLogType.ePerformance);
                ErrorLog.Log(ErrorLogType.ePerformance, "performance");
                ErrorLog.Log(ErrorLogType.eDebug, "debug");
                Assert.Contains("Performance: ", Assert.Single(Messages()));

                // An option value of zero admits nothing, not even errors.
                ErrorLog.SetLogOptions(0);
                ErrorLog.Log(ErrorLogType.eError, "error");
                Assert.Empty(Messages());
            }
            finally
            {
                // Restores the default so later tests see errors, warnings, info and exceptions
                // again.
                ErrorLog.SetLogFilter(DefaultFilter);
            }
        }

        [Fact]
        public void ExceptionLogsInnerExceptionsOneTabDeeper()
        {
            Messages();
            // Three nested exceptions give three lines, and each inner one is indented by one more
            // tab after the type prefix.
            ErrorLog.Log("Func", new Exception("outer", new Exception("inner", new Exception("innermost"))));
            List<string> messages = Messages();
            Assert.Equal(3, messages.Count);
            Assert.EndsWith("Exception: \touter", messages[0]);
            Assert.EndsWith("Exception: \t\tinner", messages[1]);
            Assert.EndsWith("Exception: \t\t\tinnermost", messages[2]);
        }

        [Fact]
        public void ClearCurrentLogEmptiesTodaysFileAndFlushOldLogsKeepsIt()
        {
            ErrorLog.Log("something");
            Assert.NotEqual("", TestSupport.ReadShared(LogFile));
            ErrorLog.ClearCurrentLog();
            Assert.Equal("", TestSupport.ReadShared(LogFile));

            // Logging again writes today's file, so it exists when the pruning below is checked.
            ErrorLog.Log("today");
            string old = Path.Combine(Path.GetDirectoryName(LogFile), "01-01-2000.log");
            File.WriteAllText(old, "old");
            // The last-write time lies far in the past, so this file is older than any cutoff near
            // now.
            File.SetLastWriteTime(old, new DateTime(2000, 1, 1));
            // With the current time as the cutoff, the old file is removed and today's file is
            // kept.
            ErrorLog.FlushOldLogs(DateTime.Now);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(LogFile));
        }

        [Fact]
        public void ShowCurrentLogOpensTodaysFileInNotepad()
        {
            ErrorLog.Log("shown");
            // The launched program appends its command line and a newline to the record file.
            // Waiting for the trailing newline means the whole line has been written.
            string record = TestSupport.RecordHostPrograms();
            ErrorLog.ShowCurrentLog();
            Assert.True(TestSupport.WaitFor(() => File.Exists(record) && File.ReadAllText(record).EndsWith("\n")));
            string line = File.ReadAllText(record).TrimEnd();
            Assert.StartsWith("notepad.exe ", line);
            // The argument is the path of today's file, so it ends with CurrentLogFileName.
            Assert.EndsWith(ErrorLog.CurrentLogFileName, line);
        }

        [Fact]
        public void MessagesPassingTheEmailFilterAreMailed()
        {
            string smtpLog = Path.Combine(TestSupport.StubState, "smtp.log");
            string id = Guid.NewGuid().ToString("N");
            try
            {
                // Only error messages are mailed, so the info line below must never reach the SMTP
                // log.
                ErrorLog.SetEmailOptions(ErrorLogType.eError, "127.0.0.1", "log@example.test", "ops@example.test", "Subject " + id);
                ErrorLog.Log(ErrorLogType.eInfo, "info " + id);
                ErrorLog.Log(ErrorLogType.eError, "error " + id);
                // Delivery is not assumed to be immediate, so the test polls the SMTP log.
                Assert.True(TestSupport.WaitFor(() => TestSupport.ReadShared(smtpLog).Contains("error " + id)));
                string mail = TestSupport.ReadShared(smtpLog);
                Assert.Contains("From: log@example.test", mail);
                Assert.Contains("To: ops@example.test", mail);
                Assert.Contains("Subject: Subject " + id, mail);
                // The tab in the body shows up in the SMTP log as a backslash followed by t.
                Assert.Contains("Error: \\terror " + id, mail);

                // eNone turns mailing off, so the "stopped" line is logged but not sent. Turning
                // errors back on mails "again". Waiting for that line gives "stopped" time to
                // arrive if it had been mailed.
                ErrorLog.SetEmailOptions(ErrorLogType.eNone, "127.0.0.1", "log@example.test", "ops@example.test", "Subject " + id);
                ErrorLog.Log(ErrorLogType.eError, "stopped " + id);
                ErrorLog.SetEmailOptions(ErrorLogType.eError, "127.0.0.1", "log@example.test", "ops@example.test", "Subject " + id);
                ErrorLog.Log(ErrorLogType.eError, "again " + id);
                Assert.True(TestSupport.WaitFor(() => TestSupport.ReadShared(smtpLog).Contains("again " + id)));
                mail = TestSupport.ReadShared(smtpLog);
                Assert.DoesNotContain("info " + id, mail);
                Assert.DoesNotContain("stopped " + id, mail);
            }
            finally
            {
                // eNone with empty settings leaves mailing off for later tests.
                ErrorLog.SetEmailOptions(ErrorLogType.eNone, "", "", "", "");
            }
        }
    }
}
