/*
 * Looks up item assets set in the inspector by clientID and stores the equipped clientID of each
 * category in PlayerPrefs. Each successful equip raises the item-equipped event. Reading the
 * equipped item falls back to the category's default.
 */
using System;
using Core.Events;
using Core.UI;
using UnityEngine;
namespace Core.Utils
{
    /// <summary>
    /// The item assets of the game; remembers the equipped item of each category in PlayerPrefs.
    /// </summary>
    public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
    {
        private const string EQUIPPED_KEY = "equipped_item_";

        [SerializeField]
        private InventoryItemAccessor[] m_items = new InventoryItemAccessor[0];

        protected override void Init()
        {
        }

        /// <summary>
        /// Returns the first item with that clientID, or null when none matches.
        /// </summary>
        public InventoryItemAccessor GetItemInformation(string clientID) => Array.Find(m_items, i => i.clientID == clientID);

        /// <summary>The equipped item of the category, else its default item.</summary>
        public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string category)
        {
            string equipped = PlayerPrefs.GetString(EQUIPPED_KEY + category, "");
            // When the saved id matches no item of the category, the first default item of the
            // category is returned, or null if the category has none.
            return Array.Find(m_items, i => i.category == category && i.clientID == equipped)
                ?? Array.Find(m_items, i => i.category == category && i.isDefault);
        }

        public void Equip(string clientID)
        {
            InventoryItemAccessor item = GetItemInformation(clientID);
            // An unknown id is only logged: nothing is saved and no event is raised.
            if (item == null)
            {
                Debug.LogError("InventoryItemThemeManager: no item " + clientID);
                return;
            }
            PlayerPrefs.SetString(EQUIPPED_KEY + item.category, clientID);
            UIEvents.SendItemEquippedEvent();
        }
    }
}
