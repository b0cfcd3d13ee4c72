/*
 * Routes int save values to buckets. Subclasses add buckets in CreateBuckets, and each bucket
 * registers the keys it owns in a shared key map; Init then loads every bucket's file. Reads and
 * writes find the bucket by the top-level key and store the value inside it under that key, or
 * under "key.subKey". Bools are stored as 1 and 0.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Core.Utils
{
    /// <summary>
    /// Save data by key: each key belongs to one bucket, and each bucket is a JSON file in
    /// persistentDataPath, loaded on Init and written on every change. Sub-keys are "key.subKey".
    /// </summary>
    public class SaveDataManager : MonoSingleton<SaveDataManager>
    {
        private readonly Dictionary<string, BucketBase> m_keyBuckets = new Dictionary<string, BucketBase>();
        private readonly List<BucketBase> m_buckets = new List<BucketBase>();

        protected override void Init()
        {
            // Buckets must exist before loading, because loading needs each bucket's key and file
            // path.
            CreateBuckets();
            foreach (BucketBase bucket in m_buckets)
            {
                bucket.LoadFromDisk(Application.persistentDataPath);
            }
        }

        protected virtual void CreateBuckets()
        {
        }

        protected void AddBucket(BucketBase bucket)
        {
            bucket.AddKeys(m_keyBuckets);
            m_buckets.Add(bucket);
        }

        private BucketBase GetBucket(string key)
        {
            BucketBase bucket;
            // An unregistered key is logged and yields null, so Get returns the default and Set
            // does nothing.
            if (!m_keyBuckets.TryGetValue(key, out bucket))
            {
                Debug.LogError("SaveDataManager: no bucket holds the key " + key);
            }
            return bucket;
        }

        private int Get(string key, string dataKey, int defaultValue)
        {
            int value;
            // Example: GetInt("speed", "car", 5) finds the bucket of "speed" and reads its entry
            // "speed.car"; it returns 5 if either is missing.
            return GetBucket(key)?.TryGetValue(dataKey, out value) == true ? value : defaultValue;
        }

        private void Set(string key, string dataKey, int value) => GetBucket(key)?.SetValue(dataKey, value);

        public static int GetInt(string key, int defaultValue = 0) => Instance.Get(key, key, defaultValue);
        public static int GetInt(string key, string subKey, int defaultValue) => Instance.Get(key, key + "." + subKey, defaultValue);
        public static void SetInt(string key, int value) => Instance.Set(key, key, value);
        public static void SetInt(string key, string subKey, int value) => Instance.Set(key, key + "." + subKey, value);
        /// <summary>
        /// Any nonzero stored int reads as true.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false) => GetInt(key, defaultValue ? 1 : 0) != 0;
        public static void SetBool(string key, bool value) => SetInt(key, value ? 1 : 0);
    }
}
