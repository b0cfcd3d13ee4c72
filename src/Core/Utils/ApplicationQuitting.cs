/*
 * Holds one public flag that starts false.
 */
namespace Core.Utils
{
    public class ApplicationQuitting
    {
        public bool quitting = false;
    }
}
