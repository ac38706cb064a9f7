/// <summary>
/// Keep NUM last: default numbering makes its value, 9, the count of entries above, NONE included.
/// </summary>
public enum ScreenID {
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
