/*
 * Holds sound clip names as string constants, a flag value for sound effects, and a serializable
 * holder that lets a prefab pick a clip by name.
 */
using System;
namespace Core.Audio
{
    public static class AudioClips
    {
        public const string BUTTON_BACK = "button_back";
        public const string BUTTON_POSITIVE = "button_positive";
        public const string CROSSED_LINE = "crossed_line";
        public const string EQUIP_CAR = "equip_car";
        public const string PICKUP_COLLECTED = "pickup_collected";
        public const string RACE_START = "race_start";
        public const string SFX_PLAY = "sfx_play";
        public const string YOU_WIN_CHAMPIONSHIP = "you_win_championship";
    }

    public static class AudioFlags
    {
        /// <summary>
        /// The default flags argument of AudioManager.PlayOneShot.
        /// </summary>
        public const int SOUND_FX = 2;
    }

    /// <summary>
    /// A clip chosen in a prefab, by name.
    /// </summary>
    [Serializable]
    public class AudioClipReference
    {
        public string clipName;
    }
}
