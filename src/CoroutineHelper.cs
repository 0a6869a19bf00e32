/*
 * Runs delayed callbacks and per-frame update loops as coroutines on one shared MonoBehaviour, so
 * classes without a component of their own can use them.
 */
using Teldelix.Core;
using System;
using System.Collections;
using UnityEngine;

public class CoroutineHelper : SingletonMonoBehaviour<CoroutineHelper>
{
    public void WaitAndCallMethod(Action<string> method, string param, float waitTime)
    {
        if (method != null)
        {
            StartCoroutine(WaitAndCallMethod_Coroutine(method, param, waitTime));
        }
    }

    private IEnumerator WaitAndCallMethod_Coroutine(Action<string> method, string param, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (method != null)
        {
            method(param);
        }
    }

    public void StartNonBehaviour(Func<float, bool> method)
    {
        if (method != null)
        {
            StartCoroutine(StartNonBehaviourCoroutine(method));
        }
    }

    /// <summary>
    /// The callback runs first as soon as the coroutine starts, then once per frame with that
    /// frame's deltaTime, and the loop ends the first time it returns false.
    /// </summary>
    private IEnumerator StartNonBehaviourCoroutine(Func<float, bool> method)
    {
        while (method(Time.deltaTime))
        {
            yield return null;
        }
    }
}
