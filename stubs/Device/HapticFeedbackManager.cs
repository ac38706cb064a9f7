// Stand-in for the device's haptic engine (taptic / vibrator): each vibration it would make is
// written to the Debugger log as "Vibrate <kind>". There is no vibration switch here, so a forced
// trigger vibrates like any other.
using Core.Debugging;

namespace Core.Utils
{
    public static class HapticFeedbackManager
    {
        public enum Type { SELECTION, LIGHT_IMPACT, MEDIUM_IMPACT, HEAVY_IMPACT }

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
                Vibrate(m_type.ToString());
            }
        }

        public class HapticNotifier
        {
            public enum Type { SUCCESS, WARNING, FAILURE }

            public void Trigger(Type type, bool force = false)
            {
                Vibrate("NOTIFICATION " + type);
            }
        }

        private static void Vibrate(string kind)
        {
            Debugger.Log("Vibrate " + kind, Debugger.Severity.MESSAGE, (int)Debugger.Feature.HAPTICS);
        }
    }
}
