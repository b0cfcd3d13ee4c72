/*
 * Singleton that holds the active game mode, which starts as the normal game, and forwards start,
 * end, restart, pause and resume calls to it.
 */
using Core.Utils;
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>
{
    private bool m_gamePaused = false;

    private GameMode m_currentGameMode = new SkidzGame();

    public bool Paused
    {
        get
        {
            return m_gamePaused;
        }
    }

    protected override void Init()
    {
    }

    public void StartGame(Level level = null)
    {
        m_currentGameMode.StartLevel(level);
    }
    public void EndGame()
    {
        m_currentGameMode.EndGame();        
    }   

    public void SetGameMode(GameMode gameMode)
    {
        m_currentGameMode = gameMode;
    }

    public void Restart()
    {
        m_currentGameMode.Restart();
    }


    public void Pause()
    {
        m_gamePaused = true;
        // A time scale of zero halts physics and scaled time while paused; Resume sets it back to
        // 1.
        Time.timeScale = 0.0f;
        m_currentGameMode.Pause();
    }
    public void Resume()
    {
        m_gamePaused = false;
        Time.timeScale = 1.0f;
        m_currentGameMode.Resume();
    }

    public GameMode GetGameMode()
    {
        return m_currentGameMode;
    }

}
