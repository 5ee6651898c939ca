/*
 * Runs an action after a delay in seconds on a hidden, persistent coroutine host that is created
 * on the first call and reused afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayInvoke: MonoBehaviour
{
    void Awake() {
        // Disabling the component stops its frame callbacks, but coroutines started on it still
        // run.
        this.enabled = false;
        instance = this;
    }
    private static DelayInvoke instance;
    private static bool hasInit = false;
    public static void delayDo(Action action, float delayTime){
        if (!hasInit) {
            hasInit = true;
            GameObject singleton = new GameObject ("DelayInvoke");
            // AddComponent runs Awake at once, so instance is set before the StartCoroutine call
            // below uses it.
            singleton.AddComponent<DelayInvoke> ();
            DontDestroyOnLoad (singleton);
        }

        instance.StartCoroutine(start (action, delayTime));
    }

    public static IEnumerator start(Action action, float delayTime) {
        yield return new WaitForSeconds (delayTime);
        // A null action just ends the wait without doing anything.
        if (action != null) {
            action ();
        }
    }
}
