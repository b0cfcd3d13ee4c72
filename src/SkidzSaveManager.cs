/*
 * Save manager that adds the game's four buckets and wraps saved values for the FTUE flag, level
 * progress and per-level fail counts.
 */
using Kanga;
using Kanga.Utils;

using Core.Utils;

public class SkidzSaveManager : KangaSaveDataManager
{
  public static new SkidzSaveManager Instance
  {
    get
    {
      return SaveDataManager.GetTypedInstance<SkidzSaveManager>();
    }
  }

  protected override void CreateBuckets()
  {
    base.CreateBuckets();

    // NOTE only add buckets here, things like save version should just be part of a bucket
    AddBucket(new BucketBootStrap());
    AddBucket(new BucketProgress());
    AddBucket(new BucketStats());
    AddBucket(new BucketAds());
  }

  // FTUE
  public static bool GetFTUECompeleted()
  {
    return SaveDataManager.GetBool("ftue_done", false);
  }

  public static void SetFTUECompeleted()
  {
    SaveDataManager.SetBool("ftue_done", true);
  }

  //// Levels
  public static int GetMaxLevelUnlocked()
  {
    return SaveDataManager.GetInt("max_level_completed", 0);
  }

  public static int GetFailsPerLevel(int level)
  {
    // Fails are stored under fails_per_level with the level number as sub-key, and default to 0.
    return SaveDataManager.GetInt("fails_per_level", level.ToString(), 0);
  }

  public static void IncreaseFailsPerLevel(int level)
  {
    int failSoFar = GetFailsPerLevel(level);
    int failCount = failSoFar + 1;

    SaveDataManager.SetInt("fails_per_level", level.ToString(), failCount);
  }

  public static bool GetLevelUnlocked(int levelIndex)
  {
    int maxLevelUnlocked = GetMaxLevelUnlocked();
    
    return levelIndex <= maxLevelUnlocked;
  }

  public static bool GetLevelCompleted(int levelIndex)
  {
    int maxLevelUnlocked = GetMaxLevelUnlocked();

    return levelIndex < maxLevelUnlocked;
  }

  public static void SetLevelCompleted(int levelIndex)
  {
    int maxLevelUnlocked = GetMaxLevelUnlocked();

    // max_level_completed holds one past the highest completed index and never goes down:
    // completing level 2 from 0 stores 3, so levels 0 to 3 count as unlocked and 0 to 2 as
    // completed; finishing level 1 later leaves it at 3.
    if (levelIndex >= maxLevelUnlocked )
    {
      SaveDataManager.SetInt("max_level_completed", levelIndex + 1);
    }
  }
}
