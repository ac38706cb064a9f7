// Stand-in for the OS "rate this app" prompt manager: the game only makes sure it exists (Touch);
// no prompt is shown here.
using Core.Utils;

public class TensRateAppManager : MonoSingleton<TensRateAppManager>
{
}
