using Core.Utils;

// Stands in for the install attribution SDK setup: only touched at boot.
public class AppsFlyerSetup : MonoSingleton<AppsFlyerSetup>
{
    protected override void Init()
    {
    }
}
