/*
 * Serializable settings whose defaults live in field initializers. Nested classes group lives,
 * dynamic difficulty, rotation, shuffle and currency options under TensGameSettings. LevelSettings
 * carries the spawn weights and blocks of one level; LevelManager reads an array of them with
 * JsonUtility, and the endless game uses a fresh instance. The field names are the JSON keys, so
 * renaming a field changes the shape these classes read. LevelBlockTemplate keeps its direction as
 * text and parses it into GridPiece.Direction on request.
 */
using System;

namespace TensServerObjects
{
    /// <summary>
    /// The game's settings with their defaults; a server may send others in the same shape.
    /// </summary>
    [Serializable]
    public class TensGameSettings : EvrarioObjects.GameSettings
    {
        [Serializable]
        public class LivesSettings
        {
            public bool enabled = true;
            /// <summary>
            /// Also the default for saved lives and the baseline for difficulty. With 5, two losses
            /// leave 3 lives and a difficulty of -2.
            /// </summary>
            public int maxLives = 5;
            /// <summary>
            /// Difficulty is zero or negative (lives lost), so positive multipliers lower a weight
            /// after a loss.
            /// </summary>
            public float difficultyMultiplierZero = 0.2f;
            public float difficultyMultiplierSix = 0.2f;
            public float difficultyMultiplierL = 0.15f;
        }

        [Serializable]
        public class DynamicDifficultyLevel
        {
            public int scoreThreshold;
            public float one;
            public float six;
            public float shapeL;
        }

        [Serializable]
        public class DynamicDifficulty
        {
            public bool enabled = true;
            /// <summary>
            /// Two default tiers with ascending score thresholds. Each pairs a threshold with
            /// weights for one, six and the L shape.
            /// </summary>
            public DynamicDifficultyLevel[] levels =
            {
                new DynamicDifficultyLevel { scoreThreshold = 50, one = 0.15f, six = 0.1f, shapeL = 0.3f },
                new DynamicDifficultyLevel { scoreThreshold = 150, one = 0.1f, six = 0.15f, shapeL = 0.35f },
            };
        }

        [Serializable]
        public class RotateOptions
        {
            public bool enabled = true;
        }

        [Serializable]
        public class ShuffleSettings
        {
            public bool usesCoins = true;
            public bool bottomButton = true;
        }

        [Serializable]
        public class SoftCurrencySettings
        {
            public int startingCoins = 30;
            /// <summary>
            /// One cost per entry; three by default.
            /// </summary>
            public int[] shuffleCoinCosts = { 10, 20, 40 };
        }

        public bool adsIconOn = true;
        public bool noAdsGivesFreeUndo16 = true;
        public bool noAdsGivesFreeBomb = true;
        /// <summary>
        /// UndoButton cycles through numUndos + 1 slots, so 3 gives slots 0 to 3.
        /// </summary>
        public int numUndos = 3;
        public bool undoExploit = false;
        public bool alwaysSpawnOneNumberDice = false;
        public int spawnBlankDiceGroupsAfter = 6;
        public int dicesPlacedBeforeRotationTutorial = 10;
        public LivesSettings livesSettings = new LivesSettings();
        public DynamicDifficulty dynamicDifficulty = new DynamicDifficulty();
        public RotateOptions rotateOptions = new RotateOptions();
        public ShuffleSettings shuffleSettings = new ShuffleSettings();
        public SoftCurrencySettings softCurrencySettings = new SoftCurrencySettings();
    }

    /// <summary>
    /// Number weights are for 0 (blank) to 6, shape weights in DiceGroup.Shape order.
    /// </summary>
    [Serializable]
    public class LevelSettings
    {
        /// <summary>
        /// Seven entries, indexed by the numbers 0 to 6. The defaults sum to 1.0 (0.1 + 0.2 + 0.2 +
        /// 0.2 + 0.15 + 0.1 + 0.05), as do the three shape weights below (0.4 + 0.35 + 0.25).
        /// </summary>
        public float[] numberProbabilities = { 0.1f, 0.2f, 0.2f, 0.2f, 0.15f, 0.1f, 0.05f };
        public float[] shapeProbabilities = { 0.4f, 0.35f, 0.25f };
        /// <summary>
        /// Empty by default, so the endless game's LevelSettings places no blocks.
        /// </summary>
        public LevelBlockTemplate[] blocks = new LevelBlockTemplate[0];
    }

    /// <summary>
    /// One grid block: its cell, effect name, value and, for a shifter, its direction.
    /// </summary>
    [Serializable]
    public class LevelBlockTemplate
    {
        public int x;
        public int y;
        public string effect;
        public int value;
        /// <summary>
        /// Must match a Direction name exactly, because Enum.Parse here is case-sensitive and
        /// throws on unknown text. The default parses to NONE.
        /// </summary>
        public string direction = "NONE";

        public GridPiece.Direction GetDirection()
        {
            return (GridPiece.Direction)Enum.Parse(typeof(GridPiece.Direction), direction);
        }
    }
}
