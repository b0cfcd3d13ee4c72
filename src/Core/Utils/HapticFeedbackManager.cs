/*
 * Offers two preset impact styles. Trigger passes the style and the force flag to the static
 * "impact" method of a Java class through Unity's Java bridge.
 */
using UnityEngine;
namespace Core.Utils
{
    /// <summary>Haptic impacts, passed to the platform's vibrator.</summary>
    public class HapticFeedbackManager : MonoSingleton<HapticFeedbackManager>
    {
        public static readonly Haptic HEAVY_IMPACT_HAPTIC = new Haptic { style = "heavyImpact" };
        public static readonly Haptic LIGHT_IMPACT_HAPTIC = new Haptic { style = "lightImpact" };

        public class Haptic
        {
            public string style;
            public void Trigger(bool force) => new AndroidJavaClass("platform.haptics.Vibrator").CallStatic("impact", style, force);
        }

        protected override void Init()
        {
        }
    }
}
