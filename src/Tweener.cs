using System;
using System.Collections;
using UnityEngine;
using ZentetorTweener;

/// <summary>
/// Builds Jobs that wait or tween a transform over game time. Each call returns a Job that has not
/// started yet: add handlers, then call Execute.
/// </summary>
public static class Tweener
{
    /// <summary>
    /// Maps progress p, nominally 0 to 1, to an eased value.
    /// </summary>
    public delegate float Easer(float p);

    public static Job Wait(Transform transform, float seconds)
    {
        return new Job(transform, _Wait(seconds));
    }

    /// <summary>
    /// Finishes on the first step where condition() is true.
    /// </summary>
    public static Job WaitUntil(Transform transform, Func<bool> condition)
    {
        return new Job(transform, _WaitUntil(condition));
    }

    public static Job MoveTo(Transform transform, Vector3 target, float time, Easer ease = null)
    {
        return new Job(transform, _Tween(time, ease,
            () => transform.position,
            (from, p) => transform.position = Vector3.LerpUnclamped(from, target, p)));
    }

    /// <summary>
    /// Follows the target transform while it moves.
    /// </summary>
    public static Job MoveTo(Transform transform, Transform target, float time, Easer ease = null)
    {
        return new Job(transform, _Tween(time, ease,
            () => transform.position,
            (from, p) => transform.position = Vector3.LerpUnclamped(from, target.position, p)));
    }

    public static Job RotateTo(Transform transform, Quaternion target, float time, Easer ease = null)
    {
        return new Job(transform, _Tween(time, ease,
            () => transform.rotation,
            (from, p) => transform.rotation = Quaternion.SlerpUnclamped(from, target, p)));
    }

    public static Job ScaleTo(Transform transform, Vector3 target, float time, Easer ease = null)
    {
        return new Job(transform, _Tween(time, ease,
            () => transform.localScale,
            (from, p) => transform.localScale = Vector3.LerpUnclamped(from, target, p)));
    }

    public static Shake Shake(Transform transform, float scale, float time)
    {
        return new Shake(transform, scale, time);
    }

    private static IEnumerator _Wait(float seconds)
    {
        float elapsed = 0.0f;
        while (elapsed < seconds)
        {
            yield return null;
            elapsed = Mathf.MoveTowards(elapsed, seconds, Time.deltaTime);
        }
    }

    private static IEnumerator _WaitUntil(Func<bool> condition)
    {
        while (!condition())
        {
            yield return null;
        }
    }

    /// <summary>
    /// The start value is read at the first step; the last step applies ease(1), which ends on the target.
    /// </summary>
    private static IEnumerator _Tween<TValue>(float time, Easer ease, Func<TValue> start, Action<TValue, float> apply)
    {
        ease = ease ?? Ease.LINEAR;
        TValue from = start();
        float elapsed = 0.0f;
        while (elapsed < time)
        {
            yield return null;
            elapsed = Mathf.MoveTowards(elapsed, time, Time.deltaTime);
            apply(from, ease(elapsed / time));
        }
        apply(from, 1.0f);
    }
}

namespace ZentetorTweener
{
    /// <summary>
    /// Moves the transform by up to scale around where it started for time seconds, then puts it back.
    /// </summary>
    public class Shake : Job
    {
        public Shake(Transform transform, float scale, float time)
            : base(transform, _Shake(transform, scale, time))
        {
        }

        private static IEnumerator _Shake(Transform transform, float scale, float time)
        {
            Vector3 home = transform.position;
            float elapsed = 0.0f;
            while (elapsed < time)
            {
                yield return null;
                elapsed = Mathf.MoveTowards(elapsed, time, Time.deltaTime);
                transform.position = home + new Vector3(
                    UnityEngine.Random.Range(-scale, scale),
                    UnityEngine.Random.Range(-scale, scale),
                    UnityEngine.Random.Range(-scale, scale));
            }
            transform.position = home;
        }
    }
}
