// Stand-in for the analytics service's session handler: flushing the session reports how many
// events it would upload.
using Core.Debugging;

namespace Core.Analytics
{
    public static class Handler
    {
        public static void FlushSession()
        {
            Debugger.Log("Flush session (" + Dispatcher.TakePendingEvents() + " events)", Debugger.Severity.MESSAGE, (int)Debugger.Feature.ANALYTICS);
        }
    }
}
