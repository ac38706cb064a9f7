using UnityEngine;

/// <summary>
/// Opens the screen prefab registered for each screen under Resources at Prefabs/Screens/.
/// </summary>
public class TensScreenManager : UI.ScreenManager
{
/// <summary>
/// Keep NUM last: default numbering makes its value, 9, the count of entries above, NONE included.
/// </summary>
public enum Screen {
   NONE,
   START_SCREEN,
   GAMEPLAY_SCREEN,
   SHOP_SCREEN,
   CHALLENGES_SCREEN,
   ENDLESS_CUP_SELECTION_SCREEN,
   CHALLENGES_MAP_SCREEN,
   XP_REWARD_SCREEN,
   RESULT_SCREEN,

   NUM
}

    private const string SCREEN_PATH = "Prefabs/Screens/";

    public static void PushScreen(Screen screen, bool animate)
    {
        Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.ReplaceScreen(Resources.Load<UI.Screen>(SCREEN_PATH + screen), animate);
    }
}
