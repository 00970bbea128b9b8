using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Collections;
using System.Windows.Forms;

namespace MineRia
{
    /// <summary>
    /// Logs all the messages created and optionally logs to a file
    /// </summary>
    public class ErrorLog
    {
        /// <summary>
        /// Messages queued for the UI; Log trims this list and GetNextMessage drains it, both under
        /// its SyncRoot.
        /// </summary>
        static ArrayList		m_msgsList = new ArrayList();
        static bool	m_bLogFileUsePID = true;
		static StreamWriter		m_writer = null;
		static string           m_logFile = string.Empty;
		/// <summary>
		/// Default filter drops eDebug and ePerformance; Log tests a message type against these
		/// flags with a bitwise AND.
		/// </summary>
		static ErrorLogType		m_eFilter = ErrorLogType.eError | ErrorLogType.eWarning | ErrorLogType.eInfo | ErrorLogType.eException;

        // email options
        static SmtpClient m_smtp = null;
        static NetworkCredential m_smtpCredentials = null;
        static string m_strSMTPServer = string.Empty;
		static string           m_strMailFrom = string.Empty;
		static string           m_strMailTo = string.Empty;
		static string           m_strMailSubject = string.Empty;
		static int              m_nEmailErrCount = 0;
		static ErrorLogType		m_eEmailFilter = ErrorLogType.eNone;
        static BackgroundWorker m_bkwrMail = null;
        static ArrayList        m_smtpList = new ArrayList();
        static bool             m_bSmtpBusy = false;
        static bool             m_bLogThreadInfo = false;
		static string           m_strProcID = string.Empty;


		public ErrorLog()
        { }


        public static bool LogFileUsePID
        {
            get { return m_bLogFileUsePID;  }
            set { m_bLogFileUsePID = value; }
        }


        public static string CurrentLogFileName
        {
            get
            {
                return makeLogFileName();
            }
        }


        /// <summary>
        /// Builds a name such as "03-07-2024_4812.log" from today's date and, when LogFileUsePID is
        /// set, the process id; a new day yields a new name.
        /// </summary>
        static string makeLogFileName()
        {
            // get process id
            if (m_bLogFileUsePID)
            {
                Process p = Process.GetCurrentProcess();
                // m_strProcID starts as an empty string and is only ever set to strings, so this
                // test always passes.
                if (m_strProcID != null)
                {
                    try
                    {
                        m_strProcID = p.Id.ToString();
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Clearing the id drops the "_pid" suffix, so every process writes to one shared
                // daily file.
                m_strProcID = string.Empty;
            }

            // decode the file name
			string strLogFile = DateTime.Today.ToString("MM-dd-yyyy");

            // create full log file path name
            if (m_strProcID.Length > 0)
            {
                strLogFile = strLogFile + "_" + m_strProcID;
            }
            strLogFile += ".log";

            return strLogFile;
        }


        /// <summary>
        /// Opens the writer in append mode; when the computed name differs from the open one (after
        /// midnight or a PID setting change), the old writer is closed and a new file started. Any
        /// failure is swallowed; when the new file can't be opened, m_writer is left null.
        /// </summary>
        static void createLogFile()
        {
            try
            {
                // create the custom app path
                string strLogFilePath = Utilities.BaseCommonAppPath() + @"\logs\";
                if (!Directory.Exists(strLogFilePath))
                {
                    Directory.CreateDirectory(strLogFilePath);
                }

                // make file name
                string strLogFile = makeLogFileName();

                if (m_writer == null)
                {
                    m_writer = new StreamWriter(strLogFilePath + strLogFile, true);
                    m_logFile = strLogFile;
                }
                else
                {
                    // Case-insensitive, since Windows file names are.
                    if (string.Compare(m_logFile, strLogFile, true) != 0)
                    {
                        m_writer.Flush();
                        m_writer.Close();
                        m_writer = null;

                        m_writer = new StreamWriter(strLogFilePath + strLogFile, true);
                        m_logFile = strLogFile;
                    }
                }
            }
            catch
            {
            }
        }


        public static void FlushOldLogs(DateTime FileTime)
        {
            try
            {
                // create the custom app path
                string strLogFilePath = Utilities.BaseCommonAppPath() + @"\logs\";
                if (!Directory.Exists(strLogFilePath))
                {
                    return;
                }

                DirectoryInfo di = new DirectoryInfo(strLogFilePath);

                // get log files
                FileInfo [] files = di.GetFiles("*.log");
                foreach (FileInfo fi in files)
                {
                    // Compares whole dates, so a file last written at any time on FileTime's day
                    // is kept.
                    if (fi.LastWriteTime.Date < FileTime.Date)
                    {
                        // delete file
                        try
                        {
                            fi.Delete();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (m_writer != null)
                {
                    m_writer.WriteLine("Error: Exception caught in ErrorLog.FlushOldLogs - " + e.Message);
                    m_writer.Flush();
                }
            }
        }


		/// <summary>
		/// clear the current log
		/// </summary>
		public static void ClearCurrentLog()
		{
            try
            {
                // create the custom app path
                string strLogFilePath = Utilities.BaseCommonAppPath() + @"\logs\";
                if (!Directory.Exists(strLogFilePath))
                {
                    Directory.CreateDirectory(strLogFilePath);
                }

                // make file name
                string strLogFile = makeLogFileName();

                if (m_writer == null)
                {
                    // Append is false here, so the file for today is truncated.
                    m_writer = new StreamWriter(strLogFilePath + strLogFile, false);
                    m_logFile = strLogFile;
                }
                else
                {
                    m_writer.Flush();
                    m_writer.Close();

                    m_writer = new StreamWriter(strLogFilePath + strLogFile, false);
                    m_logFile = strLogFile;
                }
            }
            catch (Exception e)
            {
                if (m_writer != null)
                {
                    m_writer.WriteLine("Error: Exception caught in ErrorLog.ClearCurrentLog - " + e.Message);
                    m_writer.Flush();
                }
            }
		}


		/// <summary>
		/// open the current log in notepad
		/// </summary>
		public static void ShowCurrentLog()
		{
            try
            {
                // create the custom app path
                string strLogFilePath = Utilities.BaseCommonAppPath() + @"\logs\";

                // see if file exists
                string strLogFile = strLogFilePath + makeLogFileName();
                if (File.Exists(strLogFile))
                {
                    Process.Start("notepad.exe", strLogFile);
                }
                else
                {
                    MessageBox.Show("Log file '" + strLogFile + "' doesn't exist");
                }
            }
            catch (Exception e)
            {
                if (m_writer != null)
                {
                    m_writer.WriteLine("Error: Exception caught in ErrorLog.ShowCurrentLog - " + e.Message);
                    m_writer.Flush();
                }
            }
		}


        /// <summary>
        /// Completion handler for the SmtpClient.SendAsync path: it takes queued messages one at a
        /// time and starts the next send; when the queue is empty it clears m_bSmtpBusy so the next
        /// message is sent directly.
        /// </summary>
        public static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // dequeue message to process
            bool bDone = false;
            while (!bDone)
            {
                MailMessage msg = null;
                lock (m_smtpList.SyncRoot)
                {
                    if (m_smtpList.Count < 1)
                    {
                        m_bSmtpBusy = false;
                        // The break leaves the while loop as well, ending the drain.
                        break;
                    }

                    msg = (MailMessage)m_smtpList[0];
                    m_smtpList.RemoveAt(0);
                }


                if (msg != null)
                {
                    string userState = "";
                    try
                    {
                        // send email
                        m_smtp.SendAsync(msg, userState);
                        bDone = true;
                    }
                    catch (SmtpFailedRecipientsException smtpe)
                    {
                        string strMsg = "SMTP Error: Unable to email log message - " + smtpe.Message;

                        m_nEmailErrCount++;

                        // The counter wraps from 1001 back to 1, so one failure in every thousand
                        // is written to the log instead of each one.
                        if (m_nEmailErrCount > 1000)
                        {
                            m_nEmailErrCount = 1;
                        }

                        if (m_nEmailErrCount == 1 && m_writer != null)
                        {
                            strMsg = DateTime.Today.ToShortDateString() + " " + DateTime.Now.ToString("H:mm:ss") + " " + strMsg;
                            m_writer.WriteLine(strMsg);
                            m_writer.Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (m_writer != null)
                        {
                            m_writer.WriteLine("Error: Exception caught in ErrorLog.Log - " + ex.Message);
                            m_writer.Flush();
                        }
                    }
                }
            }
        }


		/// <summary>
		/// set the email options
		/// </summary>
		/// <param name="eFilter">filter flags</param>
        public static void SetEmailOptions(ErrorLogType eFilter, string strSMTPServer, string strMailFrom, string strMailTo, string strMailSubject)
        {
            // wrap in try catch to protect from errors
            try
            {
                    // A new filter also resets the error counter, so the next email failure is
                    // written out again.
                    m_eEmailFilter = eFilter;
                    m_strMailFrom = strMailFrom;
                    m_strMailTo = strMailTo;
                    m_strMailSubject = strMailSubject;
                    m_nEmailErrCount = 0;
                    m_strSMTPServer = strSMTPServer;

                    if (eFilter == ErrorLogType.eNone)
                    {
                        // if the background worker is running, then cancel it
                        if (m_bkwrMail != null)
                        {
                            m_bkwrMail.CancelAsync();
                            m_bkwrMail = null;
                        }
                    }
                    else
                    {
                        // setup the background worker that will send the email
                        m_bkwrMail = new BackgroundWorker();
                        m_bkwrMail.WorkerSupportsCancellation = true;
                        m_bkwrMail.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkwkr_RunWorkerCompleted);
                        m_bkwrMail.DoWork += new DoWorkEventHandler(bkwkr_DoWork);
                    }
            }
            catch (Exception e)
            {
                m_eEmailFilter = ErrorLogType.eNone;
                Log(ErrorLogType.eWarning, "Unable to email log messages using " + strSMTPServer + ". Reason: " + e.Message);
            }
        }


        /// <summary>
        /// set email credentialss
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="strPassword"></param>
        public static void SetEmailCredentials(string strUserID, string strPassword)
        {
            // wrap in try catch to protect from errors
            try
            {
                // see if the user id is empty
                if (strUserID.Trim().Length < 1)
                {
                    // set to null to disable
                    m_smtpCredentials = null;
                }
                else
                {
                    // create credentials object
                    m_smtpCredentials = new NetworkCredential(strUserID, strPassword);
                }

                // set credentials on SMTP client
                if (m_smtp != null)
                {
                    m_smtp.Credentials = m_smtpCredentials;
                }
            }
            catch (Exception e)
            {
                Log(ErrorLogType.eWarning, "Unable to set Email Credentials. Reason: " + e.Message);
            }
        }


		/// <summary>
		/// sets the log filter flags
		/// </summary>
		/// <param name="nType">0 or filter flags</param>
		public static void SetLogOptions(UInt32 nType)
		{
			// The integer is taken as the raw ErrorLogType bit pattern; 0 equals eNone and blocks
			// all messages.
			m_eFilter = (ErrorLogType)nType;
		}


		/// <summary>
		/// sets the log filters
		/// </summary>
		/// <param name="eFilter">types to save</param>
		public static void SetLogFilter(ErrorLogType eFilter)
		{
			m_eFilter = eFilter;
		}


		/// <summary>
		/// adds a log message to the collection
		/// </summary>
		/// <param name="strMsg">message</param>
		public static void Log(string strMsg)
        {
            Log(ErrorLogType.eInfo, strMsg, true);
        }


		/// <summary>
		/// adds a log message to the collection
		/// </summary>
		/// <param name="eType">type of error</param>
		/// <param name="strMsg">message</param>
		public static void Log(ErrorLogType eType, string strMsg)
		{
            Log(eType, strMsg, true);
		}


		/// <summary>
		/// adds a log message to the collection
		/// </summary>
		/// <param name="eType">type of error</param>
		/// <param name="strFunction">function</param>
		/// <param name="strMsg">message</param>
		public static void Log(ErrorLogType eType, string strFunction, string strMsg)
		{
            Log(eType, string.Format("In {0}: {1}", strFunction, strMsg), true);
		}

		/// <summary>
		/// adds an exception log message to the collection
		/// </summary>
        /// <param name="strFunction">function</param>
		/// <param name="ex">exception</param>
		public static void Log(string strFunction, Exception ex)
		{
			// Logs the exception and each inner exception as separate lines, indenting each deeper
			// level by one more tab.
			if (ex != null)
			{
                Exception	er = ex;
                string      indent = string.Empty;

                while (er != null)
                {
			        Log(ErrorLogType.eException, indent + er.Message);
                    er = er.InnerException;
                    indent += "\t";
                }
			}
		}
        


        /// <summary>
        /// adds a log message to the collection
        /// </summary>
        /// <param name="eType">type of error</param>
        /// <param name="strMsg">message</param>
        /// <param name="bShowInUI">true to show in UI</param>
        public static void Log(ErrorLogType eType, string strMsg, bool bShowInUI)
        {
            // serialize access
            lock (m_msgsList.SyncRoot)
            {
                // apply filter
                if ((eType & m_eFilter) != ErrorLogType.eNone)
                {
                    // wrap in try catch to protect from errors
                    try
                    {
                        // get the message as a string
                        string strLog;
                        strLog = formLogMessage(eType, strMsg);

                        // if debugger is attached, always display
                        if (Debugger.IsAttached)
                        {
                            Trace.WriteLine(strLog);
                        }

                        // save to file if turned on
                        createLogFile();

                        // write out log
                        if (m_writer != null)
                        {
                            m_writer.WriteLine(strLog);
                            m_writer.Flush();
                        }

                        // display in UI
                        if (bShowInUI)
                        {
                            // Holds the list to about 1000 entries: after 1001 it drops the oldest
                            // 200, so a UI that never drains it does not grow without limit.
                            if (m_msgsList.Count > 1000)
                            {
                                m_msgsList.RemoveRange(0, 200);
                            }
                            m_msgsList.Add(strLog);
                        }
                    }
                    catch (Exception ex)
                    {
                        // make extra attempt to write exception
                        try
                        {
                            if (m_writer != null)
                            {
                                m_writer.WriteLine("Error: Exception caught in ErrorLog.Log - " + ex.Message);
                                m_writer.Flush();
                            }
                        }
                        catch (Exception ei)
                        {
                            Trace.WriteLine(ei.Message);
                        }
                    }

                    // apply email filter
                    if ((eType & m_eEmailFilter) != ErrorLogType.eNone)
                    {
                        // email the message
                        try
                        {
                            string strLog;
                            strLog = formLogMessage(eType, strMsg);

                            // create message
                            MailMessage msg = new MailMessage(m_strMailFrom, m_strMailTo);
                            msg.Subject = m_strMailSubject;
                            msg.Body = strLog;

                            // send email
                            sendEmailWithBackgroundWorker(msg);
                        }
                        catch (Exception ex)
                        {
                            // make extra attempt to write exception
                            try
                            {
                                if (m_writer != null)
                                {
                                    m_writer.WriteLine("Error: Exception caught in ErrorLog.Log - " + ex.Message);
                                    m_writer.Flush();
                                }
                            }
                            catch (Exception ei)
                            {
                                Trace.WriteLine(ei.Message);
                            }
                        }
                    }
                }
            }
        }


		/// <summary>
		/// returns next log message
		/// </summary>
		/// <returns>log message</returns>
		public static string GetNextMessage()
        {
			// An empty string means there is no message; callers cannot tell this apart from a
			// logged empty message.
			string  log = "";

			lock (m_msgsList.SyncRoot)
			{
				if (m_msgsList.Count > 0)
				{
                    log = (string)m_msgsList[0];
                    m_msgsList.RemoveAt(0);
				}
			}

            return log;
        }


        public static void SetLogThreadInfo(bool bLogThreadInfo)
        {
            m_bLogThreadInfo = bLogThreadInfo;
        }


        /// <summary>
        /// Compares To and CC addresses in order; the same addresses in a different order count as
        /// different recipients.
        /// </summary>
        static bool msgHasSameReceipients(MailMessage msg1, MailMessage msg2)
        {
            // first see if the to list is the same
            if (msg1.To.Count == msg2.To.Count)
            {
                for (int i = 0; i < msg1.To.Count; i++)
                {
                    if (msg1.To[i].Address != msg2.To[i].Address)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }


            // see if the cc list is the same
            if (msg1.CC.Count == msg2.CC.Count)
            {
                if (msg1.CC.Count > 0)
                {
                    for (int i = 0; i < msg1.CC.Count; i++)
                    {
                        if (msg1.CC[i].Address != msg2.CC[i].Address)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }





        // The event handler for the DoWork event.
        static void bkwkr_DoWork(object sender, DoWorkEventArgs e)
        {
            // dequeue message to process
            bool bDone = false;
            while (!bDone)
            {
                // get all queued messages; fist sender and same destination
                MailMessage     msgFirst = null;
                lock (m_smtpList.SyncRoot)
                {
                    while (m_smtpList.Count > 0)
                    {
                        MailMessage msg = (MailMessage)m_smtpList[0];
                        if (msgFirst == null)
                        {
                            // add first message
                            msgFirst = msg;
                            m_smtpList.RemoveAt(0);
                        }
                        else
                        {
                            // make sure that message has the same receipients
                            if (!msgHasSameReceipients(msgFirst, msg))
                            {
                                // A message with other recipients is left at the head of the queue
                                // for the next pass.
                                break;
                            }

                            // append this message to the body of the last
                            msgFirst.Body = msgFirst.Body + "\n" + msg.Body;

                            // remove this from the queue
                            m_smtpList.RemoveAt(0);
                        }
                    }
                }

                // make sure that there actuall was a message found
                if (msgFirst != null)
                {
                    bool bError = false;
                    string strMsg = string.Empty;

                    // continue send
                    try
                    {
                        // create smtp client
                        SmtpClient smtpClient = new SmtpClient(m_strSMTPServer);

                        // set any common options
                        smtpClient.Credentials = m_smtpCredentials;

                        // send email
                        smtpClient.Send(msgFirst);
                    }
                    catch (SmtpFailedRecipientsException smtpe)
                    {
                        strMsg = "SMTP Error: Unable to email log message - " + smtpe.Message;
                        bError = true;
                    }
                    catch (Exception ex)
                    {
                        strMsg = "Error: Unable to email log message - " + ex.Message;
                        bError = true;
                    }

                    // report error optionally
                    if (bError)
                    {
                        m_nEmailErrCount++;

                        if (m_nEmailErrCount > 1000)
                        {
                            m_nEmailErrCount = 1;
                        }

                        // the writer is shared with Log, so it is used under Log's lock
                        lock (m_msgsList.SyncRoot)
                        {
                            // save to file if turned on
                            createLogFile();

                            // write out log
                            if (m_writer != null)
                            {
                                strMsg = DateTime.Today.ToShortDateString() + " " + DateTime.Now.ToString("H:mm:ss") + " " + strMsg;
                                m_writer.WriteLine(strMsg);
                                m_writer.Flush();
                            }
                        }
                    }
                }
                else
                {
                    // no more messages are available
                    bDone = true;
                }
            }
        }


        static void bkwkr_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // a message queued after the worker found the queue empty, while it was still busy,
            // is sent by a new run; Log's lock keeps Log from starting the worker at the same time
            lock (m_msgsList.SyncRoot)
            {
                if (m_bkwrMail != null && !m_bkwrMail.IsBusy && m_smtpList.Count > 0)
                {
                    m_bkwrMail.RunWorkerAsync();
                }
            }
        }


        /// <summary>
        /// Messages are dropped when email is off (no worker). If the worker is already busy, its
        /// loop picks up the new message before it finishes.
        /// </summary>
        static void sendEmailWithBackgroundWorker(MailMessage msg)
        {
            if (m_bkwrMail != null)
            {
                // save message
                lock (m_smtpList.SyncRoot)
                {
                    m_smtpList.Add(msg);
                }

                // start the background worker
                if (!m_bkwrMail.IsBusy)
                {
                    m_bkwrMail.RunWorkerAsync();
                }
            }
        }


        /// <summary>
        /// Queue for the SendAsync path holds at most 50 messages; the oldest is dropped when a new
        /// one arrives.
        /// </summary>
        static void sendEmailWithCompletion(MailMessage msg)
        {
            // Get the unique identifier for this asynchronous operation.
            String token = string.Empty;

            // Send the email
            try
            {
                // see if an outgoing email is in progress
                if (m_bSmtpBusy)
                {
                    // add email to queue
                    lock (m_smtpList.SyncRoot)
                    {
                        m_smtpList.Add(msg);
                        if (m_smtpList.Count > 50)
                        {
                            m_smtpList.RemoveAt(0);
                        }
                    }
                }
                else
                {
                    // set busy
                    m_bSmtpBusy = true;

                    // send async and let event handler finish the work
                    m_smtp.SendAsync(msg, token);
                }
            }
            catch (SmtpFailedRecipientsException smtpe)
            {
                string strMsg = "Error: Unable to email log message - " + smtpe.Message;

                m_nEmailErrCount++;

                if (m_nEmailErrCount > 1000)
                {
                    m_nEmailErrCount = 1;
                }

                // only save the first few messages so that we don't flood the disk
                if (m_nEmailErrCount == 1)
                {
                    // save to file if turned on
                    createLogFile();

                    // write out log
                    if (m_writer != null)
                    {
                        strMsg = DateTime.Today.ToShortDateString() + " " + DateTime.Now.ToString("H:mm:ss") + " " + strMsg;
                        m_writer.WriteLine(strMsg);
                        m_writer.Flush();
                    }
                }
            }
        }


		/// <summary>
		/// formLogMessage
		/// </summary>
		/// <param name="eType">message type</param>
		/// <param name="strMsg">message</param>
		static string formLogMessage(ErrorLogType eType, string strMsg)
		{
			// apply header string
			string		log = string.Empty;

			// Equality tests only: a combined flag value gets no prefix.
			if (eType == ErrorLogType.eError)
			{
				log = "Error: ";
			}
			else if (eType == ErrorLogType.eWarning)
			{
				log = "Warning: ";
			}
            else if (eType == ErrorLogType.ePerformance)
            {
                log = "Performance: ";
            }
			else if (eType == ErrorLogType.eException)
			{
				log = "Exception: ";
			}
			else if (eType == ErrorLogType.eDebug)
			{
				log = "Debug: ";
			}
			else if (eType == ErrorLogType.eInfo)
			{
				log = "Info: ";
			}

			// add final log string
            if (m_bLogThreadInfo)
            {
                // add date/time stamp
                return string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                    DateTime.Today.ToShortDateString(), 
                    DateTime.Now.ToString("H:mm:ss"),
                    string.Format("Thread Id={0}, Name={1}", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name),
                    log, 
                    strMsg);
            }

			// add date/time stamp
			return string.Format("{0}\t{1}\t{2}\t{3}",
				DateTime.Today.ToShortDateString(),
				DateTime.Now.ToString("H:mm:ss"),
				log, 
				strMsg);
		}
    }
}
