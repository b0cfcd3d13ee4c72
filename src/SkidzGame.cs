/*
 * Normal game mode: each start rebuilds the current level on the game screen, spawns the car and
 * adds one to the games counted since the last interstitial.
 */
using Core.Utils;
using UnityEngine;

public class SkidzGame : GameMode
{
    public override void EndGame()
    {
    }

    public override void StartLevel(Level level)
    {
        GameEvents.SendNewGameStartedEvent();

        SkidzScreenManager.ReplaceScreen(SkidzScreenManager.Screen.GAME_SCREEN, false);

        m_level = LevelManager.Instance.GenerateCurrentLevel();

        m_level.SpawnCar();

        int gamesPlayed = PlayerPrefs.GetInt("games_since_last_interstitial", 0);
        gamesPlayed++;

        PlayerPrefs.SetInt("games_since_last_interstitial", gamesPlayed);
    }

    public override void Restart()
    {
        // Restarting ignores the passed level and regenerates the current level from scratch.
        StartLevel(m_level);
    }

    public override void Pause()
    {
    }
    public override void Resume()
    {
    }

}
