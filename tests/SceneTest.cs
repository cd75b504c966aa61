using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a scene with the example's own code, drives it with the example's commands, and quits
/// at the end.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    protected SceneTest(string scene)
    {
        Console.SetOut(output);
        Scenes.Build(scene);
    }

    protected string Output => output.ToString();

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands)
            Program.Execute(command);
    }

    /// <summary>
    /// Runs frames until the condition holds, and returns the time then.
    /// </summary>
    protected static float StepUntil(Func<bool> condition)
    {
        for (int i = 0; i < 100 * Engine.StepsPerSecond && !condition(); i++)
            Engine.Step();
        Assert.True(condition());
        return Time.time;
    }

    public void Dispose()
    {
        Application.Quit();
        Console.SetOut(console);
    }
}
