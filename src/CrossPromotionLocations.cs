/// <summary>
/// Names the cross-promotion placements as shared static strings, from ambient and banner slots to
/// boot and settings-popup slots.
/// </summary>
public static class CrossPromotionLocations
{
    public static string AMBIENT = "Ambient";
    public static string INTERSTITIAL = "Interstitial";
    public static string BOOT_INTERS = "Boot";
    public static string SETTINGS = "Settings Popup";
    public static string BANNER = "Banner";
    public static string FEATURE = "Feature";
}
