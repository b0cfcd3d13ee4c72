using System;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the XP level and fills towards the progress to the next one; InterruptBar ends the fill.
/// </summary>
public class XPBar : BaseBehaviour
{
    [SerializeField] private Text m_levelText;
    [SerializeField] private Text m_xpText;
    [SerializeField] private Image m_fill;
    [SerializeField] private GameObject m_toolTip;

    private const float FILL_PER_SECOND = 0.5f;

    private float m_shown;

    protected override void OnEnable()
    {
        base.OnEnable();
        InterruptBar(null, true);
    }

    protected override void Update()
    {
        base.Update();
        // A new level restarts the fill from its lower progress.
        float target = XPManager.Instance.GetLevelProgress();
        m_shown = target < m_shown ? target : Mathf.Min(target, m_shown + FILL_PER_SECOND * Time.deltaTime);
        Refresh();
    }

    private void Refresh()
    {
        m_levelText.text = "Lv " + XPManager.Instance.GetLevel();
        m_xpText.text = XPManager.Instance.GetXP() + " XP";
        m_fill.fillAmount = m_shown;
    }

    public void ShowToolTip()
    {
        m_toolTip.SetActive(true);
        CancelInvoke("HideToolTip");
        Invoke("HideToolTip", 3f);
    }

    private void HideToolTip()
    {
        m_toolTip.SetActive(false);
    }

    /// <summary>
    /// Stops the fill, at the current progress if snapToEnd, and calls onDone.
    /// </summary>
    public void InterruptBar(Action onDone, bool snapToEnd)
    {
        if (snapToEnd) m_shown = XPManager.Instance.GetLevelProgress();
        Refresh();
        if (onDone != null) onDone();
    }
}
