/*
 * Checks that scene start loads saved coins, level and sign index into the controller, builds the
 * track, enters play, and moves the runner forward.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsTheSavesAndRunsTheLevel()
    {
        GameControl gc = Scene.Start(() =>
        {
            PlayerPrefs.SetInt("coin", 120);
            PlayerPrefs.SetInt("level", 2);
            PlayerPrefs.SetInt("signNum", 3);
        });
        Assert.Equal(120, gc.coinNum);
        Assert.Equal("120", gc.coinTxt.text);
        Assert.Equal(2, gc.curLv);
        Assert.True(gc.signmodule.panel.activeSelf);
        Assert.True(gc.signmodule.toggles[3].isOn);
        Assert.Equal(6, gc.drawModule.datas.Count);
        Assert.Single(gc.ownedSkins);
        Assert.Equal("over", gc.raceTrack.GetChild(0).GetChild(gc.raceTrack.GetChild(0).childCount - 1).tag);
        Assert.Equal(GameControl.GameState._Playing, gc.state);
        // Start has already run one frame, so this extra step must carry the runner beyond z 2.
        EngineLoop.Run(1);
        Assert.True(Scene.Runner.transform.position.z > 2);
    }
}
