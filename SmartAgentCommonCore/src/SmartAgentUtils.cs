/*
 * Writes log messages to the console, to SmartAgent.log in a "log" folder beside the executable,
 * or to both. WriteLog chooses the targets from LogType. The file writer renames the log with a
 * timestamp once it passes 102400 bytes. It then appends a timestamped line. The log path and the
 * FileInfo are static fields shared by every call.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SmartAgentCommonCore
{
    public class SmartAgentUtils
    {

        /// <summary>
        /// WriteLog has no branch for DEBUG, so a message passed with DEBUG is written nowhere.
        /// </summary>
        public enum LogType { CONSOLE, FILE, CONSOLEandFILE, DEBUG }

        /// <summary>
        /// Computed once when the class loads, as the executable's folder plus log and
        /// SmartAgent.log.
        /// </summary>
        private static string logFilePath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "log" + Path.DirectorySeparatorChar + "SmartAgent.log";
        private static FileInfo fileInfo = null;

        public static void WriteLog(String logMessage, LogType logType)
        {
            if (logType.Equals(LogType.CONSOLE))
            {
                WriteConsoleLog(logMessage);
            }
            else if (logType.Equals(LogType.FILE))
            {
                WriteFileLog(logMessage);
            }
            else if (logType.Equals(LogType.CONSOLEandFILE))
            {
                WriteConsoleLog(logMessage);
                WriteFileLog(logMessage);
            }
        }
        /// <summary>
        /// Behaves like the CONSOLEandFILE case.
        /// </summary>
        public static void WriteLog(String logMessage)
        {
            WriteConsoleLog(logMessage);
            WriteFileLog(logMessage);
        }

        private static void WriteConsoleLog(String logMessage)
        {
            Console.WriteLine(logMessage);
        }

        private static void WriteFileLog(String logMessage)
        {
            // Describes the last file operation attempted, so the catch can report it. It stays
            // empty when the failure happens before any rotation step.
            String codeExec = "";
            try
            {
                if (File.Exists(logFilePath))
                {
                    fileInfo = new FileInfo(logFilePath);
                    // The limit is 102400 bytes, which is 100 KiB.
                    if (fileInfo.Length > 102400)
                    {
                        // The timestamp has one-second resolution, so two rotations within the
                        // same second produce the same name. The delete below clears that clash
                        // before the move.
                        String logFilePathBackup = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "log" + Path.DirectorySeparatorChar + "SmartAgent_" + String.Format("{0:yyy-MM-dd_ HH-mm-ss}", DateTime.Now) + ".log";
                        if (File.Exists(logFilePathBackup))
                        {
                            codeExec = "File.Delete(" + logFilePathBackup + ");";
                            File.Delete(logFilePathBackup);
                        }
                        codeExec = "File.Move(" + logFilePath + ", " + logFilePathBackup + ");";
                        File.Move(logFilePath, logFilePathBackup);
                        // After the move the log file no longer exists, so this recursive call
                        // takes the else branch. It then starts a fresh file with this note, and
                        // the original message is appended after it.
                        WriteFileLog("Spostato lo smartagent.log. " + codeExec);
                    }
                }
                else
                {
                    // The folder is only checked when the file is missing, because an existing
                    // file implies the folder exists.
                    String folderPath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "log";
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                }
                using (StreamWriter w = File.AppendText(logFilePath))
                {
                    // An empty message writes just the timestamp, with no separator.
                    w.WriteLine(DateTime.Now.ToString() + (logMessage.Length > 0 ? " - " + logMessage : ""));
                }
            }
            catch (Exception ex)
            {
                // If this fallback write also fails, its exception is not caught here and reaches
                // the caller.
                using (StreamWriter w = File.AppendText(logFilePath))
                {
                    w.WriteLine(DateTime.Now.ToString() + " - " + ex.Message + ". Ultima istruzione: " + codeExec);
                }
            }

        }
    }
}
