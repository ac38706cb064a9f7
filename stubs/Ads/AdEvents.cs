// Stand-in for the ad network SDK's events: tells listeners when rewarded ads become available
// or unavailable.
using System;
using Core.Debugging;

namespace Core.Events
{
    public static class AdEvents
    {
        public static event Action<bool> RewardAdAvailability;

        public static void SendRewardAdAvailabilityEvent(bool available)
        {
            Debugger.Log("Reward ad availability " + available, Debugger.Severity.MESSAGE, (int)Debugger.Feature.ADS);
            if (RewardAdAvailability != null)
            {
                RewardAdAvailability(available);
            }
        }
    }
}
