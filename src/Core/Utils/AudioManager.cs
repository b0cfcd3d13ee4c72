using Core.Audio;
using UnityEngine;
namespace Core.Utils
{
    /// <summary>
    /// Plays sounds by clip name. There is no audio device: each play is logged.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        protected override void Init()
        {
        }

        public void PlayOneShot(string clip, int flags = AudioFlags.SOUND_FX, float volume = 1f)
        {
            Debug.Log("[Audio] " + clip + " flags=" + flags + " volume=" + volume);
        }
    }
}
