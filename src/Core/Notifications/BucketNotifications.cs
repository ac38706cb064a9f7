/*
 * Registers a bucket whose key is "NOTIFICATIONS" and maps the "local_notifications" key to it
 * after the base keys, so lookups by either key reach this instance.
 */
using System.Collections.Generic;

namespace Core.Notifications
{
    public class BucketNotifications : BucketBase
    {
        private const string BUCKET_KEY = "NOTIFICATIONS";
        public const string LOCAL_NOTIFICATIONS = "local_notifications";

        public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
        {
            base.AddKeys(keyBucketDict);
            // Dictionary.Add throws if this key is already present in the passed dictionary.
            keyBucketDict.Add(LOCAL_NOTIFICATIONS, this);
        }

        public override string GetBucketKey()
        {
            return BUCKET_KEY;
        }
    }
}
