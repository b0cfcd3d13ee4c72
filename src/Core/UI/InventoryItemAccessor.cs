using UnityEngine;
namespace Core.UI
{
    /// <summary>
    /// The game-side asset of an inventory item, matched to the server's item by clientID.
    /// </summary>
    public class InventoryItemAccessor : ScriptableObject
    {
        public string clientID;
        public string category;
        public bool isDefault;
    }
}
