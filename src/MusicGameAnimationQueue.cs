/*
 * Delays each character's animation start by a given number of seconds, then raises
 * AnimateCharacter with that character and its stage tier. Initialize must run first, because
 * AddCharacter and RemoveCharacter both use the dictionary it creates. The dictionary maps each
 * pending character to its running coroutine. RemoveCharacter uses it to cancel a start that has
 * not fired yet, and a coroutine that fires removes its own entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MusicGameAnimationQueue : MonoBehaviour
{
    /// <summary>
    /// Holds only characters whose delay has not yet elapsed; entries leave either when their
    /// coroutine fires or when RemoveCharacter cancels them.
    /// </summary>
    private Dictionary<MusicCharacterItem, IEnumerator> _characterCoroutines;

    public event Action<MusicCharacterItem, MusicStageTier> AnimateCharacter;

    #region MonoBehaviour

    private void OnDestroy()
    {
        AnimateCharacter = null;
    }

    #endregion

    #region Public Methods

    public void Initialize()
    {
        _characterCoroutines = new Dictionary<MusicCharacterItem, IEnumerator>();
    }

    public void CleanUp()
    {
        AnimateCharacter = null;
    }

    public void AddCharacter(MusicCharacterItem character, MusicStageTier tier, float delay)
    {
        // Even with a delay of 0 the coroutine yields before removing its entry, so the Add below
        // always runs before that Remove. If the character is still pending, Dictionary.Add
        // throws, and by then this coroutine has already been started.
        IEnumerator coroutine = DelayMusicCharacterStart(character, tier, delay);
        StartCoroutine(coroutine);
        _characterCoroutines.Add(character, coroutine);
    }

    public void RemoveCharacter(MusicCharacterItem character)
    {
        IEnumerator coroutine = null;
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

    private IEnumerator DelayMusicCharacterStart(MusicCharacterItem character, MusicStageTier tier, float delay)
    {
        yield return new WaitForSeconds(delay);
        _characterCoroutines.Remove(character);

        if (AnimateCharacter != null)
            AnimateCharacter(character, tier);
    }

    #endregion
}
