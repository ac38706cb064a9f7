using Core.Utils;

/// <summary>
/// The game's name for the shared save store: the same static calls on the same buckets.
/// </summary>
public class GamePlaySaveManager : SaveDataManager
{
}

namespace Evrario
{
    /// <summary>
    /// The framework layer between the core save store and a game's own save manager.
    /// </summary>
    public class EvrarioSaveDataManager : SaveDataManager
    {
    }
}
