using System;
using UnityEngine;

/// <summary>
/// A place on the music stage, on one tier, where a dragged character is dropped. It holds one
/// character: a character attached here plays its track for the tier until it is detached, and a
/// newcomer sends the one already here back to the carousel.
/// </summary>
public class MusicStageSlot : UIDragDropContainer
{
    [SerializeField]
    private MusicStageTier _tier;

    private MusicCharacterItem _character;

    public event Action<MusicCharacterItem, MusicStageTier> PlaySound;
    public event Action<MusicCharacterItem, MusicStageTier> StopSound;

    public void ChildAttached(MusicCharacterItem character)
    {
        if (_character != null && _character != character)
        {
            MusicCharacterItem previous = _character;
            ChildDetached(previous);
            previous.ReturnToCarousel();
        }

        _character = character;
        if (PlaySound != null)
        {
            PlaySound(character, _tier);
        }
    }

    public void ChildDetached(MusicCharacterItem character)
    {
        if (_character != character)
        {
            return;
        }

        _character = null;
        if (StopSound != null)
        {
            StopSound(character, _tier);
        }
    }
}
