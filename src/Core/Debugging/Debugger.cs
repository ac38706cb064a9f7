using System;
using System.IO;
using UnityEngine;

namespace Core.Debugging
{
    /// <summary>
    /// Writes log lines to the console and to a log file in the data folder.
    /// </summary>
    public static class Debugger
    {
        public enum Severity { VERBOSE, MESSAGE, WARNING, ERROR }

        public enum Feature { CORE, NOTIFIER, ANALYTICS, ADS, AUDIO, HAPTICS, DEVICE, SERVER, MARKET, SOCIAL, UI }

        private static StreamWriter s_file;
        private static string s_filePath;
        private static Type s_systems;

        public static Severity MinimumSeverity = Severity.MESSAGE;

        /// <summary>
        /// Systems names the game's own feature list; logFile defaults to log.txt in the data folder.
        /// </summary>
        public static void Init(Type systems, string logFile)
        {
            s_systems = systems;
            s_filePath = logFile;
            Log("Debugger started for " + systems.Name, Severity.MESSAGE, (int)Feature.CORE);
        }

        public static void Log(string text, Severity severity, int feature)
        {
            if (severity < MinimumSeverity)
            {
                return;
            }
            // Features past the framework's own are named by the game's systems list.
            string featureName = Enum.IsDefined(typeof(Feature), feature) || s_systems == null ? ((Feature)feature).ToString() : Enum.GetName(s_systems, feature);
            string line = "[" + severity + "] " + featureName + ": " + text;
            Console.WriteLine(line);
            if (s_file == null)
            {
                string path = s_filePath ?? Path.Combine(Application.persistentDataPath, "log.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                s_file = new StreamWriter(path, true) { AutoFlush = true };
            }
            s_file.WriteLine(line);
        }

        public static void CloseFileStream()
        {
            if (s_file != null)
            {
                s_file.Dispose();
                s_file = null;
            }
        }
    }
}
