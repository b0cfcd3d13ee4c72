// Stand-in for the engine's player: creates the scene, runs frames and reads the commands of the README's command table from stdin.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.LoadScene("Scene");
        Engine.Run(0.2);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            if (a[0] == "quit") break;
            try { Do(a); } catch (Exception e) { Debug.LogException(e); }
            Engine.Run(0.1);
        }
        Engine.Broadcast("OnApplicationQuit");
        // Quitting destroys the scene, as the engine does.
        Engine.Reset();
    }

    static void Do(string[] a)
    {
        string n = a.Length > 1 ? a[1] : "";
        bool found = true;
        switch (a[0])
        {
            case "tap": found = Engine.Tap(n); break;
            case "down": found = Engine.PointerDown(n); break;
            case "up": found = Engine.PointerUp(n); break;
            case "key": Engine.PressKey(Enum.Parse<KeyCode>(n, true)); break;
            case "hit": found = a.Length > 2 && Engine.Hit(n, a[2]); n += " or " + (a.Length > 2 ? a[2] : "?"); break;
            case "wait": Engine.Run(double.Parse(n, CultureInfo.InvariantCulture)); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); break;
            case "show": Console.Write(Engine.Show()); break;
            default: Console.WriteLine("Unknown command: " + a[0]); break;
        }
        if (!found) Console.WriteLine("No active object " + n);
    }
}
