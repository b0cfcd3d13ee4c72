/*
 * Builds analytics lines from an event name and name=value pairs, logs them and queues them with
 * the current player id. FlushSession appends the queue to a log file and empties it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace Core.Analytics
{
    /// <summary>
    /// Analytics events: logged as "[Analytics] name k=v ..." and queued for the session's flush.
    /// </summary>
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public object value;
        }

        public static void SendEvent(string eventName, Param[] parameters = null)
        {
            string line = "[Analytics] " + eventName;
            // A null parameter array yields the bare event name. Example: event "race" with lap=2
            // gives "[Analytics] race lap=2".
            foreach (Param p in parameters ?? new Param[0])
            {
                line += " " + p.name + "=" + p.value;
            }
            Handler.Queue(line);
        }
    }

    /// <summary>
    /// The analytics session: FlushSession appends the queued events to analytics.log in
    /// persistentDataPath.
    /// </summary>
    public static class Handler
    {
        private static readonly List<string> s_queue = new List<string>();
        private static string s_playerId;

        public static void Initialize(string playerId)
        {
            s_playerId = playerId;
            Debug.Log("[Analytics] session started, player " + (playerId ?? "unknown"));
        }

        internal static void Queue(string line)
        {
            Debug.Log(line);
            // The player id is added when the line is queued, not at flush, so events sent before
            // Initialize carry no id.
            s_queue.Add(line + " player=" + s_playerId);
        }

        public static void FlushSession()
        {
            File.AppendAllLines(Path.Combine(Application.persistentDataPath, "analytics.log"), s_queue);
            Debug.Log("[Analytics] flushed " + s_queue.Count + " events");
            s_queue.Clear();
        }
    }
}
