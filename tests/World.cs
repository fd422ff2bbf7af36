using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes (or bare objects) through the stand-in and keeps what they print.
/// </summary>
public static class World
{
    public static StringWriter Output = new StringWriter();

    /// <summary>A fresh, empty world: clock at zero, input cleared, output captured.</summary>
    public static void Clear()
    {
        Host.Reset();
        Output = new StringWriter();
        Host.Out = Output;
    }

    public static void Load(string scene)
    {
        Clear();
        Scenes.RegisterAll();
        Host.LoadScene(scene);
    }

    public static void Run(float seconds)
    {
        int frames = (int)Math.Round(seconds / Time.deltaTime);
        for (int i = 0; i < frames; i++) Host.Step();
        // Unity logs a script's exception and goes on; here it fails the test.
        Assert.Empty(Host.errors);
    }

    public static string Printed { get { return Output.ToString(); } }
}
