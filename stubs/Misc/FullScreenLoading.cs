// Stand-in for the full-screen loading overlay shown over the OS while the SDKs start: the game
// only makes sure it exists (Touch); nothing is drawn here.
using Core.Utils;

public class FullScreenLoading : MonoSingleton<FullScreenLoading>
{
}
