/*
 * Each bucket is created and loaded from PlayerPrefs when the manager wakes, and it registers its
 * keys in a shared key-to-bucket table. The static getters and setters pick a bucket for each key,
 * then read or write the combined key + suffix in it as an invariant-culture string, which the
 * typed getters parse back. Changes stay in memory and are flushed by Save every frame and on
 * pause, quit and destroy; only changed buckets are written unless Save is forced.
 */
using System.Collections.Generic;
using System.Globalization;
using Core.Notifications;

namespace Core.Utils
{
    /// <summary>
    /// Saved values in buckets. A key belongs to the bucket that registered it; a key given with a
    /// suffix is stored as key + suffix in that key's bucket; any other full key goes to the bucket
    /// whose CutLegacyKey claims it, else to the general bucket.
    /// </summary>
    public class SaveDataManager : MonoSingleton<SaveDataManager>
    {
        private class BucketGeneral : BucketBase
        {
            public override string GetBucketKey()
            {
                return "BUCKET_GENERAL";
            }
        }

        /// <summary>
        /// Filled by every bucket's AddKeys during CreateBuckets; FindBucket reads it.
        /// </summary>
        private readonly Dictionary<string, BucketBase> m_keyBucketDict = new Dictionary<string, BucketBase>();
        private readonly List<BucketBase> m_buckets = new List<BucketBase>();
        /// <summary>
        /// Kept outside m_buckets, so it is never offered a legacy key and is the fallback when no
        /// bucket claims one.
        /// </summary>
        private readonly BucketGeneral m_generalBucket = new BucketGeneral();

        protected override void Awake()
        {
            base.Awake();
            // Buckets must exist and register their keys before anything loads; a bucket added
            // after Awake would not be loaded by this loop.
            CreateBuckets();
            m_generalBucket.LoadFromDisk();
            for (int i = 0; i < m_buckets.Count; i++)
            {
                m_buckets[i].LoadFromDisk();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Calling this every frame is cheap, since WriteToDisk skips buckets with no change
            // since their last write.
            Save(false);
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save(false);
            }
        }

        private void OnApplicationQuit()
        {
            Save(false);
        }

        protected override void OnDestroy()
        {
            Save(false);
            base.OnDestroy();
        }

        protected virtual void CreateBuckets()
        {
            AddBucket(new BucketNotifications(), false);
        }

        protected void AddBucket(BucketBase bucket, bool saveImmediately)
        {
            // With true, every SetValue on the bucket writes it straight away instead of waiting
            // for the next Save.
            bucket.SetSaveImmediately(saveImmediately);
            bucket.AddKeys(m_keyBucketDict);
            m_buckets.Add(bucket);
        }

        /// <summary>
        /// Writes the buckets changed since the last save, or every bucket when forced.
        /// </summary>
        public void Save(bool force)
        {
            m_generalBucket.WriteToDisk(force);
            for (int i = 0; i < m_buckets.Count; i++)
            {
                m_buckets[i].WriteToDisk(force);
            }
        }

        public virtual void ProcessMigrationDataToMarket()
        {
            Debugging.Debugger.Log("Migrating saved data to the market", Debugging.Debugger.Severity.MESSAGE, (int)Debugging.Debugger.Feature.MARKET);
        }

        private BucketBase FindBucket(string fullKey)
        {
            BucketBase bucket;
            if (m_keyBucketDict.TryGetValue(fullKey, out bucket))
            {
                return bucket;
            }
            for (int i = 0; i < m_buckets.Count; i++)
            {
                string cut = m_buckets[i].CutLegacyKey(fullKey);
                // The cut key must be registered to this same bucket. If bucket A's CutLegacyKey
                // returns a key that bucket B registered, A is passed over.
                if (cut != null && m_keyBucketDict.TryGetValue(cut, out bucket) && bucket == m_buckets[i])
                {
                    return bucket;
                }
            }
            return m_generalBucket;
        }

        private BucketBase FindBucket(string key, string suffix)
        {
            BucketBase bucket;
            // A registered key wins even with a suffix: if "lives" is registered, key "lives" with
            // suffix "_2" is stored as "lives_2" in that key's bucket. Otherwise the lookup falls
            // back to the full key "lives_2".
            return m_keyBucketDict.TryGetValue(key, out bucket) ? bucket : FindBucket(key + suffix);
        }

        private static string Read(string key, string suffix)
        {
            // Instance builds the manager when none exists, and AddComponent runs Awake at once,
            // so the buckets are loaded before this read.
            return Instance.FindBucket(key, suffix).GetValue(key + suffix);
        }

        private static void Write(string key, string suffix, object value)
        {
            Instance.FindBucket(key, suffix).SetValue(key + suffix, value);
        }

        #region static access
        public static int GetInt(string key, int defaultValue)
        {
            // An empty suffix makes the stored key the key itself.
            return GetInt(key, string.Empty, defaultValue);
        }

        public static int GetInt(string key, string suffix, int defaultValue)
        {
            string value = Read(key, suffix);
            // A stored value that is not integer text makes int.Parse throw instead of returning
            // the default.
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Write(key, string.Empty, value);
        }

        public static void SetInt(string key, string suffix, int value)
        {
            Write(key, suffix, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return GetBool(key, string.Empty, defaultValue);
        }

        public static bool GetBool(string key, string suffix, bool defaultValue)
        {
            string value = Read(key, suffix);
            // SetBool stores the text "True" or "False" via Convert.ToString, which bool.Parse
            // reads back. Any other stored text throws.
            return value == null ? defaultValue : bool.Parse(value);
        }

        public static void SetBool(string key, bool value)
        {
            Write(key, string.Empty, value);
        }

        public static void SetBool(string key, string suffix, bool value)
        {
            Write(key, suffix, value);
        }

        /// <summary>
        /// The two-argument read is (key, suffix), giving an empty string when nothing is stored.
        /// </summary>
        public static string GetString(string key, string suffix)
        {
            return GetString(key, suffix, string.Empty);
        }

        public static string GetString(string key, string suffix, string defaultValue)
        {
            // Only a missing value falls back to the default; a stored empty string is returned as
            // it is.
            return Read(key, suffix) ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Write(key, string.Empty, value);
        }

        public static void SetString(string key, string suffix, string value)
        {
            Write(key, suffix, value);
        }
        #endregion
    }
}
