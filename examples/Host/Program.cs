using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, then runs the frame loop and prints the state, level and
/// coins whenever they change, until the level played is won or lost (or five minutes of frames
/// have run). Progress is kept in PlayerPrefs, so the next start goes on from it.
/// </summary>
public static class Program
{
    const int MaxFrames = 15000;

    public static int Main()
    {
        Console.WriteLine("Saves in " + Application.persistentDataPath);
        GameControl gc = SceneBuilder.Build();
        int level = 0;
        string shown = null;
        for (int frame = 0; frame < MaxFrames; frame++)
        {
            EngineLoop.Step();
            if (frame == 0)
            {
                level = gc.curLv;
            }
            string now = gc.state + ", level " + gc.curLv + ", coins " + gc.coinNum;
            if (now != shown)
            {
                Console.WriteLine(Time.time.ToString("F2") + " s: " + now);
                shown = now;
            }
            if (gc.state != GameControl.GameState._Playing)
            {
                break;
            }
        }
        string end = gc.state == GameControl.GameState._Wining ? "won" : gc.state == GameControl.GameState._Playing ? "still running" : "lost";
        Console.WriteLine("Level " + level + " " + end);
        return 0;
    }
}
