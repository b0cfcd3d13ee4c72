using Core.Utils;

// Stands in for the server data mutation history: only touched at boot.
public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
{
    protected override void Init()
    {
    }
}
