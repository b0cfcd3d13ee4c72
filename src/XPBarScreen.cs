using Core.Analytics;
using UI;
using UnityEngine;

/// <summary>
/// A screen that carries the XP bar; sends its screen event on Start.
/// </summary>
public class XPBarScreen : UI.Screen
{
    [SerializeField] protected XPBar m_XPBarGO;
    [SerializeField] protected UIAnimator m_uiAnimator;

    protected override void Start()
    {
        base.Start();
        SendScreenEvent();
    }

    /// <summary>
    /// animated plays the screen's "HideXPBar" clip first.
    /// </summary>
    public void HideXPBar(bool animated)
    {
        if (m_XPBarGO == null) return;
        if (animated) m_uiAnimator.PlayAnimation("HideXPBar", () => m_XPBarGO.gameObject.SetActive(false));
        else m_XPBarGO.gameObject.SetActive(false);
    }

    /// <summary>
    /// The screen's name, which ScreenManager sets from its prefab path.
    /// </summary>
    public string GetScreenID()
    {
        return name;
    }

    public virtual void SendScreenEvent()
    {
        Dispatcher.SendEvent("screen_shown", new[] { new Dispatcher.Param { name = "screen", value = GetScreenID() } });
    }

    public virtual void OnBackPressed()
    {
    }
}
