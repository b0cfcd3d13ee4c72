/*
 * Shows levels as a table of block title rows and level rows, feeding TableView through the
 * ITableViewDataSource methods from layout counts worked out in Start. Each block is one title row
 * followed by RowsPerBlock rows of LevelsPerRow levels, and the visual configurations repeat by
 * block. On entry the screen either jumps, one frame later, to the title of the block that holds
 * the highest unlocked level, or plays the championship fanfare. The fanfare starts on the
 * previous block and scrolls to the new one once the animation ends. The last fanfare level is
 * saved, so the fanfare plays once for each championship end.
 */
using System.Collections;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Notifications;
using Core.Utils;
using Tacticsoft;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Core.Analytics;

public class LevelSelectScreen : XPBarScreen, ITableViewDataSource
{
    [SerializeField] private LevelMetaCell m_cellPrefab;
    [SerializeField] private TableView m_tableView;
    [SerializeField] private LevelBlockConfig m_cellConfig;

    [SerializeField] private Text m_championshipAnimationText;
    [SerializeField] private Image m_championshipBackground;
    [SerializeField] private Image m_championshipCupBackground;

    private const string ANIM_CHAMPCOMPLETE = "ChampComplete";
    private const string ANIM_DEFAULT = "Default";

    private const float FANFARE_SCROLL_TIME = 0.8f;

    private int m_nRows;

    /// <summary>
    /// Static and also saved under last_championship_fanfare; Awake reloads it from save each time
    /// the screen is built.
    /// </summary>
    private static int s_lastFanfareAnimation = 0;

    private const float TITLE_HEIGHT = 210f;

    private float m_newScroll;
    
    protected override void Awake()
    {
        base.Awake();
        m_tableView.dataSource = this;
        s_lastFanfareAnimation = SaveDataManager.GetInt("last_championship_fanfare", 0);
    }

    protected override void Start()
    {
        base.Start();
        m_XPBarGO.ShowToolTip();

        int levelCount = LevelManager.Instance.GetLevelCount();
        // Pads to at least one full block, so a short level list still shows a complete first
        // block.
        if (levelCount < m_cellConfig.LevelsPerRow * m_cellConfig.RowsPerBlock)
        {
            levelCount = m_cellConfig.LevelsPerRow * m_cellConfig.RowsPerBlock;
        }
        // Counts level rows as ceil(levelCount / LevelsPerRow). Example with 5 per row, 4 rows per
        // block and 42 levels: 9 level rows plus ceil(9 / 4) = 3 titles gives 12 table rows.
        int numBlocks = (levelCount + m_cellConfig.LevelsPerRow - 1)/m_cellConfig.LevelsPerRow;
        m_nRows = numBlocks + ((numBlocks + m_cellConfig.RowsPerBlock - 1) / m_cellConfig.RowsPerBlock); //number of titles
        m_tableView.ReloadData();

        GeneralEvents.SystemBackPressed += OnBackPressed;

        if (CheckIfFancyUnlockAnimationNeeded())
        {
            FancyUnlockAnimation();
        }
        else
        {
            // The scroll waits a frame after ReloadData; MenuObserver is told at once here, but in
            // the fanfare branch only after the animation.
            StartCoroutine(OneFrameDelayedScroll());
            MenuObserver.Instance.SetCurrentScreen(GetScreenID());
        }
    }

    /// <summary>
    /// Empty override, so this screen sends nothing through SendScreenEvent.
    /// </summary>
    public override void SendScreenEvent()
    {
        
    }

    private IEnumerator OneFrameDelayedScroll()
    {
        yield return null;
        ScrollToUnlockedLevel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GeneralEvents.SystemBackPressed -= OnBackPressed;
    }

    public void OnCostumizationPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_POSITIVE, AudioFlags.SOUND_FX);
        SkidzScreenManager.PushScreen(SkidzScreenManager.Screen.CUSTOMIZATION_SCREEN);
    }

    public override void OnBackPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.BUTTON_BACK, AudioFlags.SOUND_FX);
        SkidzScreenManager.ReplaceScreen(SkidzScreenManager.Screen.HOME_SCREEN);        
    }

    #region Tableview Delegate

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return m_nRows;
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // Every (RowsPerBlock + 1)th row, starting at row 0, is a title; with 4 rows per block,
        // rows 0, 5 and 10 use TITLE_HEIGHT.
        int modRow = m_cellConfig.RowsPerBlock + 1;
        if (row % modRow == 0)
        {
            return TITLE_HEIGHT;
        }

        return ((RectTransform) m_cellPrefab.transform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        // Reuses a recycled cell when TableView has one; otherwise the prefab is instantiated.
        LevelMetaCell cell = tableView.GetReusableCell(m_cellPrefab.reuseIdentifier) as LevelMetaCell;
        if (cell == null)
        {
            cell = Instantiate(m_cellPrefab);
            cell.name = "LevelSelecMetaCell";
        }

        int modRow = m_cellConfig.RowsPerBlock + 1;
        int levelsPerRow = m_cellConfig.LevelsPerRow;
        int block = row/modRow;
        // Configurations repeat by block, so the array must not be empty.
        int configID = block % m_cellConfig.Configurations.Length;
        LevelBlockConfig.Config config = m_cellConfig.Configurations[configID];
        if (row % modRow == 0)
        {
            //Title
            int levelCount = m_cellConfig.RowsPerBlock * m_cellConfig.LevelsPerRow;
            // Title cells receive the full block size, even for a last block that is only partly
            // filled.
            cell.InitAsTitle(config, levelCount, block);
        }
        else
        {
            // Subtracts the title rows above this row. Example with 5 per row and 4 rows per
            // block: row 6 is in block 1, so 30 - 10 gives level 20, the first level of block 1.
            int firstLevel = row * levelsPerRow - levelsPerRow * (block + 1);
            cell.Init(firstLevel, levelsPerRow, config);
        }

        return cell;
    }

    #endregion

    #region Fancy Title Unlock

    private bool CheckIfFancyUnlockAnimationNeeded()
    {
        // Example: with 21 as the highest unlocked level, level 20 is checked against
        // IsLevelEndOfChampionShip.
        int levelUnlocked = SkidzSaveManager.GetMaxLevelUnlocked()-1; //first level is technically already unlocked, we don't want to trigger for level 1
        // Comparing with the stored value keeps the fanfare from replaying on later visits for the
        // same championship end.
        if (s_lastFanfareAnimation != levelUnlocked && LevelManager.Instance.IsLevelEndOfChampionShip(levelUnlocked))
        {
            s_lastFanfareAnimation = levelUnlocked;
            SaveDataManager.SetInt("last_championship_fanfare", s_lastFanfareAnimation);
            return true;
        }
        return false;
    }

    private void FancyUnlockAnimation()
    {
        // Reset so that if the animation ends before the delayed coroutine sets the target, the
        // table scrolls to 0.
        m_newScroll = 0f;
        StartCoroutine(OneFrameDelayedFancyAnimationActions());

        AudioManager.Instance.PlayOneShot(AudioClips.YOU_WIN_CHAMPIONSHIP, AudioFlags.SOUND_FX);

        m_uiAnimator.PlayAnimation(ANIM_CHAMPCOMPLETE, () =>
        {
            StartCoroutine(AnimateToScrollY(m_newScroll, FANFARE_SCROLL_TIME));
            MenuObserver.Instance.SetCurrentScreen(GetScreenID());            
        }); 
    }

    private IEnumerator OneFrameDelayedFancyAnimationActions()
    {
        // Waits a frame, like the plain entry, before reading row scroll offsets.
        yield return null;

        int levelUnlocked = SkidzSaveManager.GetMaxLevelUnlocked();
        int levelsPerGroup = m_cellConfig.LevelsPerRow * m_cellConfig.RowsPerBlock;
        // Example: 20 levels per group and 20 unlocked give group 1, an old title row of 0 and a
        // new title row of 5 with 4 rows per block.
        int groupId = levelUnlocked / levelsPerGroup;
        int firstRowOfOldGroup = (m_cellConfig.RowsPerBlock + 1) * (groupId - 1);
        int firstRowOfGroup = (m_cellConfig.RowsPerBlock + 1) * (groupId);
        float oldScroll = m_tableView.GetScrollYForRow(firstRowOfOldGroup, true);
        m_newScroll = m_tableView.GetScrollYForRow(firstRowOfGroup, true);
        // Starts on the completed block, so the later animated scroll moves from it to the new
        // one.
        m_tableView.scrollY = oldScroll;

        m_championshipAnimationText.text = TextManager.Get("LevelSelect.Level" + (groupId - 1).ToString());
        // Configurations repeat, as for the cells.
        Color color = m_cellConfig.Configurations[(groupId-1) % m_cellConfig.Configurations.Length].BackgroundColor;
        m_championshipAnimationText.color = color;
        m_championshipBackground.color = color;
        m_championshipCupBackground.color = color;
    }

    #endregion

    private void ScrollToUnlockedLevel()
    {
        int levelUnlocked = SkidzSaveManager.GetMaxLevelUnlocked();
        int levelsPerGroup = m_cellConfig.LevelsPerRow*m_cellConfig.RowsPerBlock;
        int groupId = levelUnlocked/levelsPerGroup;
        // Targets the block's title row, using the same group arithmetic as the fanfare.
        int firstRow = (m_cellConfig.RowsPerBlock + 1) * (groupId);
        float rowSpace = m_tableView.GetScrollYForRow(firstRow, true);
        m_tableView.scrollY = rowSpace;
    }

    /// <summary>
    /// Scrolls linearly from the current position, paced by Time.time, one step at each frame end;
    /// the final assignment lands exactly on scrollY, and a time of 0 skips the loop.
    /// </summary>
    private IEnumerator AnimateToScrollY(float scrollY, float time)
    {
        float startTime = Time.time;
        float startScrollY = m_tableView.scrollY;
        float endTime = startTime + time;

        while (Time.time < endTime)
        {
            float relativeProgress = Mathf.InverseLerp(startTime, endTime, Time.time);
            m_tableView.scrollY = Mathf.Lerp(startScrollY, scrollY, relativeProgress);
            yield return new WaitForEndOfFrame();
        }

        m_tableView.scrollY = scrollY;
    }

}
