using Core.Utils;

namespace UI.Popups
{
    /// <summary>
    /// Tells the player that a newer version of the game must be installed.
    /// </summary>
    public class PopupForceUpgrade : PopupBase
    {
    }
}
