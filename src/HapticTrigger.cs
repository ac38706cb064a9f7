/*
 * Unity component that turns a haptic type value into a call on the matching static haptic object
 * held by HapticFeedbackManager.
 */
using UnityEngine;
using Core.Utils;

public class HapticTrigger : MonoBehaviour
{
    public void TriggerLightImpactHapticFeedback(HapticFeedbackManager.Type type)
    {
        // Each listed enum value fires its own static haptic, whatever the method's name says; any
        // other value matches no case and triggers nothing.
        switch (type)
        {
            case HapticFeedbackManager.Type.SELECTION:
                 HapticFeedbackManager.SELECTION_HAPTIC.Trigger();
                 break;
            case HapticFeedbackManager.Type.HEAVY_IMPACT:
                HapticFeedbackManager.HEAVY_IMPACT_HAPTIC.Trigger();
                break;
            case HapticFeedbackManager.Type.MEDIUM_IMPACT:
                HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
                break;
            case HapticFeedbackManager.Type.LIGHT_IMPACT:
                 HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
                 break;
        }
    }

    public void TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type type)
    {
        // Every notification type goes to the one shared notifier, which gets the type as its
        // argument.
        HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(type);
    }
}
