using UnityEngine;
using Teldelix.Jalvavia.Managers;

/// <summary>
/// One track player of the music stage: an AudioSource on the given object, played at the music
/// volume setting, and the character whose track it plays.
/// </summary>
public class MusicCharacterAudioSource
{
    public MusicCharacter MusicCharacter { get; set; }

    public AudioSource Audio { get; private set; }

    public MusicCharacterAudioSource(GameObject owner)
    {
        Audio = owner.AddComponent<AudioSource>();
        Audio.volume = AppManager.Settings.MusicVolume;
    }
}
