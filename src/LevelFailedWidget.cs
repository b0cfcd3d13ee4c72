/*
 * Runs the crash popup. Initialise fills the level and XP labels, picks one of three intro
 * animations and decides whether to offer a rewarded-video last chance; the button handlers then
 * continue the race, retry, or leave for level select. The race start timestamp from
 * GameEvents.RaceStarted, the first-crash flag and the single video button instance persist across
 * crashes on the same widget. The intro animation's event calls AnimEventIntroIn, which grants the
 * session XP; leaving or retrying then clears that session XP and lets the XP bar finish before
 * the interstitial.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.Analytics;
using SkidzServerObjects;
using Kanga.Market;
using UnityEngine;
using UnityEngine.UI;

public class LevelFailedWidget : BaseBehaviour
{
    [SerializeField] private Text m_levelText;
    [SerializeField] private Text m_xpGainedText;
    [SerializeField] private UI.UIAnimator m_animator;
    [SerializeField] private Transform m_videoContainerA;
    [SerializeField] private Transform m_videoContainerB;
    [SerializeField] private WatchVideoTimeSensitive m_watchVideoSenstiveButtonModel;
    
    private NoAdsSlideButton m_noAdsButton;

    /// <summary>
    /// Epoch milliseconds of the last RaceStarted event; it stays 0 until one arrives, which makes
    /// RacedEnoughTime true for any threshold up to the current epoch time.
    /// </summary>
    private long m_raceStartedTimeStamp;
    private int m_xpToGive;

    private const string ANIM_DOUBLE_XP = "XPDoublerRollOverLoop";

    #region Animations

    private const string ANIM_LEVELLOSEINTROA = "LevelLoseIntroA";
    private const string ANIM_LEVELLOSEINTROB = "LevelLoseIntroB";
    private const string ANIM_LEVELLOSEINTROBPT2 = "LevelLoseIntroBpt2";
    private const string ANIM_LEVELLOSEINTROAWITHNORESTART = "LevelLoseIntroAWithNoRestart";

    #endregion

    private const string REWARD_AD_LOCATION = "LevelFailed";

    private WatchVideoTimeSensitive m_WatchVideoTimeSensitiveInstance;
    private bool m_buttonPressed;

    /// <summary>
    /// True until a last chance is offered; retry resets it, so each run gets one offer unless
    /// showLastChanceAlways is set.
    /// </summary>
    private bool m_firstCrash = true;

    private XPBar m_xpBar;

    protected override void Awake()
    {
        base.Awake();  
        // Subscribed in Awake and removed in OnDestroy, so the timestamp is tracked even while the
        // widget is inactive.
        GameEvents.RaceStarted += HandleRaceStarted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.RaceStarted -= HandleRaceStarted;
    }

    /// <summary>
    /// Session XP from XPManager, plus the current level's earned XP when includeXpEarned is true;
    /// every call here passes false.
    /// </summary>
    private int GetXPGained(bool includeXpEarned)
    {
        int xpFromLevel = 0;
        if (includeXpEarned)
        {
            xpFromLevel = LevelManager.Instance.GetCurrentLevelXPEarned();
        }

        int xpFromSession = Core.XP.XPManager.Instance.GetXPAwardedThisSession();

        xpFromLevel += xpFromSession;
        return xpFromLevel;
    }

    public void AnimEventIntroIn()
    {
        GiveXP();
    }

    /// <summary>
    /// Only changes the label to twice m_xpToGive; no XP is granted here.
    /// </summary>
    private void OnDoubleXPSuccess()
    {
        int xp = m_xpToGive * 2;
        m_xpGainedText.text = string.Format(TextManager.Get("GameScreen.XPGained"), xp);
    }

    private void GiveXP()
    {
        int xp = GetXPGained(false);
        Core.XP.XPManager.Instance.GiveXP(xp);
    }

    public void Initialise(string levelName, NoAdsSlideButton noAdsButton,XPBar xpbar)
    {
        m_buttonPressed = false;
        m_xpBar = xpbar;
        m_noAdsButton = noAdsButton;
        m_levelText.text = string.Format(TextManager.Get("Generic.LevelNumber"), levelName);
        // Cached at crash time for the label and OnDoubleXPSuccess; at the level cap the label
        // shows 0, but m_xpToGive keeps the real figure.
        m_xpToGive = GetXPGained(false);
        if (m_xpGainedText != null)
        {
            if (!Core.XP.XPManager.Instance.HasUserHitLevelCap())
            {
                m_xpGainedText.text = string.Format(TextManager.Get("GameScreen.XPGained"), m_xpToGive);
            }
            else
            {
                m_xpGainedText.text = string.Format(TextManager.Get("GameScreen.XPGained"), 0);
            }
        }

        SkidzGameSettings settings = SkidzGameSettingsManager.Instance.GetGameSettings();
        long timeNeededToRace = settings.crashPopupMinRaceTimeForAds;
        int currentLap = LevelManager.Instance.GetCurrentLap();
       
        bool showLastChance = settings.showLastChanceAlways;
        bool canShowAd = Core.Ads.AdsManager.Instance.CanShowUserRequestedAd(REWARD_AD_LOCATION);

        // All four must hold: this is the first crash in the run or the always setting is on, the
        // elapsed race time is at least crashPopupMinRaceTimeForAds in milliseconds, the car is
        // past the first lap, and a rewarded ad is available. Otherwise the no-restart intro still
        // places the video button in container A.
        if ((m_firstCrash || showLastChance) && RacedEnoughTime(timeNeededToRace) && currentLap > 1 && canShowAd)
        {
            m_firstCrash = false;
            
            // Case-insensitive, so "a" or "A" selects group A; any other value selects group B.
            bool isAGroup = settings.crashPopupType.ToUpper() == "A";
            if (isAGroup)
            {
                m_animator.PlayAnimation(ANIM_LEVELLOSEINTROA);
                ShowNoAds();
            }
            else
            {
                m_animator.PlayAnimation(ANIM_LEVELLOSEINTROB);
            }
            // Only group B gets the animation callback that leads into OnPressedNoThanksPressed.
            GenerateWatchVideo(isAGroup);
            
        }
        else
        {
            m_animator.PlayAnimation(ANIM_LEVELLOSEINTROAWITHNORESTART);
            GenerateWatchVideo(true);
            ShowNoAds();
        }
    }

    private void HandleRaceStarted()
    {
        m_raceStartedTimeStamp = Core.Utils.Date.GetEpochTimeMills();
    }

    private void GenerateWatchVideo(bool AGroup)
    {
        Transform parent = AGroup ? m_videoContainerA : m_videoContainerB;

        // The button is built once; a later call keeps the existing button with its parent and
        // callbacks until OnPressedNoThanksPressed destroys it, after which Unity's null check
        // lets a new one be made.
        if (m_WatchVideoTimeSensitiveInstance == null)
        {
            m_WatchVideoTimeSensitiveInstance = Instantiate(m_watchVideoSenstiveButtonModel, parent);
            m_WatchVideoTimeSensitiveInstance.SetAdCallback(ContinueLevelInLastPosition, REWARD_AD_LOCATION);

            if (!AGroup)
            {
                m_WatchVideoTimeSensitiveInstance.SetAnimCallback(OnPressedNoThanksPressed);
            }
        }
    }

    private void OnTimerButtonFinished()
    {
        OnPressedNoThanksPressed();
    }

    private bool RacedEnoughTime(long minRaceTime)
    {
        long currentTime = Date.GetEpochTimeMills();
        // Example: race started at 1,000,000 ms, now 1,012,000 ms, threshold 10,000: elapsed
        // 12,000 passes.
        return (currentTime - m_raceStartedTimeStamp) >= minRaceTime;
    }

    private void ShowNoAds()
    {
        if (!ProductManager.Instance.HasPurchasedNoAds())
        {
            m_noAdsButton.gameObject.SetActive(true);
            m_noAdsButton.Show();
        }
    }

    private void HideNoAds()
    {
        // Hide is sent only to a button that is active and enabled, so a button that was never
        // shown stays untouched.
        if (m_noAdsButton.isActiveAndEnabled)
        {
            m_noAdsButton.Hide();
        }
    }

    public void OnPressedNoThanksPressed()
    {
        if( m_WatchVideoTimeSensitiveInstance != null )
        {
            // Destroying the video button ends the offer; Unity then treats the reference as null,
            // so GenerateWatchVideo can build a fresh one.
            Destroy( m_WatchVideoTimeSensitiveInstance.gameObject);
        }
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_BACK, AudioFlags.SOUND_FX);

        m_animator.PlayAnimation(ANIM_LEVELLOSEINTROBPT2);
        ShowNoAds();
    }

    public void OnLevelSelectPressed()
    {
        // Guards against double taps; only Initialise resets it.
        if (!m_buttonPressed)
        {
            m_buttonPressed = true;
            Car.IncrementCarSpeed(false);
            GameScreen.SendGameOverEvent("failed", "game_over", "home");
            AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioFlags.SOUND_FX);

            // GiveXP granted the session XP during the intro; it is cleared here before the player
            // leaves the level.
            Core.XP.XPManager.Instance.ClearXPThisSession();

            HideNoAds();

            // The screen change waits for the XP bar's callback, so the bar is interrupted first
            // and the interstitial and level select come after it.
            m_xpBar.InterruptBar(()=> 
            {
                GameScreen.ShowInGameInterstitial("you_crashed_home", null);
                SkidzScreenManager.ReplaceScreen(SkidzScreenManager.Screen.LEVEL_SELECT_SCREEN);
            }, true);
        }
    }

    /// <summary>
    /// Reward callback of the video button: hides the popup and resumes from the current track
    /// instead of restarting, leaving m_buttonPressed unchanged.
    /// </summary>
    public void ContinueLevelInLastPosition()
    {
        Car.IncrementCarSpeed(false);
        GameScreen.SetAnalyticsLastChanceUsed();
        HideNoAds();
        gameObject.SetActive(false);
        LevelManager.Instance.ContinueFromCurrentTrack();
        GameEvents.SendNewGameStartedEvent();
    }

    public void OnLevelRetryPressed()
    {
        if (!m_buttonPressed)
        {
            m_buttonPressed = true;
            Car.IncrementCarSpeed(false);
            GameScreen.SendGameOverEvent("failed", "game_over", "retry");
            AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioFlags.SOUND_FX);

            Core.XP.XPManager.Instance.ClearXPThisSession();

            HideNoAds();
            // Re-arms the last-chance offer for the restarted run.
            m_firstCrash = true;

            m_xpBar.InterruptBar(()=> 
            {
                gameObject.SetActive(false);
                // The widget hides at once; the restart happens only in RetryAfterAdsAction, which
                // the interstitial call receives as its completion action.
                GameScreen.ShowInGameInterstitial("you_crashed_restart", RetryAfterAdsAction);
            }, true);
        }
    }

    private void RetryAfterAdsAction()
    {
        GameManager.Instance.Restart();
    }

}
