/*
 * Offers a rewarded video that skips the current level. The button tries to appear at the top on
 * each new game and at the bottom after a car crash. Both attempts need internet, a current level
 * index at or above the max unlocked level, enough fails on that level and an ad that can be
 * offered. m_topPosition keeps the variant it slid in with, so race start and a skip slide out the
 * matching one. A Finished ad hides the race line button, flags analytics, wins the race through
 * LevelManager and slides the button out.
 */
using System;
using Core.Ads;
using Core.Audio;
using Core.Debugging;
using Core.Utils;
using SkidzServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class SkipLevelButton : BaseBehaviour
{
    /// <summary>
    /// The plain animations are for the top position and the B animations for the bottom one.
    /// </summary>
    private const String ANIM_SLIDEIN = "SlideIn";
    private const String ANIM_SLIDEOUT = "SlideOut";
    private const String ANIM_HIDDEN = "Hidden";
    private const String ANIM_SLIDEINB = "SlideInB";
    private const String ANIM_SLIDEOUTB = "SlideOutB";

    private const String AD_LOCATION = "SkipLevel";

    [SerializeField]
    private GameObject m_showRaceLineButton;

    private Button m_button = null;
    private UIAnimator m_uiAnimator = null;

    private bool m_visible = false;
    /// <summary>
    /// Changed only when the button is shown, and read to pick the matching slide-out.
    /// </summary>
    private bool m_topPosition = true;

    protected override void Awake()
    {
        base.Awake();

        m_uiAnimator = GetComponent<UIAnimator>();
        m_button = GetComponentInChildren<Button>();

        GameEvents.NewGameStarted += HandleNewGameStarted;
        GameEvents.RaceStarted += HandleRaceStarted;
        GameEvents.CarCrashed += HandleCarCrashed;

        // Evaluated once directly, at the top position, so the initial state is set in Awake.
        HandleNewGameStarted();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.NewGameStarted -= HandleNewGameStarted;
        GameEvents.RaceStarted -= HandleRaceStarted;
        GameEvents.CarCrashed -= HandleCarCrashed;
    }

    private void TryRemoveButton(Boolean topPosition)
    {
        // Nothing happens unless the button is visible, so a hidden button never plays a
        // slide-out.
        if (m_visible == true)
        {
            m_button.interactable = false;

            if (topPosition == true)
            {
                m_uiAnimator.PlayAnimation(ANIM_SLIDEOUT);
            }
            else
            {
                m_uiAnimator.PlayAnimation(ANIM_SLIDEOUTB);
            }
        }
    }

    private void TryShowButton(Boolean topPosition)
    {
        bool isNoInternet = (Application.internetReachability == NetworkReachability.NotReachable);
        Boolean canOffer = AdsManager.Instance.CanShowUserRequestedAd(AD_LOCATION);
        int currentLevelIndex = LevelManager.Instance.GetCurrentLevelIndex();
        int numberOfFails = SkidzSaveManager.GetFailsPerLevel(currentLevelIndex);

        int maxLevel = SkidzSaveManager.GetMaxLevelUnlocked();
        SkidzGameSettings gameSettings = SkidzGameSettingsManager.Instance.GetGameSettings();

        // For example, with max unlocked level 4 and numberFailsBeforeSkip 5, level index 4 with 5
        // fails shows the button, while index 3 stays hidden whatever its fail count.
        if (isNoInternet == false
                && currentLevelIndex >= maxLevel
                && numberOfFails >= gameSettings.numberFailsBeforeSkip
                && canOffer == true)
        {
            m_button.interactable = true;

            if (topPosition == true)
            {
                m_uiAnimator.PlayAnimation(ANIM_SLIDEIN);
            }
            else
            {
                m_uiAnimator.PlayAnimation(ANIM_SLIDEINB);
            }

            m_visible = true;
            m_topPosition = topPosition;
        }
        else
        {
            // A failed check also plays Hidden, including on a crash.
            m_visible = false;
            m_uiAnimator.PlayAnimation(ANIM_HIDDEN);
        }
    }

    private void HandleRaceStarted()
    {
        // Slides out the variant matching the position it slid in at.
        TryRemoveButton(m_topPosition);
    }

    private void HandleNewGameStarted()
    {
        TryShowButton(true);
    }

    private void HandleCarCrashed()
    {
        // A crash runs the same checks again but uses the bottom slide-in variant.
        TryShowButton(false);
    }

    //This gets called by the button
    public void OnPressedButton()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE);

        bool isNoInternet = (Application.internetReachability == NetworkReachability.NotReachable);
        // The internet check here covers every press, because this button always leads to a video.
        if (isNoInternet == true)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
        else
        {
            AdsManager.Instance.ShowUserRequestedAd((result) =>
            {
                switch (result)
                {
                    case AdsManager.VideoResult.Finished:
                        // Only a Finished video skips the level; Failed is ignored and other
                        // results are only logged.
                        SkipLevel();
                        break;
                    case AdsManager.VideoResult.Failed:
                        break;
                    case AdsManager.VideoResult.FailedNoInternet:
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                        break;
                    default:
                        Debugger.Log("ShowUserRequestedAd " + result.ToString());
                        break;
                }
            }, AD_LOCATION);
        }
    }

    private void SkipLevel()
    {
        //Hide helpful line in case its showed
        if (m_showRaceLineButton != null)
        {
            m_showRaceLineButton.SetActive(false);
        }

        GameScreen.SetAnalyticsSkipLevelUsed(true);
        // The skip is completed by winning the race through LevelManager, after the analytics flag
        // is set.
        LevelManager.Instance.WinRace();

        m_button.interactable = false;
        // Slides out with the same variant that was used to slide in.
        m_uiAnimator.PlayAnimation(m_topPosition ? ANIM_SLIDEOUT : ANIM_SLIDEOUTB);
    }
}
