using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// A named group of saved values, kept in PlayerPrefs under its bucket key. SaveDataManager routes
/// each key to the bucket that registered it in AddKeys.
/// </summary>
public abstract class BucketBase
{
    private const string PREFS_PREFIX = "bucket_";

    /// <summary>
    /// Null until something was loaded from disk or set.
    /// </summary>
    protected Dictionary<string, string> m_data = null;
    private string m_dataFromDisk = null;
    private bool m_dirty = false;
    private bool m_saveImmediately = false;

    public abstract string GetBucketKey();

    /// <summary>
    /// Subclasses register their keys after calling this; the base owns no key.
    /// </summary>
    public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        Core.Debugging.Debugger.Log("Registering keys of " + GetBucketKey(), Core.Debugging.Debugger.Severity.VERBOSE, (int)Core.Debugging.Debugger.Feature.CORE);
    }

    /// <summary>
    /// Returns the registered key that an old full key was saved under, or null when this bucket
    /// does not own it.
    /// </summary>
    public virtual string CutLegacyKey(string fullKey)
    {
        return null;
    }

    public void SetSaveImmediately(bool saveImmediately)
    {
        m_saveImmediately = saveImmediately;
    }

    public void LoadFromDisk()
    {
        m_data = null;
        m_dataFromDisk = PlayerPrefs.GetString(PREFS_PREFIX + GetBucketKey(), null);
        ProcessDataFromDisk();
    }

    protected virtual void ProcessDataFromDisk()
    {
        if (!string.IsNullOrEmpty(m_dataFromDisk))
        {
            m_data = JsonSerializer.Deserialize<Dictionary<string, string>>(m_dataFromDisk);
        }
    }

    public string GetValue(string key)
    {
        string value;
        if (m_data != null && m_data.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }

    public void SetValue(string key, object value)
    {
        if (m_data == null)
        {
            m_data = new Dictionary<string, string>();
        }
        m_data[key] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        m_dirty = true;
        if (m_saveImmediately)
        {
            WriteToDisk(false);
        }
    }

    public void WriteToDisk(bool force)
    {
        if ((m_dirty || force) && m_data != null)
        {
            PlayerPrefs.SetString(PREFS_PREFIX + GetBucketKey(), JsonSerializer.Serialize(m_data));
            m_dirty = false;
        }
    }
}
