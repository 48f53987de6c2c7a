/*
 * Runs CoLoadLevel as a coroutine on XGlobal's shared instance, forwarding both arguments.
 */
using System;

public static class UILoading
{
    public static void LoadGameLevel(string levelName, Action completeAction = null)
    {
        XGlobal.instance.StartCoroutine(XGlobal.instance.CoLoadLevel(levelName, completeAction));
    }
}
