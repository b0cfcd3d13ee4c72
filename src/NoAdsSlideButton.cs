using Core.Analytics;
using Core.Utils;
using Kanga.Market;
using UI;
using UnityEngine;

/// <summary>
/// Slide-in button of the crash popup that leads to the no-ads purchase.
/// </summary>
public class NoAdsSlideButton : BaseBehaviour
{
    private const string ANIM_SLIDEIN = "SlideIn";
    private const string ANIM_SLIDEOUT = "SlideOut";

    private UIAnimator m_animator;

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<UIAnimator>();
    }

    public void Show()
    {
        m_animator.PlayAnimation(ANIM_SLIDEIN);
    }

    public void Hide()
    {
        m_animator.PlayAnimation(ANIM_SLIDEOUT, () => gameObject.SetActive(false));
    }

    //Gets called by the button
    public void OnPressed()
    {
        Dispatcher.SendEvent("no_ads_pressed");
        ProductManager.Instance.PurchaseNoAds(bought =>
        {
            if (bought)
            {
                Hide();
            }
        });
    }
}
