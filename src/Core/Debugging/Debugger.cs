/*
 * Writes debug messages to the Unity log and, after Init, to a debug.log file that each Init
 * replaces. Before Init or after CloseFileStream, messages go only to the Unity log.
 */
using System;
using System.IO;
using UnityEngine;
namespace Core.Debugging
{
    /// <summary>
    /// Debug log: each line goes to standard output and to debug.log in persistentDataPath.
    /// </summary>
    public static class Debugger
    {
        private static StreamWriter s_file;

        public static void Init(Type systemsEnum)
        {
            // Closing any earlier writer first keeps a second Init from leaving the old file open.
            CloseFileStream();
            // AutoFlush writes each line at once, so the file keeps every line even if the app
            // stops without closing it.
            s_file = new StreamWriter(Path.Combine(Application.persistentDataPath, "debug.log")) { AutoFlush = true };
            Log("Debugger started, systems: " + string.Join(", ", Enum.GetNames(systemsEnum)));
        }

        public static void Log(string message)
        {
            Debug.Log("[Debugger] " + message);
            s_file?.WriteLine(message);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Debug.LogError("[Debugger] Assert failed: " + message);
                s_file?.WriteLine("Assert failed: " + message);
            }
        }

        public static void CloseFileStream()
        {
            s_file?.Dispose();
            s_file = null;
        }
    }
}
