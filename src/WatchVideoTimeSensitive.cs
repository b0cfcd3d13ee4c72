using System;
using Core.Ads;
using Core.Utils;
using UnityEngine;

/// <summary>
/// A rewarded-video button with a countdown: the finished video calls the ad callback, the end of
/// the countdown the animation callback.
/// </summary>
public class WatchVideoTimeSensitive : BaseBehaviour
{
    private const string ANIM_COUNTDOWN = "Countdown";

    [SerializeField] private Animator m_animator;

    private Action m_onRewarded;
    private Action m_onAnimDone;
    private string m_location;

    // The countdown runs each time the popup shows the button.
    protected override void OnEnable()
    {
        base.OnEnable();
        m_animator.Play(ANIM_COUNTDOWN);
        float time = SkidzGameSettingsManager.Instance.GetGameSettings().oneLastChanceButtonTime;
        Invoke("CountdownEnded", time > 0 ? time : m_animator.GetCurrentAnimatorStateInfo(0).length);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        CancelInvoke("CountdownEnded");
    }

    public void SetAdCallback(Action onRewarded, string location)
    {
        m_onRewarded = onRewarded;
        m_location = location;
    }

    public void SetAnimCallback(Action onDone)
    {
        m_onAnimDone = onDone;
    }

    private void CountdownEnded()
    {
        if (m_onAnimDone != null)
        {
            m_onAnimDone();
        }
    }

    //Gets called by the button
    public void OnPressed()
    {
        CancelInvoke("CountdownEnded");
        AdsManager.Instance.ShowUserRequestedAd(result =>
        {
            if (result == AdsManager.VideoResult.Finished && m_onRewarded != null)
            {
                m_onRewarded();
            }
            else if (result == AdsManager.VideoResult.FailedNoInternet)
            {
                PopupBase.ShowPopup<UI.PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
            }
        }, m_location);
    }
}
