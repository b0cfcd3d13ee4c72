/*
 * Inventory item asset that adds the prefab Level spawns as the car when this item is equipped.
 */
using UnityEngine;
using Kanga;
using Kanga.Utils;
using SkidzServerObjects;
using SkidzRequests;
using KangaObjects;
using UnityEngine.Rendering;
using Core.UI;
using Core.SaveStorage;
using Core.Utils;
using Core.Audio;

[CreateAssetMenu(menuName = "Inventory/Skidz Item")]
public class SkidzInventoryItemAccessor : InventoryItemAccessor
{
    public GameObject themeItem;
}
