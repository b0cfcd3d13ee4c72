/*
 * Finishes a track when a 2D collider enters this trigger, but only once the first-time tutorial
 * is saved as completed.
 */
using UnityEngine;
using Core.Utils;
using Core.Audio;

public class EndTrackTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other) 
    {
        if (SkidzSaveManager.GetFTUECompeleted())
        {
            WinLevel();
        }    
    }

    private void WinLevel()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.CROSSED_LINE, AudioFlags.SOUND_FX, 1);
        // The crossing sound plays first, then the level manager either builds the next track or
        // ends the race.
        LevelManager.Instance.WinTrack();
    }    
}
