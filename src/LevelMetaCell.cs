/*
 * Fills one reusable table row either as a championship header or as a row of level buttons.
 * Buttons are made in code on demand and kept, so each Init rewrites every existing button and
 * adds only what the row still lacks. A press re-checks the unlock state before setting the
 * current level and starting the game.
 */
using System.Collections.Generic;
using Core.Localisation;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the level list: a championship title, or buttons "Level{n}" (n from 1), each locked,
/// unlocked or done; served levels only.
/// </summary>
public class LevelMetaCell : TableViewCell
{
    [SerializeField] private GameObject m_title;
    [SerializeField] private Text m_titleText;
    [SerializeField] private Text m_progressText;
    [SerializeField] private Image m_background;
    [SerializeField] private Transform m_row;

    private readonly List<Button> m_buttons = new List<Button>();

    public void InitAsTitle(LevelBlockConfig.Config config, int levelCount, int block)
    {
        m_title.SetActive(true);
        m_row.gameObject.SetActive(false);
        m_background.color = config.BackgroundColor;
        m_titleText.text = TextManager.Get("LevelSelect.Level" + block);
        // E.g. with max unlocked 14 and block 1 of 12 levels: 14 - 12 = 2, shown as "2/12"; the
        // clamp gives 0 for later blocks and 12 for earlier ones.
        m_progressText.text = Mathf.Clamp(SkidzSaveManager.GetMaxLevelUnlocked() - block * levelCount, 0, levelCount) + "/" + levelCount;
    }

    public void Init(int firstLevel, int levelsPerRow, LevelBlockConfig.Config config)
    {
        m_title.SetActive(false);
        m_row.gameObject.SetActive(true);
        m_background.color = config.TileColor;
        // Runs to the larger count so surplus buttons of a reused cell are also visited, and
        // hidden.
        for (int i = 0; i < Mathf.Max(levelsPerRow, m_buttons.Count); i++)
        {
            if (i == m_buttons.Count) m_buttons.Add(AddButton(m_row));
            int level = firstLevel + i;
            Button button = m_buttons[i];
            // Hidden past this row's width or past the last served level.
            button.gameObject.SetActive(i < levelsPerRow && level < LevelManager.Instance.GetLevelCount());
            button.name = "Level" + (level + 1);
            button.interactable = SkidzSaveManager.GetLevelUnlocked(level);
            button.GetComponent<Text>().text = (level + 1) + (SkidzSaveManager.GetLevelCompleted(level) ? " done" : button.interactable ? "" : " locked");
            // Cleared first, or a reused button would call OnLevelPressed once for every earlier
            // Init.
            button.onClick.RemoveAllListeners();
            // level is declared inside the loop, so each closure keeps its own value.
            button.onClick.AddListener(() => OnLevelPressed(level));
        }
    }

    public static Button AddButton(Transform parent)
    {
        GameObject go = new GameObject("Button");
        go.transform.SetParent(parent, false);
        go.AddComponent<Text>();
        return go.AddComponent<Button>();
    }

    private void OnLevelPressed(int level)
    {
        if (!SkidzSaveManager.GetLevelUnlocked(level))
        {
            Debug.Log("LevelMetaCell: level " + (level + 1) + " is locked");
            return;
        }
        LevelManager.Instance.SetCurrentLevel(level);
        GameManager.Instance.StartGame();
    }
}
