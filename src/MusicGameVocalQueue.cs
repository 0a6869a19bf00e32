/*
 * Schedules a vocal for each character after a delay and raises PlayVocal when the delay elapses.
 * It keeps a map from each pending character to its coroutine so that RemoveCharacter can cancel
 * the vocal before it plays. Initialize must run before any add or remove. A coroutine that fires
 * removes its own map entry, so a character can be queued again once its vocal has played or been
 * removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MusicGameVocalQueue : MonoBehaviour
{
    private Dictionary<MusicCharacterItem, IEnumerator> _characterCoroutines;

    public event Action<MusicCharacterItem> PlayVocal;

    #region MonoBehaviour

    private void OnDestroy()
    {
        PlayVocal = null;
    }

    #endregion

    #region Public Methods

    public void Initialize()
    {
        _characterCoroutines = new Dictionary<MusicCharacterItem, IEnumerator>();
    }

    public void CleanUp()
    {
        PlayVocal = null;
    }

    public void AddCharacter(MusicCharacterItem character, float delay)
    {
        // A character that is still pending is rejected with an error log, and its first schedule
        // keeps running unchanged.
        if (_characterCoroutines.ContainsKey(character))
        {
            Debug.LogError("You're trying to add the same character twice to the queue. Did you remove the character from the queue the first time?");
            return;
        }

        IEnumerator coroutine = DelayMusicCharacterStart(character, delay);
        StartCoroutine(coroutine);
        _characterCoroutines.Add(character, coroutine);
    }

    public void RemoveCharacter(MusicCharacterItem character)
    {
        IEnumerator coroutine = null;
        // A character that is not in the map is ignored; an entry holding null is logged and left
        // in the map.
        if (_characterCoroutines.TryGetValue(character, out coroutine))
        {
            if (coroutine == null)
            {
                Debug.LogError("Coroutine is null");
                return;
            }

            StopCoroutine(coroutine);
            _characterCoroutines.Remove(character);
        }
    }

    #endregion

    #region Private Methods

    private IEnumerator DelayMusicCharacterStart(MusicCharacterItem character, float delay)
    {
        yield return new WaitForSeconds(delay);
        _characterCoroutines.Remove(character);

        if (PlayVocal != null)
            PlayVocal(character);
    }

    #endregion
}
