using Core.Utils;

namespace UI
{
    /// <summary>
    /// Base of every screen; ScreenManager stacks them under the root canvas.
    /// </summary>
    public class Screen : BaseBehaviour
    {
    }
}
