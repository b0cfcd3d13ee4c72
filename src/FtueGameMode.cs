/*
 * Runs the first-time tutorial. Starting pushes the tutorial screen, builds a plain white tutorial
 * level and starts the car. Ending destroys that level, saves completion and starts the normal
 * game.
 */
using UnityEngine;
using Core.Utils;

public class FtueGameMode : GameMode
{
    public override void EndGame()
    {
        Object.Destroy(m_level.gameObject);
        SkidzSaveManager.SetFTUECompeleted();
        // The mode must be swapped before StartGame, since StartGame runs whichever mode is
        // current.
        GameManager.Instance.SetGameMode(new SkidzGame());
        GameManager.Instance.StartGame();
    }

    public override void StartLevel(Level level = null)
    {
        SkidzScreenManager.PushScreen(SkidzScreenManager.Screen.FTUE_SCREEN,false);
        m_level = LevelManager.Instance.GenerateFtueLevel();
        m_level.SpawnCar();
        GameEvents.SendNewGameStartedEvent();
        GameEvents.SendCarStartedEvent();
    }
}
