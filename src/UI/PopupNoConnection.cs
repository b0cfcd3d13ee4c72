using Core.Utils;

namespace UI
{
    /// <summary>
    /// Tells the player there is no internet connection; its OK button closes it.
    /// </summary>
    public class PopupNoConnection : PopupBase
    {
    }
}
