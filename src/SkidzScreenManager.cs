/*
 * Maps the game's Screen enum to prefab paths and forwards push, replace and pop calls to
 * UI.ScreenManager, returning the screen that ScreenManager gives back.
 */
using UI;
using Core.Utils;

public static class SkidzScreenManager
{
    public enum Screen
    {
        HOME_SCREEN,
        GAME_SCREEN,
        CUSTOMIZATION_SCREEN,
        LEVEL_SELECT_SCREEN,
        FTUE_SCREEN
    }

    public static UI.Screen PushScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        UI.Screen pushedScreen = ScreenManager.Instance.PushScreen(screenName, pushBehind);
        return pushedScreen;
    }

    public static UI.Screen ReplaceScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        UI.Screen screenReplaced = ScreenManager.Instance.ReplaceScreen(screenName, pushBehind);
        return screenReplaced;
    }

    public static void PopScreen()
    {
        ScreenManager.Instance.PopScreen();
    }

    /// <summary>
    /// Public and writable, so any code can change the paths used by later calls.
    /// </summary>
    public static string[] ScreenNames = new[]
    {
        "Prefabs/Screens/HomeScreen",
        "Prefabs/Screens/GameScreen",
        "Prefabs/Screens/CustomiseScreen",
        "Prefabs/Screens/LevelSelectScreen",
        "Prefabs/Screens/FTUEScreen"
    };

    private static string GetScreenName(Screen screen)
    {
        // The enum value is used as the array index, so ScreenNames must stay in the same order as
        // Screen; HOME_SCREEN is 0 and opens the first path.
        int index = (int)screen;
        return ScreenNames[index];
    }

}
