using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;

/**
 * A bucket for local data related to the player's progess and statistics.
 */
public class BucketStats : BucketBase
{

    // Every subclass of BucketBase must have a bucket key.
    const string BUCKET_KEY = "BUCKET_STATS";

    // Custom public keys
    public const string SESSIONS_PLAYED = "sessions_played";
    public const string SESSIONS_PLAYED_THIS_VERSION = "sessions_played_this_version";

    public BucketStats() : base()
    {

    }

    // Always override this function, must return the bucket key for this bucket
    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    // This function should add all the data for every key this bucket contains
    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        // SESSIONS_PLAYED is not reset, so it keeps counting across updates.
        keyBucketDict.Add(SESSIONS_PLAYED, this);
        keyBucketDict.Add(SESSIONS_PLAYED_THIS_VERSION, this);
    }

    protected override void ProcessDataFromDisk()
    {
        // Base processing runs first so the loaded data is in place before the reset overwrites
        // it.
        base.ProcessDataFromDisk();
        // The count resets only when data was loaded and the version changed. On a fresh install
        // m_data is null and nothing is reset.
        if (m_data != null && Core.Utils.MonoSingleton<Kanga.Server>.Instance.IsNewVersion)
        {
            SetValue(SESSIONS_PLAYED_THIS_VERSION, 0);
        }
    }
}
