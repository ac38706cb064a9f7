// Stand-in for this game's client of the maker's game server: the Kanga server stand-in under the
// game's own type.
using Core.Utils;

public class TensServer : Kanga.Server
{
    public static new TensServer Instance
    {
        get
        {
            return MonoSingleton<Kanga.Server>.GetTypedInstance<TensServer>();
        }
    }
}
