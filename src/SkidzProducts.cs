/*
 * Product set that reports skidz_no_ads_1, not _0, as the no-ads product.
 */
using Kanga.Market;

public class SkidzProducts : Products
{
  public const string NO_ADS_CLIENT_ID_0 = "skidz_no_ads_0";
  public const string NO_ADS_CLIENT_ID_1 = "skidz_no_ads_1";

  public override string GetNoAdsProduct()
  {
    return NO_ADS_CLIENT_ID_1;
  }
}
