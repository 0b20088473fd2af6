using UnityEngine;

/// <summary>
/// Plays the music through the AudioSource on its object; the escape menu sets that source's
/// volume when the options are saved.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicManager : AManager<MusicManager>
{
    public AudioClip attackTrack;

    /// <summary>
    /// Switches the music to the attack track, at the music volume of the options.
    /// </summary>
    public void PlayAttackTrack()
    {
        audio.clip = attackTrack;
        audio.volume = AManager<Options>.getInstance().musicVolume;
        audio.Play();
    }
}
