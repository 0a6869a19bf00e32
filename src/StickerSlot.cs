/*
 * Holds at most one sticker in a slot and reports when it leaves. Placing a different sticker
 * sends the old one back to the carousel at the end of the frame and raises StickerRemoved.
 * Releasing the held sticker anywhere that leaves it no longer parented under the slot also raises
 * StickerRemoved and empties the slot.
 */
using System;
using System.Collections;
using UnityEngine;

public class StickerSlot : MonoBehaviour
{
    private CarouselItem _sticker;

    public event Action<StickerSlot, CarouselItem> StickerRemoved;

    public void PlaceSticker(CarouselItem sticker)
    {
        if (_sticker != null && sticker != _sticker)
        {
            // The return to the carousel runs at the end of this frame, while the event and the
            // unhooking below happen right away.
            StartCoroutine(PostOnReleasedAtEndOfFrame(_sticker));
            if (StickerRemoved != null) StickerRemoved(this, _sticker);
            if (_sticker != null)
            {
                _sticker.released -= OnStickerReleased;
                _sticker = null;
            }
        }

        _sticker = sticker;
        // sticker must not be null here, since the release handler is hooked straight onto it;
        // unhooking first keeps a sticker placed again from being hooked twice.
        _sticker.released -= OnStickerReleased;
        _sticker.released += OnStickerReleased;
    }

    private IEnumerator PostOnReleasedAtEndOfFrame(CarouselItem sticker)
    {
        yield return new WaitForEndOfFrame();
        sticker.ReturnToCarousel();
    }

    public void ReturnStickerToCarousel()
    {
        if (_sticker)
        {
            _sticker.ReturnToCarousel();
        }
    }

    private void OnStickerReleased(CarouselItem sticker, GameObject surface)
    {
        // A sticker still parented under the slot was let go on this slot, so it stays held and no
        // event is raised.
        if (sticker.transform.parent == gameObject.transform)
        {
            return;
        }

        if (StickerRemoved != null) StickerRemoved(this, sticker);
        if (_sticker != null)
        {
            _sticker.released -= OnStickerReleased;
            _sticker = null;
        }
    }
}
