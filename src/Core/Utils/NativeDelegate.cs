using System;
using System.Collections;
using System.Text.Json;
using UnityEngine;
namespace Core.Utils
{
    /// <summary>
    /// A uniquely named object that the platform answers with SendMessage("OnNativeMessage", json);
    /// the JSON object reaches the callback as a Hashtable, then the object goes.
    /// </summary>
    public class NativeDelegate : MonoBehaviour
    {
        private static int s_count;
        private Action<Hashtable> m_callback;

        public static NativeDelegate CreateNativeDelegate(Action<Hashtable> callback)
        {
            GameObject go = new GameObject("NativeDelegate" + s_count++);
            DontDestroyOnLoad(go);
            NativeDelegate nativeDelegate = go.AddComponent<NativeDelegate>();
            nativeDelegate.m_callback = callback;
            return nativeDelegate;
        }

        public void OnNativeMessage(string json)
        {
            Hashtable args = new Hashtable();
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    args[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
            }
            if (m_callback != null)
            {
                m_callback(args);
            }
            Destroy(gameObject);
        }
    }
}
