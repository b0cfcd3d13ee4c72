using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Records which menu screen the player is on.
    /// </summary>
    public class MenuObserver : MonoSingleton<MenuObserver>
    {
        public string CurrentScreen { get; private set; }

        protected override void Init()
        {
        }

        public void SetCurrentScreen(string screenID)
        {
            CurrentScreen = screenID;
            Debug.Log("[Menu] current screen " + screenID);
        }
    }
}
