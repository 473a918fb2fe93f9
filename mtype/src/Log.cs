/*
 * Writes timestamped lines to a rotating log file through one shared instance, created when the
 * type is first initialized. The constructor shifts older logs up a generation, so each run starts
 * a new base file. The static methods format a message and pass it to Output. Output drops it if
 * it is less severe than Level, and stops writing altogether once too many writes have failed.
 */
using System;
using System.IO;
using System.Text;

namespace mtype
{
    public class Log
    {
        private const int LOG_GENERATION = 3;
        private const string LOG_EXTENSION = "log";

        public enum LogLevel
        {
            /// <summary>
            /// Lower numbers are more severe; Output keeps a message only if its value is at most
            /// Level.
            /// </summary>
            Fetal=1,
            Error,
            Important,
            Warn,
            Info,
        }

        public string FilePath
        {
            get;
            private set;
        }
        public LogLevel Level
        {
            get;
            set;
        }
        public int ErrorCount
        {
            get;
            private set;
        }
        public int MaxError
        {
            get;
            private set;
        }

        private string LogFileNameGeneration(int gen)
        {
            string fileBaseName = System.IO.Path.Combine(Utility.AppDataFolder, Utility.MyName);

            if(gen == 0)
                return string.Format("{0}.{1}", fileBaseName, LOG_EXTENSION);

            // Older generations put a tilde and the number before the extension, e.g. ~2.log for
            // generation 2.
            return string.Format("{0}~{1}.{2}", fileBaseName, gen, LOG_EXTENSION);
        }

        private Log()
        {
            // The oldest generation is deleted first so that the move from generation 2 does not
            // hit an existing file; failures here are swallowed.
            string pathOldest = LogFileNameGeneration(LOG_GENERATION);
            if (File.Exists(pathOldest))
            {
                try { File.Delete(pathOldest); }
                catch (Exception) { }
            }

            // Moving from the highest generation down (2 to 3, then 1 to 2, then 0 to 1) keeps
            // each move from overwriting a file not yet moved.
            for (int i = LOG_GENERATION - 1; i >= 0; --i )
            {
                string fromPath = LogFileNameGeneration(i);
                if (File.Exists(fromPath))
                {
                    string toPath = LogFileNameGeneration(i + 1);
                    try { File.Move(fromPath, toPath); }
                    catch (Exception) { }
                }
            }
            FilePath = LogFileNameGeneration(0);

            // With Warn as the default, Info messages are dropped; Level can be changed through
            // Log.d.
            Level = LogLevel.Warn;
            ErrorCount = 0;
            MaxError = 5;
        }
        private static Log _instance = new Log();
        public static Log d
        {
            get 
            {
                return _instance;
            }
        }

        public static void Fetal(string log)
        {
            _instance.Output(LogLevel.Fetal, log);
        }
        public static void Fetal(string format, params object[] parameters)
        {
            _instance.Output(LogLevel.Fetal, string.Format(format, parameters));
        }
        public static void Error(string log)
        {
            _instance.Output(LogLevel.Error, log);
        }
        public static void Error(string format, params object[] parameters)
        {
            _instance.Output(LogLevel.Error, string.Format(format, parameters));
        }
        public static void Important(string log)
        {
            _instance.Output(LogLevel.Important, log);
        }
        public static void Important(string format, params object[] parameters)
        {
            _instance.Output(LogLevel.Important, string.Format(format, parameters));
        }
        public static void Warn(string log)
        {
            _instance.Output(LogLevel.Warn, log);
        }
        public static void Warn(string format, params object[] parameters)
        {
            _instance.Output(LogLevel.Warn, string.Format(format, parameters));
        }
        public static void Info(string log)
        {
            _instance.Output(LogLevel.Info, log);
        }
        public static void Info(string format, params object[] parameters)
        {
            _instance.Output(LogLevel.Info, string.Format(format, parameters));
        }

        private void Output(LogLevel lv, string log)
        {
            if (lv>Level)
                return;

            // After five failed writes the log stays silent for the rest of the run, since nothing
            // resets the counter.
            if (ErrorCount >= MaxError)
                return;

            try
            {
                File.AppendAllText(FilePath, string.Format(
                    "[{0}:{1}] {2}{3}",DateTime.Now.ToString(), lv, log, Environment.NewLine
                    ), Encoding.UTF8);
            }
            catch (Exception)
            {
                ErrorCount++;
            }
        }
    }
}
