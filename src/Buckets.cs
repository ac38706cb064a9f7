using System.Collections.Generic;

public class BucketCompetition : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_COMPETITION";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add("xmas_competition_sessions_since_stats", this);
    }
}

public class BucketDiceTray : BucketBase
{
    private const string SHUFFLE_COST_INDEX_KEY = "shuffle_coin_cost_index";

    public override string GetBucketKey()
    {
        return "BUCKET_DICE_TRAY";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add("tray_state_", this);
        keyBucketDict.Add("tray_saved_", this);
        keyBucketDict.Add("current_undo", this);
        keyBucketDict.Add("num_rotates_used", this);
        keyBucketDict.Add("first_shuffle", this);
        keyBucketDict.Add(SHUFFLE_COST_INDEX_KEY, this);
    }

    public override string CutLegacyKey(string fullKey)
    {
        return fullKey.StartsWith(SHUFFLE_COST_INDEX_KEY) ? SHUFFLE_COST_INDEX_KEY : base.CutLegacyKey(fullKey);
    }
}

/// <summary>
/// The sign-in state itself is kept by the sign-in service; this bucket holds no key yet.
/// </summary>
public class BucketFacebook : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_FACEBOOK";
    }
}

public class BucketFtue : BucketBase
{
    private const string SEEN_KEY = "seen_";

    public override string GetBucketKey()
    {
        return "BUCKET_FTUE";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(LevelManager.FTUE_COMPLETED_KEY, this);
        keyBucketDict.Add("ftue_rotate_completed", this);
        keyBucketDict.Add("rotate_pressed", this);
        keyBucketDict.Add(SEEN_KEY, this);
    }

    public override string CutLegacyKey(string fullKey)
    {
        return fullKey.StartsWith(SEEN_KEY) ? SEEN_KEY : base.CutLegacyKey(fullKey);
    }
}

public class BucketGamePlay : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_GAME_PLAY";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add("bank_currency_gift_registration", this);
        keyBucketDict.Add("bank_currency_ammount", this);
        keyBucketDict.Add("has_purchased_no_ads", this);
        keyBucketDict.Add(LivesManager.LIVES_KEY, this);
    }
}

public class BucketGridCreator : BucketBase
{
    private static readonly string[] s_prefixKeys = { "reroll_save_key", "warp_save_key" };

    public override string GetBucketKey()
    {
        return "BUCKET_GRID_CREATOR";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(GridCreator.GRID_SAVE_KEY, this);
        for (int i = 0; i < s_prefixKeys.Length; i++)
        {
            keyBucketDict.Add(s_prefixKeys[i], this);
        }
    }

    public override string CutLegacyKey(string fullKey)
    {
        for (int i = 0; i < s_prefixKeys.Length; i++)
        {
            if (fullKey.StartsWith(s_prefixKeys[i]))
            {
                return s_prefixKeys[i];
            }
        }
        return base.CutLegacyKey(fullKey);
    }
}

public class BucketScoreBar : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_SCORE_BAR";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(ScoreBar.HIGH_SCORE_KEY, this);
        keyBucketDict.Add(ScoreBar.SCORE_KEY, this);
    }
}

public class BucketStart : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_START";
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(PopupDailyBonus.LAST_BOOT_DAY_KEY, this);
        keyBucketDict.Add(PopupDailyBonus.LAST_SHOWN_DAY_KEY, this);
    }
}
