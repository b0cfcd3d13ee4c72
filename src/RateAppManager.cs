using Core.Utils;

// Stands in for the rate-the-app prompt: only touched at boot.
public class RateAppManager : MonoSingleton<RateAppManager>
{
    protected override void Init()
    {
    }
}
