/*
 * Keeps screen instances in a list used as a stack, with the last entry on top. A push hides the
 * current top, or with pushBehind slips the new screen in inactive just under it. A pop destroys
 * the top and reactivates the one below, and a replace destroys the top before pushing.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Stack of screen prefabs instantiated under the root canvas; only the top one is active.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private Canvas m_rootCanvas;
        private readonly List<GameObject> m_screens = new List<GameObject>();

        protected override void Init()
        {
        }

        public void SetRootCanvas(Canvas canvas)
        {
            m_rootCanvas = canvas;
        }

        public Transform GetRoot()
        {
            // Falls back to the first Canvas found; with none, the parent is null and screens go
            // to the scene root.
            if (m_rootCanvas == null) m_rootCanvas = FindObjectOfType<Canvas>();
            return m_rootCanvas != null ? m_rootCanvas.transform : null;
        }

        /// <summary>
        /// pushBehind puts the new screen, inactive, just below the current top.
        /// </summary>
        public Screen PushScreen(string path, bool pushBehind)
        {
            GameObject top = m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
            bool behind = pushBehind && top != null;
            if (top != null && !behind) top.SetActive(false);
            GameObject screen = Instantiate(Resources.Load<GameObject>(path), GetRoot(), false);
            // E.g. "Prefabs/Screens/Game" names the instance "Game"; with no slash LastIndexOf
            // gives -1 and the whole path is kept.
            screen.name = path.Substring(path.LastIndexOf('/') + 1);
            if (behind) screen.SetActive(false);
            // Count - 1 is the old top's slot, so the old top stays last.
            m_screens.Insert(behind ? m_screens.Count - 1 : m_screens.Count, screen);
            return screen.GetComponent<Screen>();
        }

        public Screen ReplaceScreen(string path, bool pushBehind)
        {
            RemoveTop();
            return PushScreen(path, pushBehind);
        }

        public void PopScreen()
        {
            RemoveTop();
            if (m_screens.Count > 0) m_screens[m_screens.Count - 1].SetActive(true);
        }

        private void RemoveTop()
        {
            if (m_screens.Count == 0) return;
            Destroy(m_screens[m_screens.Count - 1]);
            m_screens.RemoveAt(m_screens.Count - 1);
        }
    }
}
