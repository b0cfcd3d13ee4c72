/*
 * Lists the inventory items of one category, set in the inspector, in a table with three items per
 * row and default items sorted first. Start loads and sorts the list and only then gives the table
 * its data source, so the row count is ready on the first reload. Equipping an item marks a change
 * and reloads the table. Back sends a change event only if something was equipped, marks this
 * screen's notifications read and pops the screen.
 */
using System.Collections.Generic;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Notifications;
using Core.Utils;
using Kanga.Market;
using KangaObjects;
using Tacticsoft;
using UI;
using UnityEngine;

public class MonoCategoryCustomiseScreen : XPBarScreen, ITableViewDataSource
{
    [SerializeField] private TableView m_tableView;
    [SerializeField] private CustomiseMonoCategoryCell m_cellPrefab;

    [SerializeField] private string m_category;

    [SerializeField] private Notification[] m_notifications;

    private const int ITEMS_PER_ROW = 3;
    private int m_nRows;

    private List<InventoryItem> m_inventoryItems;

    /// <summary>
    /// Set by any equip while the screen is open and never cleared, so one equip is enough for the
    /// change event on back.
    /// </summary>
    private bool m_hasUserChangedItems;

    private const string AUDIO_BACK = "back";

    private const string AUDIO_ITEM_EQUIPPED = "start";

    protected override void Awake()
    {
        base.Awake();
        UIEvents.ItemEquipped += ItemEquipped;
        GeneralEvents.SystemBackPressed += OnBackButtonPressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UIEvents.ItemEquipped -= ItemEquipped;
        GeneralEvents.SystemBackPressed -= OnBackButtonPressed;
    }

    protected override void Start()
    {
        base.Start();
        HideXPBar(false);
        PopulateData();
        m_tableView.dataSource = this;
        m_tableView.ReloadData();
    }

    private void PopulateData()
    {
        m_inventoryItems = InventoryItemManager.Instance.GetInventoryItemsByCategory(m_category);
        m_inventoryItems.Sort(SortItems);
        // Ceiling of the item count over 3: 7 items give 3 rows, and an empty category gives 0.
        m_nRows = Mathf.CeilToInt(m_inventoryItems.Count / (float)ITEMS_PER_ROW);
    }

    private void ItemEquipped()
    {
        m_hasUserChangedItems = true;
        AudioManager.Instance.PlayOneShot(AudioClips.EQUIP_CAR, AudioFlags.SOUND_FX);
        // Reloading rebuilds the visible cells so they reflect the newly equipped item.
        m_tableView.ReloadData();
    }

    public void OnBackButtonPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_BACK, AudioFlags.SOUND_FX);

        if (m_hasUserChangedItems)
        {
            Dispatcher.SendEvent("costmetics_changed");
        }

        NotificationRefresher.Instance.SetNotificationsRead(m_notifications);

        SkidzScreenManager.PopScreen();
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return m_nRows;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        return ((RectTransform)m_cellPrefab.transform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        CustomiseMonoCategoryCell cell = tableView.GetReusableCell(m_cellPrefab.reuseIdentifier) as CustomiseMonoCategoryCell;
        if (cell == null)
        {
            cell = Instantiate(m_cellPrefab);
            cell.name = "CustomiseMonoCategoryCell";
        }

        // Index of the row's first item; with 7 items, row 2 starts at 6, and the cell receives
        // that index, the count and the full list.
        int rowId = row * ITEMS_PER_ROW;

        cell.Init(rowId, ITEMS_PER_ROW, m_inventoryItems);

        return cell;
    }

    private static int SortItems(InventoryItem p1, InventoryItem p2)
    {
        // The arguments are swapped, so items whose isDefault is true sort before the rest;
        // List.Sort is not stable, so order within each group is not kept.
        return InventoryItemThemeManager.Instance.GetItemInformation(p2.clientID).isDefault.CompareTo(InventoryItemThemeManager.Instance.GetItemInformation(p1.clientID).isDefault);
    }
}
