// Stand-in for the maker's backend SDK: store, inventory, special offers and cross-promotion.
using System;
using System.Collections.Generic;
using Core.Utils;
using KangaObjects;
using UnityEngine;

namespace Kanga.Market;

public class Products { public virtual string GetNoAdsProduct() => null; }

// The store stand-in: nothing is ever bought.
public class ProductManager : MonoSingleton<ProductManager>
{
    private Products m_products;

    protected override void Init() { }
    public void RegisterProducts(Products products) => m_products = products;
    public bool HasPurchasedNoAds() => false;

    public void PurchaseNoAds(Action<bool> onResult)
    {
        Debug.Log("[Store] purchase of " + m_products?.GetNoAdsProduct() + ": not bought");
        onResult(false);
    }
}

// Inventory items from the server (documents of type "inventory_item"), cached.
public class InventoryItemManager : MonoSingleton<InventoryItemManager>
{
    private List<InventoryItem> m_items = new();

    protected override void Init()
    {
        Request request = new Request { endpoint = "/inventory", cacheToDisk = true, hitCacheSearch = new CacheSearchCriteria { type = typeof(InventoryItem) } };
        Server.Instance.QueueRequest(request, null, null, h => { Receive(h); Server.Instance.WriteOutCache(); }, Receive, 0);
    }

    private void Receive(ResponseObjectHandler h) => m_items = h.m_hits.ConvertAll(d => (InventoryItem)d);

    public List<InventoryItem> GetInventoryItemsByCategory(string category) => m_items.FindAll(i => i.category == category);
}

public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
{
    protected override void Init() { }

    public void TryShowSpecialOfferAtLocation(string location) => Debug.Log("[Kanga] special offer at " + location +
        (CrossPromotionManager.Listed(GameSettingsManager.Current()?.specialOfferLocations, location) ? ": shown" : ": none available"));
}

// Cross-promotion shows where the served game settings list the location.
public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
{
    protected override void Init() { }

    public bool CanShowCrossPromotionAtLocation(string location) => Listed(GameSettingsManager.Current()?.crossPromotionLocations, location);

    internal static bool Listed(string[] locations, string location) => locations != null && Array.IndexOf(locations, location) >= 0;
}

public static class CrossPromotionInterstitialPopup
{
    private static string s_bootLocation;

    public static void ConfigureCrossPromotionAds(string location, string bootLocation) => s_bootLocation = bootLocation;

    public static bool TryShowBootPromotionInterstitial()
    {
        bool show = s_bootLocation != null && CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(s_bootLocation);
        Debug.Log("[Kanga] cross promotion at " + s_bootLocation + (show ? ": shown" : ": none"));
        return show;
    }
}

public static class CrossPromotionBanner { public static void ConfigureCrossPromotionBannerAds(string location) { } }

public class CrossPromotionAmbient : MonoBehaviour
{
    public void Init(string location, string analyticsLocation) => Debug.Log("[Kanga] cross promotion at " + location + " (" + analyticsLocation + ")");
}
