// Stand-in for the ad SDK's slow-device check (which would turn ads off on weak hardware): the
// game turns it off; this records and logs that it is off.
using Core.Debugging;

public static class SlowDeviceCheck
{
    private static bool s_disabled;

    public static void Disable()
    {
        s_disabled = true;
        Debugger.Log("Slow device check disabled: " + s_disabled, Debugger.Severity.MESSAGE, (int)Debugger.Feature.DEVICE);
    }
}
