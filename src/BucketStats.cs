/*
 * Save bucket that owns the two session counters Bootstrap increments on each launch.
 */
using Kanga;

using System.Collections.Generic;

public class BucketStats : BucketBase
{
  private const string BUCKET_KEY = "BUCKET_STATS";

  public const string SESSIONS_PLAYED = "sessions_played";
  public const string SESSIONS_PLAYED_THIS_VERSION = "sessions_played_this_version";

  public override string GetBucketKey()
  {
    return BUCKET_KEY;
  }

  public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
  {
    base.AddKeys(keyBucketDict);

    keyBucketDict.Add(SESSIONS_PLAYED, this);
    keyBucketDict.Add(SESSIONS_PLAYED_THIS_VERSION, this);
  }

  protected override void ProcessDataFromDisk()
  {
    base.ProcessDataFromDisk();

    // When saved data was loaded and the server reports a new version, the per-version session
    // count restarts at 0; with no loaded data nothing is reset.
    if (m_data != null && Server.Instance.IsNewVersion)
    {
      SetValue(SESSIONS_PLAYED_THIS_VERSION, 0);
    }
  }
}
