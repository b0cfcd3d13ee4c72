using System;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// Base of popups, shown over the screens on the root canvas; its buttons call Close.
    /// </summary>
    public class PopupBase : BaseBehaviour
    {
        private Action m_onClosed;

        public static T ShowPopup<T>(string prefabPath, Action onClosed) where T : PopupBase
        {
            GameObject popup = Instantiate(Resources.Load<GameObject>(prefabPath), global::UI.ScreenManager.Instance.GetRoot(), false);
            popup.name = prefabPath.Substring(prefabPath.LastIndexOf('/') + 1);
            T component = popup.GetComponent<T>();
            component.m_onClosed = onClosed;
            return component;
        }

        public void Close()
        {
            Destroy(gameObject);
            if (m_onClosed != null) m_onClosed();
        }
    }
}
