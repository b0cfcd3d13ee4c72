/*
 * Fills one row of a customise grid from the items starting at firstIndex, reusing its buttons
 * between calls and adding more as needed. Each visible button shows its item's id, marks the
 * equipped item, and equips its item when pressed.
 */
using System.Collections.Generic;
using Core.UI;
using Core.Utils;
using KangaObjects;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the customise grid: buttons named by the items' clientIDs; pressing one equips it.
/// </summary>
public class CustomiseMonoCategoryCell : TableViewCell
{
    [SerializeField] private string m_category = "car";

    private readonly List<Button> m_buttons = new List<Button>();

    public void Init(int firstIndex, int perRow, List<InventoryItem> items)
    {
        InventoryItemAccessor equipped = InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory(m_category);
        // Looping to the larger of perRow and the button count also hides buttons left over from a
        // wider earlier row. Example: with 7 items, firstIndex 6 and perRow 3, one button shows
        // and two are hidden.
        for (int i = 0; i < Mathf.Max(perRow, m_buttons.Count); i++)
        {
            if (i == m_buttons.Count) m_buttons.Add(LevelMetaCell.AddButton(transform));
            Button button = m_buttons[i];
            button.gameObject.SetActive(i < perRow && firstIndex + i < items.Count);
            if (!button.gameObject.activeSelf) continue;
            string clientID = items[firstIndex + i].clientID;
            button.name = clientID;
            button.GetComponent<Text>().text = clientID + (equipped != null && equipped.clientID == clientID ? " equipped" : "");
            // Old listeners are removed because buttons are reused; each lambda captures its own
            // copy of clientID for that pass.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => InventoryItemThemeManager.Instance.Equip(clientID));
        }
    }
}
