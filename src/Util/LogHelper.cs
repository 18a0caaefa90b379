/*
 * Writes text lines to timestamped log files in a Log folder, either beside an assembly's
 * directory or under a given base folder. LogHelper keeps one static path, set by its static
 * constructor before first use. Each LogWriter fixes its own path when it is constructed. Both
 * create the directory and file on the first write and append after that, opening and closing the
 * file on every call.
 */
using System;
using System.Runtime;
using System.IO;

namespace Kingdee.BOS.MultiLang.Util {
    public class LogHelper {
        /// <summary>
        /// Runs once before any static member is used, so LogFilePath is set before the first
        /// WriteLogText.
        /// </summary>
        static LogHelper() {
            InitInstance();
        }

        /// <summary>
        /// Calling this again starts a new file name. The stamp has one-second resolution, so two
        /// calls within the same second give the same path, and later writes append to it.
        /// </summary>
        public static void InitInstance() {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetCallingAssembly();
            // CodeBase is a file URI, so it is converted to a local path and its directory is
            // taken; the log then goes to that directory's Log subfolder.
            Uri uri = new Uri(Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath));
			
            LogFilePath = Path.Combine(uri.LocalPath, string.Format(@"Log\Kingdee.BOS.MultiLang.ResBuilder{0}.log"
                , DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")));
        }



        public static string LogFilePath { get; set; }
        public static void WriteLogText(string logInfo, bool printToConsole = false) {

            if (!File.Exists(LogFilePath)) {
                // Only '\' is treated as a separator. The directory is created only when one is
                // found past index 0 and that directory does not exist yet.
                int i = LogFilePath.LastIndexOf('\\');
                if (i > 0 && i < LogFilePath.Length && !Directory.Exists(LogFilePath.Substring(0, i))) {
                    Directory.CreateDirectory(LogFilePath.Substring(0, i));
                }

                using (var writer = File.CreateText(LogFilePath)) {
                    // The console echo depends only on printToConsole and happens in both the
                    // create and the append branch.
                    if (printToConsole) {
                        Console.WriteLine(logInfo);
                    }
                    writer.WriteLine(logInfo);

                }
            }
            else {
                using (var writer = File.AppendText(LogFilePath)) {
                    if (printToConsole) {
                        Console.WriteLine(logInfo);
                    }

                    writer.WriteLine(logInfo);
                }
            }
        }
    }

    /// <summary>
    /// Per-instance log file whose path is fixed at construction. Instances are made only through
    /// the NewInstance factories.
    /// </summary>
    public class LogWriter {
        public readonly string LogFilePath;

        public static LogWriter NewInstance(string filename) {
            return new LogWriter(filename);
        }
        public static LogWriter NewInstance(string filename, string basefolder) {
            return new LogWriter(filename, basefolder);
        }

        private LogWriter(string filename) {
            // The direct caller here is NewInstance in this same class, so the folder is normally
            // that of the assembly containing LogWriter.
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetCallingAssembly();

            Uri uri = new Uri(Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath));

            LogFilePath = Path.Combine(uri.LocalPath, string.Format(@"Log\{0}{1}.log", filename, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")));
        }

        private LogWriter(string filename, string basefolder) {
            // Uses a separator-free stamp, unlike the other constructor. For example, filename
            // "Trans" gives basefolder\Log\Trans followed by the stamp and ".log".
            LogFilePath = Path.Combine(basefolder, string.Format(@"Log\{0}{1}.log", filename, DateTime.Now.ToString("yyyyMMdd-HHmmss")));
        }


        /// <summary>
        /// Same create-or-append logic as LogHelper.WriteLogText, without console output.
        /// </summary>
        public void WriteLogText(string logInfo) {

            var filepath = LogFilePath;
            if (!File.Exists(filepath)) {
                int i = filepath.LastIndexOf('\\');
                if (i > 0 && i < filepath.Length && !Directory.Exists(filepath.Substring(0, i))) {
                    Directory.CreateDirectory(filepath.Substring(0, i));
                }

                using (var writer = File.CreateText(filepath)) {
                    writer.WriteLine(logInfo);
                }
            }
            else {
                using (var writer = File.AppendText(filepath)) {
                    writer.WriteLine(logInfo);
                }
            }
        }

        /// <summary>
        /// Each line is a separate WriteLogText call, so the file is reopened for every line.
        /// dbContext and langToolCtx are dereferenced directly and must be non-null. The extra line
        /// is written only when appendText is not null.
        /// </summary>
        public void WirteException(Exception ex, LangEntity.LangToolContext langToolCtx, Context dbContext, string appendText = null) {
            WriteLogText("\n----------------------------------------------------------------------------------------------");
            WriteLogText(string.Format("Class:[{0}]", this.GetType()));
            WriteLogText(string.Format("Target DB:[{0}][{1}]", dbContext.DBId, dbContext.DataCenterName));
            WriteLogText(string.Format("Target Obj:[{0}]", langToolCtx.FormID));
            WriteLogText(string.Format("Target Solution:[{0}][{1}]", langToolCtx.SourceLocaleID, langToolCtx.DestLocaleID));

            if (appendText != null) {
                WriteLogText(appendText);
            }

            WriteLogText(string.Format("Exception Message:[{0}]", ex.Message));
            WriteLogText("----------------------------------------------------------------------------------------------\n");
        }
    }
}
