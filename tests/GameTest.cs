using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one scene per process, as Unity is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start's scene in a fresh data folder and drives it with the start's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        foreach (string setting in new[] { "GAME_OFFLINE", "GAME_NO_RECORDING", "GAME_REFUSE_FACECAM" })
        {
            Environment.SetEnvironmentVariable(setting, null);
        }
    }

    protected static string Start(bool useLabelLayout = false)
    {
        GameScene.Build(useLabelLayout);
        return Do("show");
    }

    /// <summary>
    /// Starts past the first-start dialog, on the main menu.
    /// </summary>
    protected static void StartAtMainMenu()
    {
        Start();
        Do("press OK", "wait 0.5");
    }

    protected static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            GameScene.Run(command, output);
        }
        return output.ToString();
    }

    protected static string Screen()
    {
        return Do("show");
    }

    protected static T Find<T>(string name) where T : class
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public void Dispose()
    {
        Directory.Delete(DataDir, true);
    }
}
