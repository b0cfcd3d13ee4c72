using Core.Utils;

// Stands in for player account handling: only touched at boot.
public class PlayerHandler : MonoSingleton<PlayerHandler>
{
    protected override void Init()
    {
    }
}
