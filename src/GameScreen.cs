/*
 * Drives the race screen from game events: it subscribes to them in Awake and unsubscribes in
 * OnDestroy. Update rewrites the lap label only when the track index changes. While the crash
 * popup is up, Update also re-derives which popup objects show from the popup animator's current
 * state. A win grants the level and session XP, sends a game_over analytics event and shows the
 * win panel. The Next and level-select handlers request an interstitial before moving on. The two
 * static flags ride into the next game_over event and are cleared once it is sent.
 */
using System;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race screen: lap, pause, the crash popup and the win panel; game-over analytics and the
/// in-game interstitial.
/// </summary>
public class GameScreen : UI.Screen
{
    [SerializeField] private Text m_lapText;
    [SerializeField] private GameObject m_pauseButton;
    [SerializeField] private GameObject m_pausePanel;
    [SerializeField] private LevelFailedWidget m_levelFailedWidget;
    [SerializeField] private NoAdsSlideButton m_noAdsButton;
    [SerializeField] private XPBar m_xpBar;
    // The objects that the crash popup's clips show or hide.
    [SerializeField] private GameObject m_videoContainers;
    [SerializeField] private GameObject m_failButtons;
    [SerializeField] private GameObject m_noThanksButton;
    [SerializeField] private GameObject m_winPanel;
    [SerializeField] private Text m_winXPText;
    [SerializeField] private GameObject m_nextButton;

    /// <summary>
    /// Static, so they outlive this screen instance between a game's last chance or skip and its
    /// game_over event.
    /// </summary>
    private static bool s_lastChanceUsed;
    private static bool s_skipLevelUsed;
    /// <summary>
    /// Starts at -1 so the first Update with a level writes the lap label, unless the track index
    /// is itself -1.
    /// </summary>
    private int m_lap = -1;
    private Animator m_failAnimator;

    protected override void Awake()
    {
        base.Awake();
        m_failAnimator = m_levelFailedWidget.GetComponent<Animator>();
        GameEvents.NewGameStarted += HandleNewGameStarted;
        GameEvents.CarCrashed += HandleCarCrashed;
        GameEvents.LevelWon += HandleLevelWon;
    }

    protected override void Start()
    {
        base.Start();
        // Hidden here, not in the prefab, so that the widget's Awake has seen the race start.
        HandleNewGameStarted();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.NewGameStarted -= HandleNewGameStarted;
        GameEvents.CarCrashed -= HandleCarCrashed;
        GameEvents.LevelWon -= HandleLevelWon;
    }

    protected override void Update()
    {
        base.Update();
        Level level = LevelManager.Instance.GetLevel();
        // Only a change of track index rebuilds the string; e.g. index 2 with 3 tracks gives "Lap
        // 2/3".
        if (level != null && level.GetTrackIndex() != m_lap)
        {
            m_lap = level.GetTrackIndex();
            m_lapText.text = "Lap " + m_lap + "/" + LevelManager.Instance.GetTrackCount();
        }
        // Re-applied each frame because the popup animator can change state after the crash, and
        // the shown objects must follow it.
        if (m_levelFailedWidget.gameObject.activeSelf)
        {
            ApplyFailedLayout();
        }
    }

    private void HandleNewGameStarted()
    {
        m_lap = -1;
        m_levelFailedWidget.gameObject.SetActive(false);
        m_noAdsButton.gameObject.SetActive(false);
        m_winPanel.SetActive(false);
        m_pausePanel.SetActive(false);
        m_pauseButton.SetActive(true);
    }

    private void HandleCarCrashed()
    {
        int index = LevelManager.Instance.GetCurrentLevelIndex();
        SkidzSaveManager.IncreaseFailsPerLevel(index);
        m_pauseButton.SetActive(false);
        m_levelFailedWidget.gameObject.SetActive(true);
        // The popup gets the 1-based level number: index 0 shows "1".
        m_levelFailedWidget.Initialise((index + 1).ToString(), m_noAdsButton, m_xpBar);
        // Applied at once so the popup's objects match the animator before the next Update.
        ApplyFailedLayout();
    }

    /// <summary>
    /// What the clips did to the layout: the video only with the continue offer (intro A or B),
    /// no-thanks only in B before it is declined, retry and level select otherwise.
    /// </summary>
    private void ApplyFailedLayout()
    {
        AnimatorStateInfo state = m_failAnimator.GetCurrentAnimatorStateInfo(0);
        // E.g. in LevelLoseIntroA the video and fail buttons show, in LevelLoseIntroB the video
        // and no-thanks show, and in any other state only the fail buttons show.
        bool isLayoutB = state.IsName("LevelLoseIntroB");
        m_videoContainers.SetActive(isLayoutB || state.IsName("LevelLoseIntroA"));
        m_noThanksButton.SetActive(isLayoutB);
        m_failButtons.SetActive(!isLayoutB);
    }

    private void HandleLevelWon()
    {
        LevelManager lm = LevelManager.Instance;
        Core.XP.XPManager xpManager = Core.XP.XPManager.Instance;
        lm.SetCompletedLevelPreviously();
        // E.g. 50 XP for the level plus 20 earned this session grants 70, the figure the win text
        // shows; the session total is cleared afterwards so it is not granted again.
        int xp = lm.GetCurrentLevelXPEarned() + xpManager.GetXPAwardedThisSession();
        xpManager.GiveXP(xp);
        xpManager.ClearXPThisSession();
        Car.IncrementCarSpeed(true);
        // One flag both picks the analytics next value and shows or hides the Next button, so the
        // two agree.
        bool hasNext = !lm.IsNextLevelTheLast();
        SendGameOverEvent("won", "level_complete", hasNext ? "next" : "level_select");

        m_levelFailedWidget.gameObject.SetActive(false);
        m_pauseButton.SetActive(false);
        m_winXPText.text = string.Format(TextManager.Get("GameScreen.XPGained"), xp);
        m_nextButton.SetActive(hasNext);
        m_winPanel.SetActive(true);
    }

    public void OnNextPressed()
    {
        m_winPanel.SetActive(false);
        // The next level is set and started only after the interstitial closes, or at once if none
        // shows.
        ShowInGameInterstitial("you_win_next", () =>
        {
            LevelManager.Instance.SetCurrentLevel(LevelManager.Instance.GetCurrentLevelIndex() + 1);
            GameManager.Instance.StartGame();
        });
    }

    public void OnLevelSelectPressed()
    {
        // With no callback the screen is replaced straight away, without waiting for the
        // interstitial to close.
        ShowInGameInterstitial("you_win_home", null);
        SkidzScreenManager.ReplaceScreen(SkidzScreenManager.Screen.LEVEL_SELECT_SCREEN);
    }

    public void OnPausePressed()
    {
        GameManager.Instance.Pause();
        m_pausePanel.SetActive(true);
    }

    public void OnResumePressed()
    {
        m_pausePanel.SetActive(false);
        GameManager.Instance.Resume();
    }

    /// <summary>
    /// Level is sent 1-based and lap as 0 when no level is loaded; both flags are reset after
    /// sending, so the next event reports only what was set since.
    /// </summary>
    public static void SendGameOverEvent(string result, string reason, string next)
    {
        LevelManager lm = LevelManager.Instance;
        Dispatcher.SendEvent("game_over", new Dispatcher.Param[] {
            new Dispatcher.Param { name = "result", value = result },
            new Dispatcher.Param { name = "reason", value = reason },
            new Dispatcher.Param { name = "next", value = next },
            new Dispatcher.Param { name = "level", value = lm.GetCurrentLevelIndex() + 1 },
            new Dispatcher.Param { name = "lap", value = lm.GetLevel() != null ? lm.GetCurrentLap() : 0 },
            new Dispatcher.Param { name = "last_chance_used", value = s_lastChanceUsed },
            new Dispatcher.Param { name = "skip_level_used", value = s_skipLevelUsed } });
        s_lastChanceUsed = false;
        s_skipLevelUsed = false;
    }

    /// <summary>
    /// The interstitial at this location if the settings' rules allow it; onDone runs after it
    /// closes, or at once when none shows.
    /// </summary>
    public static void ShowInGameInterstitial(string location, Action onDone)
    {
        Core.Ads.AdsManager.Instance.ShowInterstitial(location, shown =>
        {
            if (shown)
            {
                SkidzGameSettingsManager.SetInterstialTimeGame();
            }
            if (onDone != null)
            {
                onDone();
            }
        });
    }

    public static void SetAnalyticsLastChanceUsed()
    {
        s_lastChanceUsed = true;
    }

    public static void SetAnalyticsSkipLevelUsed(bool used)
    {
        s_skipLevelUsed = used;
    }
}
