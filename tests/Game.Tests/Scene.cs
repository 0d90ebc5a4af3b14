using System;
using System.IO;
using System.Net;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host's scene on fresh saves, with the web time stand-in behind http_proxy.
/// </summary>
public static class Scene
{
    static Scene()
    {
        var listener = TimeServer.Start(0);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
    }

    public static PlayerScript Runner => GameControl.instance.player.GetComponent<PlayerScript>();

    /// <summary>
    /// Clears the engine, points the saves at a new folder, lets `saves` write prefs, builds the
    /// scene and runs its first frame.
    /// </summary>
    public static GameControl Start(Action saves = null)
    {
        EngineLoop.Clear();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));
        saves?.Invoke();
        GameControl gc = SceneBuilder.Build();
        EngineLoop.Step();
        return gc;
    }
}
