/*
 * Shows a button that either offers a rewarded video to unlock the racing-line helper or, once
 * that video has been watched, switches the helper on and off. On each new game, and once in
 * Awake, it reads LevelManager to pick the mode. In video mode it appears only with internet,
 * enough fails on the current level and an ad that can be offered; otherwise it plays the hidden
 * animation. When a race starts, a visible button is disabled and slid out. Pressing it either
 * flips the helper with a switch animation or requests an ad, and a Finished ad turns the button
 * into the toggle in its on state.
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

public class ShowTrackHelperButton : BaseBehaviour
{
    /// <summary>
    /// SlideIn, SlideOut and Hidden are played on the whole button's m_uiAnimator, while the
    /// RaceLineSwitch states are played on the m_toggle animator.
    /// </summary>
    private const String ANIM_RACINGLINESLIDEIN = "RacingLineSlideIn";
    private const String ANIM_RACINGLINESLIDEOUT = "RacingLineSlideOut";
    private const String ANIM_HIDDEN = "Hidden";
    private const String ANIM_RACELINESWITCHONTOOFF = "RaceLineSwitchOnToOff";
    private const String ANIM_RACELINESWITCHONSTATE = "RaceLineSwitchOnState";
    private const String ANIM_RACELINESWITCHOFFTOON = "RaceLineSwitchOffToOn";
    private const String ANIM_RACELINESWITCHOFFSTATE = "RaceLineSwitchOffState";

    /// <summary>
    /// The same location key is passed to both CanShowUserRequestedAd and ShowUserRequestedAd, so
    /// the availability check and the request refer to the same placement.
    /// </summary>
    private const String AD_LOCATION = "ShowTrackHelperButton";

    [SerializeField]
    private GameObject m_watchForVideo;

    [SerializeField]
    private UIAnimator m_toggle;

    /// <summary>
    /// Both stay null until Awake: the button comes from the children and the animator from this
    /// GameObject.
    /// </summary>
    private Button m_button = null;
    private UIAnimator m_uiAnimator = null;

    /// <summary>
    /// Set by Show and cleared when hidden, so HandleRaceStarted only slides out a button that
    /// actually slid in.
    /// </summary>
    private bool m_visible = false;

    protected override void Awake()
    {
        base.Awake();

        m_uiAnimator = GetComponent<UIAnimator>();
        m_button = GetComponentInChildren<Button>();

        GameEvents.NewGameStarted += HandleNewGameStarted;
        GameEvents.RaceStarted += HandleRaceStarted;

        // Called once directly, so the button gets its mode and visibility without waiting for the
        // first NewGameStarted event.
        HandleNewGameStarted();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The events are reached through the GameEvents type and can outlive this component, so
        // removing the handlers stops them running on a destroyed object.
        GameEvents.NewGameStarted -= HandleNewGameStarted;
        GameEvents.RaceStarted -= HandleRaceStarted;
    }

    private void HandleRaceStarted()
    {
        if (m_visible)
        {
            // Disabled before the slide-out so it can't be pressed while leaving the screen.
            m_button.interactable = false;
            m_uiAnimator.PlayAnimation(ANIM_RACINGLINESLIDEOUT);
        }
    }

    private void HandleNewGameStarted()
    {
        //Setup ui to be a toggle
        if (LevelManager.Instance.IsVideoForHelperWatched())
        {
            Show();
            SetupAsToggle();
            Boolean isActivated = LevelManager.Instance.IsHelperActive();
            // Runs after SetupAsToggle has activated the toggle, and plays the static on or off
            // state rather than a transition.
            SetupActivatedHelper(isActivated);
        }
        //Setup ui as a video to unlock the helper
        else
        {
            bool isNoInternet = (Application.internetReachability == NetworkReachability.NotReachable);
            Boolean canOffer = AdsManager.Instance.CanShowUserRequestedAd(AD_LOCATION);
            SkidzGameSettings gameSettings = SkidzGameSettingsManager.Instance.GetGameSettings();
            int currentLevelIndex = LevelManager.Instance.GetCurrentLevelIndex();
            int numberOfFails = SkidzSaveManager.GetFailsPerLevel(currentLevelIndex);

            // Every condition must hold. For example, if numberFailsBeforeRaceHelper is 3, a level
            // with 2 fails stays hidden, and one with 3 fails shows the video offer.
            if (isNoInternet == false
                    && numberOfFails >= gameSettings.numberFailsBeforeRaceHelper
                    && canOffer == true)
            {
                SetupAsVideo();
                Show();
            }
            //Dont show it
            else
            {
                // Clearing m_visible means the next race start plays no slide-out.
                m_visible = false;
                m_uiAnimator.PlayAnimation(ANIM_HIDDEN);
            }
        }
    }

    private void SetupAsVideo()
    {
        m_toggle.gameObject.SetActive(false);
        m_watchForVideo.SetActive(true);
    }

    private void SetupAsToggle()
    {
        m_toggle.gameObject.SetActive(true);
        m_watchForVideo.SetActive(false);
    }

    private void SetupActivatedHelper(Boolean active)
    {
        if (active == true)
        {
            m_toggle.PlayAnimation(ANIM_RACELINESWITCHONSTATE);
        }
        else
        {
            m_toggle.PlayAnimation(ANIM_RACELINESWITCHOFFSTATE);
        }
    }

    /// <summary>
    /// Show does not choose the mode; callers set up the toggle or the video view themselves.
    /// </summary>
    private void Show()
    {
        m_button.interactable = true;
        m_uiAnimator.PlayAnimation(ANIM_RACINGLINESLIDEIN);
        m_visible = true;
    }

    //This gets called by the button
    public void OnPressedButton()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE);

        bool isNoInternet = (Application.internetReachability == NetworkReachability.NotReachable);
        // The toggle is local; only the video needs a connection.
        if (isNoInternet == true && LevelManager.Instance.IsVideoForHelperWatched() == false)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
        else
        {
            //Toggle
            if (LevelManager.Instance.IsVideoForHelperWatched() == true)
            {
                // The state is read before it is flipped, so a true value here means the helper
                // has just been turned off and the on-to-off transition plays.
                Boolean helperActive = LevelManager.Instance.IsHelperActive();
                LevelManager.Instance.ActivateHelper(!helperActive);

                if (helperActive == true)
                {
                    m_toggle.PlayAnimation(ANIM_RACELINESWITCHONTOOFF);
                }
                else
                {
                    m_toggle.PlayAnimation(ANIM_RACELINESWITCHOFFTOON);
                }
            }
            //Video for helper
            else
            {
                // Only a Finished result grants the helper: it activates the helper and turns the
                // button into the toggle in its on state, without playing a slide animation.
                AdsManager.Instance.ShowUserRequestedAd((result) =>
                {
                    switch (result)
                    {
                        case AdsManager.VideoResult.Finished:
                            LevelManager.Instance.ActivateHelper(true);
                            SetupAsToggle();
                            SetupActivatedHelper(true);
                            break;
                        case AdsManager.VideoResult.Failed:
                            // An ordinary failure is ignored, and the button stays as the video
                            // offer.
                            break;
                        case AdsManager.VideoResult.FailedNoInternet:
                            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                            break;
                        default:
                            // Any other result is only logged.
                            Debugger.Log("ShowUserRequestedAd " + result.ToString());
                            break;
                    }
                }, AD_LOCATION);
            }
        }
    }
}
