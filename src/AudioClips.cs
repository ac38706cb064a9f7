/// <summary>
/// The names of the sound clips the game plays through the AudioManager.
/// </summary>
public static class AudioClips
{
    public const string ButtonPositive = "ButtonPositive";
    public const string ContinueBombBomb = "ContinueBombBomb";
    public const string ContinueBombFuseLoopV01 = "ContinueBombFuseLoopV01";
    public const string DicePickedUp = "DicePickedUp";
    public const string DicePlacedFail = "DicePlacedFail";
    public const string DicePlacedSuccessful = "DicePlacedSuccessful";
    public const string PressedRotate = "PressedRotate";
    public const string Shuffle = "Shuffle";
    public const string TenMadePhase1 = "TenMadePhase1";
    public const string TenMadePhase2 = "TenMadePhase2";
    public const string TenMadePhase3_2 = "TenMadePhase3_2";
    public const string WarpOut = "WarpOut";
}
