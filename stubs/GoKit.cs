// Replacement for the GoKit tween library, in the global namespace as GoKit's classes are: tweens
// run frame by frame on a hidden, persistent runner; only the members that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
    public object target { get; protected set; }
    public float duration { get; protected set; }
    internal float elapsed;
    internal Action<AbstractGoTween> onComplete;

    public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal abstract void apply(float t);
}

public class GoTween : AbstractGoTween
{
    private readonly GoTweenConfig config;
    private Vector3 startPosition;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        if (config.hasPosition)
            startPosition = ((Transform)target).position;
    }

    internal override void apply(float t)
    {
        if (config.hasPosition)
            ((Transform)target).position = Vector3.Lerp(startPosition, config.endPosition, t);
        if (config.updateHandler != null)
            config.updateHandler(this);
    }
}

public class GoTweenConfig
{
    internal bool hasPosition;
    internal Vector3 endPosition;
    internal Action<AbstractGoTween> updateHandler;

    /// <summary>Moves the target Transform to the given world position.</summary>
    public GoTweenConfig position(Vector3 endValue)
    {
        hasPosition = true;
        endPosition = endValue;
        return this;
    }

    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
    {
        updateHandler = onUpdate;
        return this;
    }
}

public class Go : MonoBehaviour
{
    private static Go runner;
    private static List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (runner == null)
        {
            tweens.Clear();
            var go = new GameObject("GoKit");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Go>();
        }
        var tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    /// <summary>Stops the target's tweens without completing them.</summary>
    public static void killAllTweensWithTarget(object target)
    {
        tweens.RemoveAll(t => Equals(t.target, target));
    }

    private void Update()
    {
        foreach (AbstractGoTween tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
                continue;
            tween.elapsed += Time.deltaTime;
            bool end = tween.elapsed >= tween.duration;
            // A tween whose target was destroyed ends without running its handlers.
            if (tween.target is UnityEngine.Object o && o == null)
            {
                tweens.Remove(tween);
                continue;
            }
            // Progress here is elapsed time over duration, with no easing, delay or repetition,
            // whereas a GoKit tween config can set an ease type, a delay and a number of
            // iterations.
            tween.apply(end ? 1f : tween.elapsed / tween.duration);
            if (end)
            {
                tweens.Remove(tween);
                if (tween.onComplete != null)
                    tween.onComplete(tween);
            }
        }
    }
}
