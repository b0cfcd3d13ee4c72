using Core.Utils;
namespace Core.Bank
{
    /// <summary>
    /// The game has no currency yet: the bank only comes alive with the other singletons.
    /// </summary>
    public class BankManager : MonoSingleton<BankManager>
    {
        protected override void Init()
        {
        }
    }
}
