// Stand-in for the user-acquisition analytics events ("Y sessions in X hours", "Y time spent in
// X hours"): it tracks the sessions and the time spent in the foreground over a window of hours
// and logs the running figures.
using System;
using System.Collections.Generic;
using Core.Debugging;

namespace Core.Analytics
{
    public static class AnalyticUAEvents
    {
        private const double WINDOW_HOURS = 24;

        private static readonly List<DateTime> s_sessionStarts = new List<DateTime>();
        private static DateTime s_foregroundSince = DateTime.UtcNow;
        private static bool s_inForeground = true;
        private static TimeSpan s_timeSpent = TimeSpan.Zero;

        public static void BeginYTimeSpentInXHours()
        {
            if (!s_inForeground)
            {
                s_inForeground = true;
                s_foregroundSince = DateTime.UtcNow;
            }
            Log("UA time spent: counting from " + s_foregroundSince.ToString("o"));
        }

        public static void EndYTimeSpentInXHours()
        {
            if (s_inForeground)
            {
                s_inForeground = false;
                s_timeSpent += DateTime.UtcNow - s_foregroundSince;
            }
            Log("UA time spent: " + (long)s_timeSpent.TotalSeconds + " s");
        }

        public static void TryToSendEventYSessionsInXHours()
        {
            DateTime now = DateTime.UtcNow;
            s_sessionStarts.Add(now);
            s_sessionStarts.RemoveAll(start => (now - start).TotalHours > WINDOW_HOURS);
            Log("UA sessions in " + WINDOW_HOURS + " hours: " + s_sessionStarts.Count);
        }

        private static void Log(string text)
        {
            Debugger.Log(text, Debugger.Severity.MESSAGE, (int)Debugger.Feature.ANALYTICS);
        }
    }
}
