using Core.Utils;

// Stands in for the gameplay video recording SDK: only touched at boot.
public class EveryplayManager : MonoSingleton<EveryplayManager>
{
    protected override void Init()
    {
    }
}
