using Core.Utils;

// Stands in for the native app delegate's message relay: Bootstrap marks it ready at boot.
public class AppDelegateLoudspeaker : MonoSingleton<AppDelegateLoudspeaker>
{
    public bool ReadyForMessages { get; private set; }

    protected override void Init()
    {
    }

    public void SetReadyForMessages()
    {
        ReadyForMessages = true;
    }
}
