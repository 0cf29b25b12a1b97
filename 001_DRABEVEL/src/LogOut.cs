/*
 * Writes timestamped lines to a monthly log file under the user's local application data folder.
 * One static writer is shared by the whole process. Setting Activate to true opens the file and
 * setting it to false closes it, and WriteLine also opens the file itself whenever the writer is
 * missing. OpenFile, CloseFile and WriteLine each run under the blockControl monitor. WriteLine
 * already holds that monitor when it calls OpenFile, but Monitor is re-entrant for the owning
 * thread, so the nested Enter does not block. Messages whose level is above Level are dropped.
 */
using System;
using System.Threading;
using System.IO;
using System.Windows;

namespace DRABEVEL
{
    public class LogOut
    {
        /// <summary>
        /// Built from LocalApplicationData plus two fixed subfolders; OpenFile creates both levels
        /// when they are missing.
        /// </summary>
        public static readonly string AppData_LogFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ExampleVendor" + "\\AKIRA_LOG";

        private static StreamWriter streamWriter = null;
        /// <summary>
        /// Verbosity threshold: a line is written only when its level's number is at most this
        /// value. With the default Normal (0), Debug (1) lines are discarded.
        /// </summary>
        public static LogLevel Level = LogLevel.Normal;

        private static bool activate = false;
        public static bool Activate
        {
            get { return activate; }
            set
            {
                // Assigning the current value again does nothing. A failed open still sets
                // activate to true, so WriteLine retries OpenFile on every call while streamWriter
                // stays null.
                if (activate != value)
                {
                    if (value == true)
                    {
                        try
                        {
                            if (streamWriter == null)
                            {
                                OpenFile();
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            CloseFile();
                        }
                        catch { }
                    }
                    activate = value;
                }
            }
        }

        private static readonly object blockControl = new object();

        private static void OpenFile()
        {
            Monitor.Enter(blockControl);
            try
            {
                //check vendor and log folder
                if (!Directory.Exists(AppData_LogFolder))
                {
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ExampleVendor"))
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ExampleVendor");
                    }

                    Directory.CreateDirectory(AppData_LogFolder);
                }
                // One file per calendar month, named by the four-digit year and two-digit month
                // plus .log. A writer opened in one month keeps writing to that month's file until
                // it is closed and reopened.
                var LogName = System.DateTime.Now.ToString("yyyyMM", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat) + ".log";
                string LogFilePath = AppData_LogFolder + "\\" + LogName;
                //If the file does not exist the system writer create it
                streamWriter = new StreamWriter(LogFilePath, true);
                // The writer was opened in append mode, so earlier lines of the month are kept.
                // AutoFlush pushes each write to the file at once, so lines do not wait in the
                // buffer until CloseFile.
                streamWriter.AutoFlush = true;
                return;
            }
            catch (Exception ex)
            {
                // On failure streamWriter stays null and the user sees a message box; the
                // exception is not rethrown.
                MessageBox.Show("Not possible to create or open the log file." + System.Environment.NewLine + ex.Message, "ERROR!", MessageBoxButton.OK);
                return;
            }
            finally
            {
                Monitor.Exit(blockControl);
            }
        }
        private static void CloseFile()
        {
            Monitor.Enter(blockControl);
            try
            {
                streamWriter.Close();
                streamWriter = null;
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception at close log file." + System.Environment.NewLine + ex.Message, "ERROR!", MessageBoxButton.OK);
                return;
            }
            finally
            {
                Monitor.Exit(blockControl);
            }
        }

        public static void WriteLine(string text, LogLevel logLevel = LogLevel.Normal )
        {
            Monitor.Enter(blockControl);
            try
            {
                // Checked inside the lock. Example: with Level at Normal, a Debug call compares 1
                // > 0 and returns without writing.
                if (Activate == false || (int)logLevel > (int)Level)
                    return;

                if (streamWriter == null)
                {
                    OpenFile();
                }

                if (streamWriter != null)
                {
                    // Each line holds the date and time to the millisecond, the managed thread id
                    // and then the text, separated by " | ".
                    string TimeFormat = System.DateTime.Now.ToString("yyyyMMdd_HH:mm:ss.fff | ", System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
                    string threadSummary = "ID:" + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() + " | ";

                    streamWriter.Write(TimeFormat + threadSummary + text + System.Environment.NewLine);
                }
                return;
            }
            catch
            {
                // Write errors are swallowed here instead of being passed to the caller.
                return;
            }
            finally
            {
                Monitor.Exit(blockControl);
            }
        }


        public static void Write(Exception ex, LogLevel logLevel = LogLevel.Normal )
        {
            // Joins the exception's message and stack trace with a newline and logs them as one
            // entry.
            WriteLine(ex.Message + Environment.NewLine + ex.StackTrace, logLevel);
        }

        /// <summary>
        /// The numbers order the verbosity; WriteLine compares them as integers against Level.
        /// </summary>
        public enum LogLevel
        {
            Normal=0,
            Debug=1
        }
    }

}
