/*
 * Save bucket that claims the save-version and first no-ads-version keys; AddKeys maps both to
 * itself, and Dictionary.Add throws if another bucket has already claimed either one.
 */
using System.Collections.Generic;

public class BucketBootStrap : BucketBase
{
  private const string BUCKET_KEY = "BUCKET_BOOT_STRAP";

  public const string SAVE_VERSION_KEY = "save_version";

  public const string NO_ADS_VERSION_KEY = "first_no_ads_version_key";

  public override string GetBucketKey()
  {
    return BUCKET_KEY;
  }

  public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
  {
    base.AddKeys(keyBucketDict);

    keyBucketDict.Add(SAVE_VERSION_KEY, this);
    keyBucketDict.Add(NO_ADS_VERSION_KEY, this);
  }
}
