/*
 * Keeps one bucket's int values in memory and mirrors them to a JSON file. LoadFromDisk must run
 * first, since it builds the file path from the directory and the subclass's bucket key and then
 * loads the file if it exists. After that, each SetValue rewrites the whole file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// A group of save keys stored together in one file; m_data stays null until the bucket has data.
/// </summary>
public abstract class BucketBase
{
    protected Dictionary<string, int> m_data;
    private string m_path;

    public abstract string GetBucketKey();

    public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
    }

    public virtual bool GetAllowsCloudSave()
    {
        return true;
    }

    protected virtual void ProcessDataFromDisk()
    {
    }

    public bool TryGetValue(string key, out int value)
    {
        // A bucket with no data yet reports every key as missing, with value 0.
        value = 0;
        return m_data != null && m_data.TryGetValue(key, out value);
    }

    public void SetValue(string key, int value)
    {
        if (m_data == null)
        {
            m_data = new Dictionary<string, int>();
        }
        m_data[key] = value;
        File.WriteAllText(m_path, JsonSerializer.Serialize(m_data));
    }

    public void LoadFromDisk(string directory)
    {
        // Example: bucket key "car" in directory D gives the file D/save_car.json.
        m_path = Path.Combine(directory, "save_" + GetBucketKey() + ".json");
        m_data = File.Exists(m_path) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(m_path)) : null;
        ProcessDataFromDisk();
    }
}
