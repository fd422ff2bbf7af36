/*
 * Checks coroutine jobs and tweens as the frame loop advances them. A Job wraps an IEnumerator and
 * registers itself on the transform's JobTimeline; Execute starts it, and each World.Run advances
 * it frame by frame. Tweener builds ready-made jobs for waiting, moving, rotating, scaling and
 * shaking, and the tests check that each one ends on time and on target. The Singleton tests check
 * lookup, creation when missing, and survival across scene loads. Each test calls World.Clear
 * first.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// Job, JobTimeline, Tweener and Singleton through the stand-in's frame loop.
/// </summary>
public class TweenTests
{
    /// <summary>
    /// Shared static progress marker, written by ThreeSteps so a test can see how far the coroutine
    /// has got; every run of ThreeSteps first resets it to 1.
    /// </summary>
    private static int steps;

    private static IEnumerator ThreeSteps()
    {
        steps = 1;
        yield return null;
        steps = 2;
        // The 25 empty frames keep the job running after the 0.1 s run, so the test can check that
        // HasFinished is still unset at that point.
        for (int frame = 0; frame < 25; frame++) yield return null;
        steps = 3;
    }

    private static Transform Thing()
    {
        return new GameObject("Thing").transform;
    }

    [Fact]
    public void JobRunsToHasFinishedAndTheTimelineDropsIt()
    {
        World.Clear();
        Transform t = Thing();
        var job = new Job(t, ThreeSteps());
        bool started = false, finished = false;
        job.HasStarted += () => started = true;
        job.HasFinished += () => finished = true;
        JobTimeline timeline = t.GetComponent<JobTimeline>();
        // Constructing the job already adds it to a JobTimeline on t, before Execute is called.
        Assert.Contains(job, timeline.Jobs);

        // Execute runs the coroutine up to its first yield without a frame step, so steps is 1 at
        // once.
        job.Execute();
        Assert.True(started);
        Assert.Equal(1, steps);
        World.Run(0.1f);
        Assert.Equal(2, steps);
        Assert.False(finished);
        World.Run(0.5f);
        Assert.Equal(3, steps);
        Assert.True(finished);
        Assert.True(job.IsFinished());
        World.Run(0.02f);
        // A finished job is removed on a later frame, not in the frame it finishes.
        Assert.Empty(timeline.Jobs);
    }

    [Fact]
    public void PausedJobWaitsUntilUnpaused()
    {
        World.Clear();
        Job job = Tweener.Wait(Thing(), 0.2f).Execute();
        World.Run(0.1f);
        Assert.True(job.Pause());
        // Pause succeeds only once; a second call on a paused job returns false.
        Assert.False(job.Pause());
        World.Run(1f);
        Assert.True(job.IsPaused());
        Assert.True(job.Unpause());
        // Paused time does not count toward the wait: 0.1 + 0.08 = 0.18 s of running time is short
        // of 0.2, and 0.06 s more brings it to 0.24.
        World.Run(0.08f);
        Assert.True(job.IsRunning());
        World.Run(0.06f);
        Assert.True(job.IsFinished());
    }

    [Fact]
    public void StopEndsTheJobWithoutHasFinished()
    {
        World.Clear();
        Transform t = Thing();
        Job job = new Job(t, ThreeSteps());
        bool stopped = false, finished = false;
        job.HasStoppedWithoutFinishing += () => stopped = true;
        job.HasFinished += () => finished = true;
        job.Execute();
        World.Run(0.1f);
        Assert.True(job.Stop());
        // Stop also succeeds only once, and the coroutine never resumes, so steps stays at 2.
        Assert.False(job.Stop());
        World.Run(1f);
        Assert.True(stopped);
        Assert.False(finished);
        Assert.Equal(2, steps);
        Assert.Empty(t.GetComponent<JobTimeline>().Jobs);
    }

    [Fact]
    public void WaitAndWaitUntilEndOnTime()
    {
        World.Clear();
        Transform t = Thing();
        Job wait = Tweener.Wait(t, 1f).Execute();
        bool go = false;
        // WaitUntil checks its condition every frame and ends within a frame of the condition
        // becoming true.
        Job until = Tweener.WaitUntil(t, () => go).Execute();
        World.Run(0.96f);
        Assert.False(wait.IsFinished());
        World.Run(0.08f);
        Assert.True(wait.IsFinished());
        Assert.False(until.IsFinished());
        go = true;
        World.Run(0.02f);
        Assert.True(until.IsFinished());
    }

    [Fact]
    public void EasedMoveRotateAndScaleEndOnTimeAndOnTarget()
    {
        World.Clear();
        Transform t = Thing();
        t.position = new Vector3(0, 1, 0);
        var target = new Vector3(10, 1, -4);
        Job move = Tweener.MoveTo(t, target, 1f, Ease.QUAD_IN).Execute();
        Tweener.RotateTo(t, Quaternion.Euler(0, 90, 0), 1f, Ease.EXPO_IN_OUT).Execute();
        Tweener.ScaleTo(t, new Vector3(2, 3, 4), 1f).Execute();
        World.Run(0.52f);
        // Traced through the ease: (0.52)² ≈ 0.27, so x is about 2.7 of the 10 units.
        Assert.InRange(t.position.x, 2f, 3f);   // QUAD_IN: a quarter of the way at half time
        World.Run(0.44f);
        Assert.False(move.IsFinished());
        World.Run(0.08f);
        Assert.True(move.IsFinished());
        // Exact equality holds, so the last frame snaps each tween onto its target.
        Assert.Equal(target, t.position);
        // A 90° turn about y points forward along +x.
        Assert.True(Vector3.Distance(Vector3.right, t.forward) < 0.001f);
        Assert.Equal(new Vector3(2, 3, 4), t.localScale);
    }

    [Fact]
    public void ShakeComesBackHome()
    {
        World.Clear();
        Transform t = Thing();
        var home = new Vector3(3, 0, 2);
        t.position = home;
        Job shake = Tweener.Shake(t, 0.5f, 0.3f).Execute();
        World.Run(0.1f);
        Assert.NotEqual(home, t.position);
        Assert.InRange((t.position - home).magnitude, 0f, 0.87f);
        World.Run(0.3f);
        Assert.True(shake.IsFinished());
        // Exact equality shows the shake puts the transform back on its starting position when it
        // ends.
        Assert.Equal(home, t.position);
    }

    [Fact]
    public void SingletonFindsTheScenesObject()
    {
        World.Clear();
        var pooler = new GameObject("Pools").AddComponent<ObjectPooler>();
        Assert.Same(pooler, Singleton<ObjectPooler>.Instance);
    }

    [Fact]
    public void SingletonIsMadeWhenMissingAndKeptOnlyWhilePersistent()
    {
        World.Clear();
        // Registers an empty scene so the test can check which objects survive a scene load.
        Host.RegisterScene("Empty", () => { });
        // IsPersistent is static, so its old value is saved here and restored in finally for the
        // other tests.
        bool persistent = Singleton<ObjectPooler>.IsPersistent;
        try
        {
            Singleton<ObjectPooler>.IsPersistent = true;
            ObjectPooler made = Singleton<ObjectPooler>.Instance;
            // When no instance exists, Instance creates one on a new GameObject named after the
            // type.
            Assert.Equal("ObjectPooler", made.name);
            Host.LoadScene("Empty");
            Assert.True(made != null);
            Assert.Same(made, Singleton<ObjectPooler>.Instance);

            Object.Destroy(made.gameObject);
            // The destroy takes effect on the step, so the next Instance call creates a new
            // object.
            Host.Step();
            Singleton<ObjectPooler>.IsPersistent = false;
            ObjectPooler other = Singleton<ObjectPooler>.Instance;
            Assert.NotSame(made, other);
            Host.LoadScene("Empty");
            // A non-persistent instance is destroyed by the scene load.
            Assert.True(other == null);
        }
        finally
        {
            Singleton<ObjectPooler>.IsPersistent = persistent;
        }
    }
}
