// Stand-in for the analytics service's event dispatcher: each event is written to the Debugger log
// as "Event <name> key=value ..." and counted until the session is flushed.
using System.Text;
using Core.Debugging;

namespace Core.Analytics
{
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;
        }

        private static int s_pendingEvents;

        public static void SendEvent(string name)
        {
            SendEvent(name, new Param[0]);
        }

        public static void SendEvent(string name, string key, object value)
        {
            SendEvent(name, new Param[] { new Param() { name = key, value = value } });
        }

        public static void SendEvent(string name, Param[] data)
        {
            StringBuilder line = new StringBuilder("Event ").Append(name);
            if (data != null)
            {
                foreach (Param param in data)
                {
                    line.Append(' ').Append(param.name).Append('=').Append(param.value);
                }
            }
            s_pendingEvents++;
            Debugger.Log(line.ToString(), Debugger.Severity.MESSAGE, (int)Debugger.Feature.ANALYTICS);
        }

        /// <summary>
        /// The events sent since the last flush, and starts a new count.
        /// </summary>
        internal static int TakePendingEvents()
        {
            int pending = s_pendingEvents;
            s_pendingEvents = 0;
            return pending;
        }
    }
}
