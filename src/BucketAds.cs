/*
 * Registers three ad-related keys, all pointing to this bucket, and keeps the bucket out of cloud
 * save.
 */
using System.Collections.Generic;
public class BucketAds : BucketBase 
{
    const string BUCKET_KEY = "BUCKET_ADS";
    
    public const string ADS_WATCHED = "ads_watched";
    public const string FREE_NO_ADS_TIME = "free_no_ads_time";
    public const string HAS_PURCHASED_NO_ADS = "has_purchased_no_ads";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }
    
    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        
        // Dictionary.Add throws if a key is already present, so each of these keys can belong to
        // only one bucket.
        keyBucketDict.Add(ADS_WATCHED, this);
        keyBucketDict.Add(FREE_NO_ADS_TIME, this);
        keyBucketDict.Add(HAS_PURCHASED_NO_ADS, this);
    }

    public override bool GetAllowsCloudSave()
    {
        return false;
    }
}
