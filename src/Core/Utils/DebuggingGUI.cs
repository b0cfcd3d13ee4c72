namespace Core.Utils
{
    /// <summary>
    /// Debug switches, off in a normal run.
    /// </summary>
    public class DebuggingGUI
    {
        public static bool IndestructibleCar = false;
    }
}
