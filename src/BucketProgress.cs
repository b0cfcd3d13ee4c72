/*
 * Registers six progress keys against this bucket in a shared key-to-bucket dictionary, after the
 * base class adds its entries, and reports a fixed bucket key.
 */
using System.Collections.Generic;

public class BucketProgress : BucketBase {

	const string BUCKET_KEY = "BUCKET_PROGRESS";

	public const string FTUE_DONE = "ftue_done";
	public const string MAX_LEVEL_UNLOCKED = "max_level_completed";
	public const string FAILS_PER_LEVEL = "fails_per_level";
	public const string CHALLENGES_BEATEN = "challenges_beaten";
	public const string LAST_CHAMPIOSHIP_FANFARE = "last_championship_fanfare";
	public const string CURRENT_DYNAMIC_SPEED = "current_dynamic_speed";

	public BucketProgress() {

	}

	public override string GetBucketKey() {
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict) {
		base.AddKeys (keyBucketDict);
		// Dictionary.Add throws ArgumentException on a key already present, so each string here
		// must be unique across every bucket filling the same dictionary.
		keyBucketDict.Add(FTUE_DONE, this);
		keyBucketDict.Add(MAX_LEVEL_UNLOCKED, this);
		keyBucketDict.Add(FAILS_PER_LEVEL, this);
		keyBucketDict.Add(CHALLENGES_BEATEN, this);
		keyBucketDict.Add(LAST_CHAMPIOSHIP_FANFARE, this);
		keyBucketDict.Add(CURRENT_DYNAMIC_SPEED, this);
	}
	
}
