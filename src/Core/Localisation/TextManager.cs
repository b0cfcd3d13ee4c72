using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
namespace Core.Localisation
{
    /// <summary>
    /// Strings by key from Resources "Text/Strings" (a flat JSON object); a missing key returns itself.
    /// </summary>
    public static class TextManager
    {
        private static Dictionary<string, string> s_strings;

        public static void Initialize()
        {
            TextAsset asset = Resources.Load<TextAsset>("Text/Strings");
            s_strings = asset != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text) : new Dictionary<string, string>();
        }

        public static string Get(string key)
        {
            if (s_strings == null) Initialize();
            string value;
            return key != null && s_strings.TryGetValue(key, out value) ? value : key;
        }
    }
}
