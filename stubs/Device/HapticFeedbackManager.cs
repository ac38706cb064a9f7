// Stand-in for the device's haptic engine (taptic / vibrator): each vibration it would make is
// written to the Debugger log as "Vibrate <kind>".
using Core.Debugging;

namespace Core.Utils
{
    public static class HapticFeedbackManager
    {
        public enum Type { SELECTION, LIGHT_IMPACT, MEDIUM_IMPACT, HEAVY_IMPACT }

        /// <summary>
        /// Setting: the vibration switch. When off, only forced triggers vibrate.
        /// </summary>
        public static bool s_enabled = true;

        public static readonly HapticImpact SELECTION_HAPTIC = new HapticImpact(Type.SELECTION);
        public static readonly HapticImpact LIGHT_IMPACT_HAPTIC = new HapticImpact(Type.LIGHT_IMPACT);
        public static readonly HapticImpact MEDIUM_IMPACT_HAPTIC = new HapticImpact(Type.MEDIUM_IMPACT);
        public static readonly HapticImpact HEAVY_IMPACT_HAPTIC = new HapticImpact(Type.HEAVY_IMPACT);
        public static readonly HapticNotifier NOTIFICATION_HAPTIC = new HapticNotifier();

        public class HapticImpact
        {
            private readonly Type m_type;

            public HapticImpact(Type type)
            {
                m_type = type;
            }

            public void Trigger(bool force = false)
            {
                Vibrate(m_type.ToString(), force);
            }
        }

        public class HapticNotifier
        {
            public enum Type { SUCCESS, WARNING, FAILURE }

            public void Trigger(Type type, bool force = false)
            {
                Vibrate("NOTIFICATION " + type, force);
            }
        }

        private static void Vibrate(string kind, bool force)
        {
            if (s_enabled || force)
            {
                Debugger.Log("Vibrate " + kind, Debugger.Severity.MESSAGE, (int)Debugger.Feature.HAPTICS);
            }
        }
    }
}
