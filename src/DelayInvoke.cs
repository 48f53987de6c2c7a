using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay; delayDo runs on a runner that outlives scene loads.
/// </summary>
public class DelayInvoke : MonoBehaviour
{
    private static DelayInvoke runner;

    public static void delayDo(Action action, float seconds)
    {
        if (runner == null)
        {
            GameObject obj = new GameObject("DelayInvoke");
            DontDestroyOnLoad(obj);
            runner = obj.AddComponent<DelayInvoke>();
        }
        runner.StartCoroutine(start(action, seconds));
    }

    public static IEnumerator start(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
