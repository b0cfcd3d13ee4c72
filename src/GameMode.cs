/// <summary>
/// Base for game modes: subclasses must start and end levels, while restart, pause and resume do
/// nothing by default.
/// </summary>
public abstract class GameMode
{
    protected Level m_level;

    public abstract void EndGame();
    public abstract void StartLevel(Level level);

    public virtual void Restart()
    {
    }

    public virtual void Pause()
    {
    }
    public virtual void Resume()
    {
    }

}
