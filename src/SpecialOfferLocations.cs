/// <summary>
/// Three distinct string constants naming game-over, new-highscore game-over and home-screen
/// locations.
/// </summary>
public static class SpecialOfferLocations 
{
    public const string LOCATION_GAME_OVER = "location_game_over";
    public const string LOCATION_GAME_OVER_NEW_HIGHSCORE = "location_game_over_new_highscore";
    public const string LOCATION_HOME_SCREEN = "location_home_screen";
}
