/*
 * Shows and hides a UI object, then runs a one-shot completion action. Show activates the object,
 * and hide deactivates it after a zero-second coroutine. The isShow flag lets a later call cancel
 * the end of an earlier one.
 */
using System;
using UnityEngine;

/// <summary>
/// A screen or dialog that shows and hides with an animation; ShowAnimationEnd and
/// HideAnimationEnd run when it ends, a frame after show or hide returned.
/// </summary>
public class BaseUI : MonoBehaviour
{
    [HideInInspector]
    public bool isShow;

    protected Transform trans;

    private Action showCompleteAction;
    private Action hideCompleteAction;

    public virtual void show(Action showCompleteEvent = null)
    {
        isShow = true;
        // Subclasses can read trans only after base.show has run.
        trans = transform;
        showCompleteAction = showCompleteEvent;
        gameObject.SetActive(true);
        StartCoroutine(DelayInvoke.start(() =>
        {
            // If hide ran before the delay passed, isShow is false and the end of the show is
            // skipped.
            if (isShow)
                ShowAnimationEnd();
        }, 0));
    }

    public virtual void ShowAnimationEnd()
    {
        Action action = showCompleteAction;
        // The action is cleared before it runs, so it fires once even if the object is shown
        // again.
        showCompleteAction = null;
        if (action != null)
            action();
    }

    public virtual void hide(Action hideCompleteEvent = null)
    {
        isShow = false;
        hideCompleteAction = hideCompleteEvent;
        // An inactive object can't run a coroutine, so the hide finishes at once.
        if (!gameObject.activeInHierarchy)
        {
            HideAnimationEnd();
            return;
        }
        StartCoroutine(DelayInvoke.start(() =>
        {
            if (!isShow)
                HideAnimationEnd();
        }, 0));
    }

    public virtual void HideAnimationEnd()
    {
        gameObject.SetActive(false);
        Action action = hideCompleteAction;
        hideCompleteAction = null;
        if (action != null)
            action();
    }
}
