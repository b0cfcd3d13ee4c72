// Stand-in for the Facebook SDK: initialisation and the app-activation event, logged.
using System;
using UnityEngine;
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] Init");
            onInitComplete?.Invoke();
        }
        public static void ActivateApp() => Debug.Log("[Facebook] ActivateApp");
    }
}
