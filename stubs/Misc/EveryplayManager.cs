// Stand-in for the Everyplay gameplay-recording SDK: the game only makes sure it exists (Touch);
// nothing is recorded here.
using Core.Utils;

public class EveryplayManager : MonoSingleton<EveryplayManager>
{
}
