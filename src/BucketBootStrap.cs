using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;

/**
 * A bucket for local data related to the game.
 */
public class BucketBootStrap : BucketBase
{
	// Every subclass of BucketBase must have a bucket key.
	const string BUCKET_KEY = "BUCKET_BOOT_STRAP";

    /// <summary>
    /// These key strings must stay unchanged, or values already saved under the old names will no
    /// longer be found.
    /// </summary>
    public const string SAVE_VERSION_KEY = "save_version";
    public const string NO_ADS_VERSION_KEY = "first_no_ads_version_key";

    public BucketBootStrap() : base() {}

	// Always override this function, must return the bucket key for this bucket
	public override string GetBucketKey ()
	{
		return BUCKET_KEY;
	}

	// This function should add all the data for every key this bucket contains
	public override void AddKeys (Dictionary<string, BucketBase> keyBucketDict)
	{
        base.AddKeys(keyBucketDict);
        // Dictionary.Add throws on a duplicate key, so each key may be registered by only one
        // bucket, and a bucket's AddKeys must run only once per dictionary.
        keyBucketDict.Add(SAVE_VERSION_KEY, this);
        keyBucketDict.Add(NO_ADS_VERSION_KEY, this);
    }
}
