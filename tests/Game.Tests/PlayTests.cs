/*
 * Drives the running game frame by frame through EngineLoop and checks what the runner, track,
 * traps, walls, doors, death flow, ads and items do. Most cases build a level with Play, which
 * writes track codes into the current level's entry in JsonWorker.levels and lets
 * GameControl.RetryLevel rebuild the track. Others start the scene with preferences written first
 * through Scene.Start. Time then advances with Run, Until or single Step calls, and assertions
 * reach scene objects by segment and face index through Seg and On. Shared state lives in Scene,
 * GameControl.instance, JsonWorker.levels, PlayerPrefs and Time.timeScale.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayHelpers;
using static PlayerScript;
using GS = GameControl.GameState;

/// <summary>
/// Helpers: a level made of given track codes, built and started by the game itself (RetryLevel);
/// elements put on a face as GameControl.AddSegment does. The runner starts at z 0 on face 0 and
/// runs +z at 3 units/s; the track turns at 3 s.
/// </summary>
static class PlayHelpers
{
    public static PlayerScript Runner => Scene.Runner;
    public static GameControl Control => GameControl.instance;
    public static float RunnerZ => Runner.transform.position.z;
    /// <summary>
    /// Math.Round on the widened double rounds a midpoint to the even neighbour, so 2.5 gives 2 and
    /// 3.5 gives 4.
    /// </summary>
    public static int Round(float f) => (int)System.Math.Round(f);
    /// <summary>
    /// Masks a single flag, so the result is true while that bit is set, whatever other buffs are
    /// active.
    /// </summary>
    public static bool Has(PlayerBuff b) => (Runner.buffState & b) != 0;
    public static void Run(float s) => EngineLoop.Run(s);
    /// <summary>
    /// The limit defaults to 3 s. Some callers assert the result; others, like Hop, ignore it and
    /// measure anyway.
    /// </summary>
    public static bool Until(System.Func<bool> f, float s = 3) => EngineLoop.RunUntil(f, s);

    /// <summary>n plain segments, with code c at segment i for each pair i, c.</summary>
    public static int[] Codes(int n, params int[] at)
    {
        // Every segment starts as code 1. For example, Codes(5, 1, 24) gives {1, 24, 1, 1, 1}.
        int[] t = Enumerable.Repeat(1, n).ToArray();
        // Reads index/code pairs two at a time. An odd count or an index of n or more throws
        // IndexOutOfRangeException.
        for (int k = 0; k < at.Length; k += 2) t[at[k]] = at[k + 1];
        return t;
    }

    public static GameControl Play(int[] t, System.Action saves = null)
    {
        GameControl gc = Scene.Start(saves);
        // Picks the entry from curLv with a wrap. For example, curLv 99 with 10 levels gives index
        // 98 % 10 = 8. The shared entry itself is changed.
        JsonWorker.levels[(gc.curLv - 1) % JsonWorker.levels.Count].tracks = t;
        // Must come after the write so that the rebuilt track uses the new codes.
        gc.RetryLevel();
        return gc;
    }

    /// <summary>
    /// Segment i is child i of the race track's first child, in build order.
    /// </summary>
    public static Transform Seg(int i) => Control.raceTrack.GetChild(0).GetChild(i);
    /// <summary>
    /// Returns the first element on face f of segment i. GetChild throws if that face is empty.
    /// </summary>
    public static Transform On(int i, int f) => Seg(i).GetChild(f).GetChild(0);
    /// <summary>
    /// The clone is parented to the face transform, and e indexes the trackElement prefab list.
    /// </summary>
    public static Transform Put(int i, int f, int e) => Object.Instantiate(Control.trackElement[e], Seg(i).GetChild(f));

    public static int Coins(int i)
    {
        // Counts only direct children carrying CoinScr, over all four faces.
        int n = 0;
        for (int f = 0; f < 4; f++)
            for (int c = 0; c < Seg(i).GetChild(f).childCount; c++)
                if (Seg(i).GetChild(f).GetChild(c).GetComponent<CoinScr>() != null) n++;
        return n;
    }

    /// <summary>The runner dies: the _Die step runs in the next frame.</summary>
    public static void Die()
    {
        Runner.state = PlayerState._Die;
        EngineLoop.Step();
    }

    /// <summary>Z of the landing less the trap's segment.</summary>
    public static int Hop(int trap)
    {
        // Waits up to 2 s for the jump to begin, then up to 2 s for it to end. For example,
        // landing at z 6 from segment 1 gives 5, and a negative result means the runner was sent
        // back.
        Until(() => Runner.state == PlayerState._Jump, 2);
        Until(() => Runner.state != PlayerState._Jump, 2);
        return Round(RunnerZ - trap);
    }
}

public class RunTests
{
    [Fact]
    public void RunnerRunsPicksUpCoinsAndTheTrackTurns()
    {
        // Puts code 2 at segment 2 and code 3 at segment 4. At 3 units/s, one second brings the
        // runner to z 3, past segment 2, so one coin has been taken.
        GameControl gc = Play(Codes(20, 2, 2, 4, 3));
        int c0 = gc.coinNum;
        Run(1);
        Assert.InRange(RunnerZ, 2.8f, 3.2f);
        Transform cam = Camera.main.transform;
        // The camera must sit 5 units behind the runner along its own forward axis.
        Assert.True((cam.position - (Runner.transform.position - cam.forward * 5)).magnitude < 0.01f);
        Assert.Equal(c0 + 1, gc.coinNum);
        // Both coin labels must show the same count as coinNum.
        Assert.Equal(gc.coinNum.ToString(), gc.coinTxt.text);
        Assert.Equal(gc.coinNum.ToString(), gc.coinTxt_cho.text);
        Run(2.1f);
        // By 3.1 s, the code 3 element on face 0 of segment 4 is gone, and rows 10 to 18 each hold
        // one coin.
        Assert.Equal(0, Seg(4).GetChild(0).childCount);
        for (int i = 10; i < 19; i++) Assert.Equal(1, Coins(i));
        // up.x rounding to -1 means the track has turned a quarter turn about z, from (0,1,0) to
        // (-1,0,0).
        Assert.Equal(-1, Round(gc.raceTrack.up.x));
        gc.RetryLevel();
        // One step after the restart is enough to bring the camera back to its offset.
        EngineLoop.Step();
        Assert.True((cam.position - (Runner.transform.position - cam.forward * 5)).magnitude < 0.01f);
    }

    [Fact]
    public void TrackTurnsForthThenBackButNotWhileLocked()
    {
        GameControl gc = Play(Codes(30));
        // With rotChangeRate 1, the first turn is done by 1.1 s instead of 3 s. The next turn, by
        // 2.1 s, brings up back to +y.
        gc.rotChangeRate = 1;
        Run(1.1f);
        Assert.Equal(-1, Round(gc.raceTrack.up.x));
        Run(1);
        Assert.Equal(1, Round(gc.raceTrack.up.y));
        // A half-degree tilt still reads as face 0.
        gc.raceTrack.Rotate(0, 0, -0.5f, Space.World);
        Assert.Equal(0, Runner.GetFaceNum());
        // While _LockRo is set, another second passes with no turn and floorAnim idle.
        Runner.AddBuff(PlayerBuff._LockRo);
        Run(1);
        Assert.Equal(1, Round(gc.raceTrack.up.y));
        Assert.False(gc.floorAnim.isPlaying);
    }

    [Fact]
    public void TreasureFillsFifteenRowsWhereALaneIsFree()
    {
        Play(Codes(20, 1, 3));
        // Puts element 2 on every face of row 10 and element 4 on every face of row 5.
        for (int f = 0; f < 4; f++) { Put(10, f, 2); Put(5, f, 4); }
        Transform box = On(1, 0);
        Assert.True(Until(() => box == null, 1));
        // The box at row 1 fills rows 1 to 15. Row 10 gets no coin because element 2 blocks every
        // lane there, while row 5 still gets one despite element 4, and rows after 15 get none.
        for (int i = 1; i < 20; i++) Assert.Equal(i <= 15 && i != 10 ? 1 : 0, Coins(i));
    }
}

public class TrapTests
{
    [Fact]
    public void DeadTrapDropsTheTileAndTheRunnerToDeath()
    {
        // Code 20 at segment 1 drops the runner at z of about 1. Within 0.5 s, both the tile and
        // the runner fall, and the game ends in _DyingPre after the tile has been destroyed.
        GameControl gc = Play(Codes(10, 1, 20));
        Transform tile = On(1, 0);
        Assert.True(Until(() => Runner.state == PlayerState._Drop, 1));
        Assert.InRange(RunnerZ, 0.9f, 1.1f);
        Run(0.5f);
        Assert.True(tile.position.y < 0.4f && Runner.transform.position.y < 0);
        Assert.True(Until(() => gc.state != GS._Playing, 3));
        Assert.True(tile == null);
        Assert.Equal(GS._DyingPre, gc.state);

        // Under _Avdtp (3 s) the first trap is run over; the one met after it drops the runner.
        gc = Play(Codes(20, 1, 20, 11, 20));
        // A rate of 100 keeps the track from turning within the 4 s wait.
        gc.rotChangeRate = 100;
        Runner.AddBuff(PlayerBuff._Avdtp);
        Assert.True(Until(() => Runner.state == PlayerState._Drop, 4));
        // Segment 11 is reached at about 11 / 3 ≈ 3.7 s, after the _Avdtp time has run out, so
        // that trap drops the runner.
        Assert.InRange(RunnerZ, 10.9f, 11.1f);
    }

    [Fact]
    public void EachTrapTypeActsWhenSteppedOn()
    {
        // Code 21 stops the runner with _Froze, shows buffPrefabs[3], marks the trap bStepped and
        // zeroes the z speed.
        GameControl gc = Play(Codes(10, 1, 21));
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Assert.True(Has(PlayerBuff._Froze) && Runner.buffPrefabs[3].activeSelf && On(1, 0).GetComponent<TrapScript>().bStepped);
        Assert.Equal(0, Runner.rig.velocity.z);

        // Code 22 sets _Mist and shows the mist, and the runner keeps running.
        gc = Play(Codes(10, 1, 22));
        Until(() => Has(PlayerBuff._Mist), 1);
        Assert.True(gc.mist.activeSelf);
        Assert.Equal(PlayerState._Normal, Runner.state);

        // After code 23 and one more step, the z speed is 6, twice the base 3 units/s.
        Play(Codes(10, 1, 23));
        Until(() => Has(PlayerBuff._Spdup), 1);
        EngineLoop.Step();
        Assert.Equal(6, Runner.rig.velocity.z, 3);

        // Code 24 at segment 1 lands the runner at z 6.
        Play(Codes(10, 1, 24));
        Assert.Equal(5, Hop(1));

        Play(Codes(10, 6, 25));
        // Placed just before the code 25 trap at segment 6, the runner lands back at z 1.
        Runner.transform.position = new Vector3(0, 0.5f, 5.5f);
        Assert.Equal(-5, Hop(6));
    }

    [Fact]
    public void JumpLengthFollowsWhatLiesAhead()
    {
        // A code 10 wall at segment 6 stretches the jump to land at z 7, beyond it.
        Play(Codes(10, 1, 24, 6, 10));
        Assert.Equal(6, Hop(1));
        // With only 7 segments, the jump lands at z 5, before the wall in the last segment.
        Play(Codes(7, 1, 24, 6, 10));
        Assert.Equal(4, Hop(1));
        // A code 2 at segment 6 leaves the normal landing at z 6.
        Play(Codes(10, 1, 24, 6, 2));
        Assert.Equal(5, Hop(1));
        // A 4-segment track caps the landing at z 3, its last segment.
        Play(Codes(4, 1, 24));
        Assert.Equal(2, Hop(1));
        // From the code 25 trap at segment 5, code 10 at segment 0 makes the runner land at z 1,
        // while code 2 there lets it land at z 0.
        foreach ((int code, int back) in new[] { (10, -4), (2, -5) })
        {
            Play(Codes(10, 0, code, 5, 25));
            Runner.transform.position = new Vector3(0, 0.5f, 4.5f);
            Assert.Equal(back, Hop(5));
        }
    }

    [Fact]
    public void ATrapFiresOnce()
    {
        // The freeze still holds 1.8 s later and has ended by 2.4 s, with the runner past z 2.
        Play(Codes(20, 1, 21));
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Run(1.8f);
        Assert.Equal(PlayerState._Stop, Runner.state);
        Run(0.6f);
        Assert.True(RunnerZ > 2);

        // Back on the trap at 2.8 s, before the track turns at 3 s.
        Play(Codes(20, 5, 25));
        // Just before the code 25 trap at segment 5, the runner is sent back to z 0.
        Runner.transform.position = new Vector3(0, 0.5f, 4.6f);
        Assert.Equal(-5, Hop(5));
        // Running 2.5 s from z 0 takes the runner over segment 5 again to about z 7.5, and the
        // trap must not act a second time.
        Run(2.5f);
        Assert.True(RunnerZ > 5.5f, "a backward trap sent the runner back again");
    }
}

public class WallTests
{
    [Fact]
    public void TransDoorHoldsTheRunnerThenLetsItOn()
    {
        Play(Codes(10));
        // Element 3 is put on face 0 of segment 2.
        Transform door = Put(2, 0, 3);
        door.localScale = new Vector3(0.15f, 0.01f, 0.15f);
        Assert.True(Until(() => Runner.state == PlayerState._Trans, 1));
        float z = RunnerZ;
        Run(0.3f);
        // The runner holds still during _Trans while the door plays "doortrans".
        Assert.Equal(z, RunnerZ);
        Assert.True(door.GetComponent<Animation>().IsPlaying("doortrans"));
        Run(0.3f);
        // About 0.6 s after entering _Trans, the door is destroyed and the runner moves on.
        Assert.True(door == null);
        Assert.Equal(PlayerState._Normal, Runner.state);
        Run(0.5f);
        Assert.True(RunnerZ > 2.2f);
    }

    [Fact]
    public void SideWallCrashesOnTheSideTheTurnNames()
    {
        // Turn 0 (even): a left wall is passed, a right one crashes.
        Play(Codes(10));
        // Puts element 2 on face 1 of segment 2 and face 3 of segment 4.
        Put(2, 1, 2);
        Transform right = Put(4, 3, 2);
        Assert.True(Until(() => Runner.state == PlayerState._Drop, 2));
        // The crash drops the runner between z 3.4 and 4, with x set to -0.65 and the wall made a
        // trigger.
        Assert.InRange(RunnerZ, 3.4f, 4);
        Assert.Equal(-0.65f, Runner.transform.position.x);
        Assert.True(right.GetComponent<Collider>().isTrigger);
        // Gravity is off at the crash and is turned back on within 0.6 s.
        Assert.False(Runner.rig.useGravity);
        Run(0.6f);
        Assert.True(Runner.rig.useGravity);

        // Turn 1 (odd): face 2 turns to the right and is passed, face 0 to the left and crashes.
        GameControl gc = Play(Codes(10));
        gc.rotChangeRate = 1;
        Put(4, 2, 2);
        Put(5, 0, 2);
        Assert.True(Until(() => Runner.state == PlayerState._Drop, 2));
        // timeCount 1 shows that exactly one turn has happened before the crash.
        Assert.Equal(1, gc.timeCount);
        Assert.InRange(RunnerZ, 4.4f, 5);
        // A crash into the opposite side sets x to +0.65.
        Assert.Equal(0.65f, Runner.transform.position.x);
    }

    [Fact]
    public void FrontWallsStopStunOrShowTheTrick()
    {
        // Code 14 at segment 2 stops the runner between z 1.2 and 1.5, with no _Dizz and no bounce
        // back.
        Play(Codes(10, 2, 14));
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Run(0.5f);
        Assert.Equal(PlayerState._Stop, Runner.state);
        Assert.InRange(RunnerZ, 1.2f, 1.5f);
        Assert.False(Has(PlayerBuff._Dizz));

        // Hitting code 14 at segment 3 after code 23 sped the runner up adds _Dizz and stops its
        // animation.
        Play(Codes(10, 1, 23, 3, 14));
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Assert.True(Has(PlayerBuff._Dizz));
        Assert.False(Runner.anim.isPlaying);

        // Code 13 plus element 2 on faces 1 and 2 of the same segment starts the trick. All three
        // walls are listed, and each shows its number.
        Play(Codes(10, 2, 13));
        Put(2, 1, 2);
        Put(2, 2, 2);
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Assert.True(Runner.bStartPlayTrick);
        Assert.Equal(3, Runner.trickNumWalls.Count);
        Assert.All(Runner.trickNumWalls, w => Assert.True(w.showTrickNum.activeSelf));
    }

    [Fact]
    public void StrongBreaksAndAvdwlPassesWalls()
    {
        Play(Codes(10));
        // Element 2 on face 3 would crash the runner without _Strong. With _Strong, it is broken
        // and removed, and the runner stays _Normal.
        Put(2, 3, 2);
        Runner.AddBuff(PlayerBuff._Strong);
        Run(1.2f);
        Assert.Equal(PlayerState._Normal, Runner.state);
        Assert.Equal(0, Seg(2).GetChild(3).childCount);

        Play(Codes(10, 2, 14));
        Transform side = Put(3, 3, 2);
        // With _Avdwl, the runner passes both the code 14 wall and the side wall, and both
        // colliders become triggers.
        Runner.AddBuff(PlayerBuff._Avdwl);
        Run(1.5f);
        Assert.Equal(PlayerState._Normal, Runner.state);
        Assert.True(RunnerZ > 4);
        Assert.True(On(2, 0).GetComponent<Collider>().isTrigger && side.GetComponent<Collider>().isTrigger);
    }

    [Fact]
    public void WallWarnsAsTheRunnerNearsAndShrinksAway()
    {
        Play(Codes(12, 8, 10));
        WallScript wall = On(8, 0).GetComponent<WallScript>();
        Animator warn = wall.transform.GetChild(0).GetComponent<Animator>();
        // "wallshow" starts on the first frame.
        EngineLoop.Step();
        Assert.True(wall.GetComponent<Animation>().IsPlaying("wallshow"));
        Run(0.3f);
        // At 0.3 s the runner is near z 1, and the warning is still off. By 1 s it is near z 3, 5
        // units from the wall, and the warning is on.
        Assert.False(warn.GetBool("bPlay"));
        Run(0.7f);
        Assert.True(warn.GetBool("bPlay"));
        Runner.trickNumWalls.Add(wall);
        // PlayShrink destroys the wall between 0.3 and 0.6 s and removes it from trickNumWalls.
        wall.PlayShrink();
        Run(0.3f);
        Assert.True(wall != null);
        Run(0.3f);
        Assert.True(wall == null);
        Assert.Empty(Runner.trickNumWalls);
    }
}

public class EndTests
{
    [Fact]
    public void EveryShippedLevelIsWonFromItsStartWithNoInput()
    {
        // Starts each level through the saved "level" value, from 1 to the list count, and gives
        // it up to 30 s with no input. The do-while runs level 1 even for an empty list.
        int lv = 0;
        do
        {
            lv++;
            GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("level", lv));
            Until(() => gc.state != GS._Playing, 30);
            Assert.True(gc.state == GS._Wining, "level " + lv + " ends " + gc.state);
        } while (lv < JsonWorker.levels.Count);
    }

    [Fact]
    public void ReachingTheEndRaisesTheDoorAndWins()
    {
        // With 4 segments, the ending door stands at segment index 4, at z 4, and entering it sets
        // _TransState with _LockRo.
        GameControl gc = Play(Codes(4));
        Assert.True(Until(() => Runner.state == PlayerState._Trans, 2));
        Assert.True(Has(PlayerBuff._LockRo));
        Assert.Equal(DoorScript.DoorType._Ending, On(4, 0).GetComponent<DoorScript>().type);
        Assert.Equal(4, Seg(4).position.z, 3);
        Assert.True(Until(() => gc.state == GS._Wining, 2));
        Assert.True(gc.uiWining.activeSelf && !gc.uiPlaying.activeSelf && gc.uiIntro.activeSelf);
        // Winning level 1 saves 2 as the next level.
        Assert.Equal(2, PlayerPrefs.GetInt("level"));
        Assert.False(gc.bgmSource.isPlaying);
        Assert.Equal(PlayerState._Wait, Runner.state);
        Assert.True(RunnerZ < 4);
        // GotoNextLevel saves coinNum under "coin".
        gc.coinNum = 42;
        gc.GotoNextLevel();
        Assert.Equal(GS._Playing, gc.state);
        Assert.Equal(42, PlayerPrefs.GetInt("coin"));
        // The rebuilt track has one segment per code before the first 0. For example, {1,2,3,0,1}
        // gives 3.
        Assert.Equal(JsonWorker.levels[1].tracks.TakeWhile(c => c != 0).Count(), gc.raceTrack.GetChild(0).childCount);
    }

    [Fact]
    public void WinnersLevelIsCappedAt99AndTheInterstitialLeadsOn()
    {
        // Winning at level 99 keeps 99 saved and leaves uiIntro hidden.
        GameControl gc = Play(Codes(2), () => PlayerPrefs.SetInt("level", 99));
        Assert.True(Until(() => gc.state == GS._Wining, 2));
        Assert.Equal(99, gc.curLv);
        Assert.Equal(99, PlayerPrefs.GetInt("level"));
        Assert.False(gc.uiIntro.activeSelf);
        gc.retryCount = 1;
        // The interstitial request pauses time at 0. Within 0.1 s, play resumes at scale 1 with
        // retryCount reset to 0.
        SDKManager.GetInstance().ADcode = 105;
        SDKManager.GetInstance().RequestAds(AdType.ShowInterstitialAd, 100);
        Assert.Equal(0, Time.timeScale);
        Run(0.1f);
        Assert.Equal(GS._Playing, gc.state);
        Assert.Equal(0, gc.retryCount);
        Assert.Equal(1, Time.timeScale);
    }
}

public class DeathTests
{
    [Fact]
    public void FallingToDeathShowsTheDeathPageAndItsCountdown()
    {
        GameControl gc = Play(Codes(10));
        // Removing segment 1 leaves a gap for the runner to fall through.
        Object.DestroyImmediate(Seg(1).gameObject);
        gc.coinNum = 30;
        // The death flow must empty Testbin, so a stray child is added to it here.
        new GameObject("Junk").transform.parent = GameObject.Find("Testbin").transform;
        Assert.True(Until(() => Runner.state == PlayerState._Drop, 1));
        Assert.True(Runner.anim.IsPlaying("playerFall"));
        Assert.True(Until(() => gc.state != GS._Playing, 3));
        Assert.Equal(GS._DyingPre, gc.state);
        // Without a revive, the death page shows the watch button and countdown, hides the revive
        // button and skip, and stops the music.
        Assert.True(gc.uiDyingPre.activeSelf && gc.dieWatch.activeSelf && gc.dieCountdown.activeSelf);
        Assert.False(gc.rejuButton.activeSelf || gc.bgmSource.isPlaying || gc.dieSkip.activeSelf);
        Assert.Equal(30, PlayerPrefs.GetInt("coin"));
        Assert.Equal(0, GameObject.Find("Testbin").transform.childCount);
        Assert.Equal(PlayerState._Wait, Runner.state);
        // The runner is parked at the start in _Wait.
        Assert.Equal(new Vector3(0, 0.5f, 0), Runner.transform.position);
        watchVideoScript wv = gc.dieWatch.GetComponent<watchVideoScript>();
        Run(2.1f);
        // After 2.1 s, the countdown reads 7 and the skip button has appeared.
        Assert.Equal("7", wv.countdownTxt.text);
        Assert.True(gc.dieSkip.activeSelf);
        // The rest of the 10 s, shortened (a value that lands exactly on 0 never times out).
        wv.countdown = 0.11f;
        Run(0.2f);
        Assert.Equal(GS._Dying, gc.state);
    }

    static GameControl Dead(int item, int retries)
    {
        // Saves item as equipped and adds one of it, so the revive rule can be checked for each
        // item and retry count.
        GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("eqpitem", item));
        gc.inventroy.AddItem(item, 1);
        gc.retryCount = retries;
        Die();
        return gc;
    }

    [Fact]
    public void ReviveIsOfferedOnlyWithItem1AndNoRetryYet()
    {
        // Item 2 offers no revive. Item 1 after a retry goes straight to _Dying, with the
        // countdown text hidden.
        GameControl gc = Dead(2, 0);
        Assert.False(gc.bShowReju || gc.rejuButton.activeSelf);
        gc = Dead(1, 1);
        Assert.False(gc.bShowReju || gc.rejuButton.activeSelf);
        Assert.Equal(GS._Dying, gc.state);
        Assert.False(gc.dieWatch.GetComponent<watchVideoScript>().countdownTxt.gameObject.activeSelf);

        gc = Dead(1, 0);
        Assert.True(gc.bShowReju && gc.rejuButton.activeSelf);
        Assert.False(gc.dieWatch.activeSelf || gc.dieCountdown.activeSelf);
        // The revive button stays for about 3 s, then gives way to the watch button and countdown.
        Run(2.9f);
        Assert.True(gc.rejuButton.activeSelf);
        Run(0.2f);
        watchVideoScript wv = gc.dieWatch.GetComponent<watchVideoScript>();
        Assert.False(gc.rejuButton.activeSelf);
        Assert.True(gc.dieWatch.activeSelf && gc.dieCountdown.activeSelf);
        Assert.Equal(gc.OnRetryClick, wv.OnClickReju);
        // Reviving with the item uses it up, counts a retry and resumes play.
        wv.OnItemRejuClick();
        Assert.Equal(1, gc.retryCount);
        Assert.Null(gc.inventroy.FindFirstItem(1));
        Assert.Equal(GS._Playing, gc.state);
        Assert.Equal(PlayerState._Normal, Runner.state);
    }

    [Fact]
    public void DeathRaisesTheSavedCoinsButNeverLowersThem()
    {
        // Each entry lists saved, current and expected kept coins. For example, 50 and 80 keep 80,
        // while 100 and 80 keep 100.
        foreach ((int saved, int now, int kept) in new[] { (50, 80, 80), (100, 80, 100) })
        {
            GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("coin", saved));
            gc.coinNum = now;
            Die();
            Assert.Equal(kept, PlayerPrefs.GetInt("coin"));
        }
    }

    [Fact]
    public void FullScreenAdOnDeathOnlyFromLevel3WhenReadyAndNotCooling()
    {
        // Only level 3 without cooldown shows the ad, pausing time and hiding the death page.
        // After 0.06 s, the page shows at scale 1, and the cooldown flag is set if an ad was shown
        // or one was already cooling.
        foreach ((int lv, bool cooling, bool ad) in new[] { (3, false, true), (2, false, false), (3, true, false) })
        {
            GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("level", lv));
            EngineLoop.Step();
            Assert.True(gc.fsReady);
            SDKManager.GetInstance().bFsCd = cooling;
            Die();
            Assert.Equal(ad ? 0 : 1, Time.timeScale);
            Assert.Equal(!ad, gc.uiDyingPre.activeSelf);
            Run(0.06f);
            Assert.True(gc.uiDyingPre.activeSelf && Time.timeScale == 1 && SDKManager.GetInstance().bFsCd == (ad || cooling));
        }
        Scene.Start(() => PlayerPrefs.SetInt("level", 3));
        EngineLoop.Step();
        Die();
        // An ad failure message brings back the death page and normal time at once.
        GameObject.Find("SDKManager").SendMessage("onAdFailed", "200");
        Assert.True(Control.uiDyingPre.activeSelf && Time.timeScale == 1);
    }

    [Fact]
    public void RetryGoesThroughTheRewardedAdOrAtOnce()
    {
        GameControl gc = Scene.Start();
        Die();
        // With no cached video, retry counts and resumes play at once.
        gc.vaCached = false;
        gc.OnRetryClick();
        Assert.Equal(1, gc.retryCount);
        Assert.Equal(GS._Playing, gc.state);
        Assert.False(gc.dieWatch.activeSelf);

        Die();
        Assert.Equal(GS._Dying, gc.state);
        // With a cached video, retry counts and pauses time, and play resumes only after onAdClick
        // and 0.06 s.
        gc.vaCached = true;
        gc.OnRetryClick();
        Assert.Equal(2, gc.retryCount);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(GS._Dying, gc.state);
        SDKManager.GetInstance().onAdClick("300");
        Run(0.06f);
        Assert.Equal(GS._Playing, gc.state);
        Assert.Equal(PlayerState._Normal, Runner.state);
    }
}

public class BuffItemTests
{
    [Fact]
    public void ItemBuffBlinksNearItsEndThenEnds()
    {
        // Item 5 grants _Avdwl through buffPrefabs[1]. The effect is visible at 2.2 s, hidden at
        // 2.4 s as it blinks, still on at 4.9 s, and gone with the buff by 5.1 s.
        GameControl gc = Play(Codes(20), () => PlayerPrefs.SetInt("eqpitem", 5));
        gc.inventroy.AddItem(5, 1);
        GameObject fx = Runner.buffPrefabs[1];
        Runner.OnItemClick(Runner.equipImg.transform);
        Run(2.2f);
        Assert.True(fx.activeSelf && Has(PlayerBuff._Avdwl));
        Run(0.2f);
        Assert.False(fx.activeSelf);
        Run(2.5f);
        Assert.True(Has(PlayerBuff._Avdwl));
        Run(0.2f);
        Assert.False(Has(PlayerBuff._Avdwl) || fx.activeSelf);
        Assert.Empty(Runner.buffs);
        // At the end, the effect's forward axis points along -z.
        Assert.Equal(-1, (fx.transform.localRotation * Vector3.forward).z, 3);
    }

    [Fact]
    public void BuffRefreshKeepsOneEntryAndExpiryFreesTheRunner()
    {
        Play(Codes(20, 1, 21));
        Assert.True(Until(() => Runner.state == PlayerState._Stop, 1));
        Run(1);
        // A refresh about 1 s into the freeze keeps a single buff entry. The runner is still
        // frozen 2.5 s after onset, past the usual 1.8 to 2.4 s, and is freed within the next
        // second.
        Runner.AddBuff(PlayerBuff._Froze);
        Assert.Single(Runner.buffs);
        Run(1.5f);
        Assert.True(Runner.state == PlayerState._Stop && Has(PlayerBuff._Froze));
        Assert.True(Until(() => !Has(PlayerBuff._Froze), 1));
        Assert.Equal(PlayerState._Normal, Runner.state);
        Assert.False(Runner.buffPrefabs[3].activeSelf);
        Assert.True(Runner.anim.IsPlaying("playerWalk"));

        // Codes 23, 22 and 14 in rows 1 to 3 bring speed, then mist, then a dizzying hit. Dizz
        // ends within 2.5 s, while the mist stays.
        Play(Codes(10, 1, 23, 2, 22, 3, 14));
        Assert.True(Until(() => Has(PlayerBuff._Dizz), 1));
        Assert.True(Until(() => !Has(PlayerBuff._Dizz), 2.5f));
        Assert.False(Runner.buffPrefabs[4].activeSelf);
        Assert.True(Runner.anim.IsPlaying("playerWalk") && Control.mist.activeSelf);

        Runner.AddBuff(PlayerBuff._Magni);
        // Death clears every buff, the mask, the effects and the mist.
        Die();
        Assert.Empty(Runner.buffs);
        Assert.Equal((PlayerBuff)0, Runner.buffState);
        Assert.False(Runner.buffPrefabs[0].activeSelf || Control.mist.activeSelf);
    }

    [Fact]
    public void EquippedItemIsUsedOnceARunAndReloadedOnRetry()
    {
        GameControl gc = Play(Codes(20, 6, 2));
        // Two of item 3 are equipped from slot 0. Two element 1 pieces are put on face 2 of rows 2
        // and 3.
        gc.inventroy.AddItem(3, 2);
        gc.inventroy.slots[0].OnEquipClick();
        gc.RetryLevel();
        Put(2, 2, 1);
        Put(3, 2, 1);
        UnityEngine.UI.Button btn = Runner.equipImg.GetComponent<UnityEngine.UI.Button>();
        Assert.True(Runner.equipImg.gameObject.activeSelf && btn.interactable);
        int c0 = gc.coinNum;
        Runner.OnItemClick(Runner.equipImg.transform);
        // One use takes one item, disables the button and adds _Magni.
        Assert.Equal(1, gc.inventroy.slots[0].num);
        Assert.False(btn.interactable);
        Assert.True(Has(PlayerBuff._Magni));
        EngineLoop.Step();
        // After one step, the coin at row 6 is not yet pulled in. Within 0.4 s, both nearby pieces
        // have been collected.
        Assert.False(On(6, 0).GetComponent<CoinScr>().bAttract);
        Run(0.4f);
        Assert.Equal(c0 + 2, gc.coinNum);
        gc.RetryLevel();
        // RetryLevel re-enables the button for the next run.
        Assert.True(btn.interactable);
    }

    [Fact]
    public void SlotsKeepOneChosenAndOneEquipped()
    {
        GameControl gc = Scene.Start();
        var s = gc.inventroy.slots;
        gc.inventroy.AddItem(2, 1);
        gc.inventroy.AddItem(3, 1);
        // Slot 2 holds nothing, so clicking it leaves slot 1 chosen. Clicking slot 1 again
        // unchooses it.
        s[0].OnSlotClick();
        s[1].OnSlotClick();
        s[2].OnSlotClick();
        Assert.True(!s[0].bChosen && s[1].bChosen && !s[2].bChosen);
        Assert.True(s[1].transform.parent.parent.GetChild(0).gameObject.activeSelf);
        s[1].OnSlotClick();
        Assert.False(s[1].bChosen);
        // Equipping slot 1 unequips slot 0 and saves item id 3. Clicking it again saves -1 and
        // clears Runner.equipped.
        s[0].OnEquipClick();
        s[1].OnEquipClick();
        Assert.True(!s[0].bEquipped && s[1].bEquipped);
        Assert.Equal(3, PlayerPrefs.GetInt("eqpitem"));
        Assert.Equal(3, Runner.equipped.id);
        s[1].OnEquipClick();
        Assert.Equal(-1, PlayerPrefs.GetInt("eqpitem"));
        Assert.Null(Runner.equipped);
        s[0].OnEquipClick();
        // An empty slot forced to equipped is cleared on click, and -1 stays saved.
        s[2].bEquipped = true;
        s[2].OnEquipClick();
        Assert.False(s[2].bEquipped);
        Assert.Equal(-1, PlayerPrefs.GetInt("eqpitem"));
    }

    [Fact]
    public void EachItemDoesItsOwnThing()
    {
        GameControl gc = Play(Codes(20));
        // Items 1 to 6 land in slots 0 to 5 in order. adds lists the new flags each one should
        // raise.
        for (int i = 1; i <= 6; i++) gc.inventroy.AddItem(i, 1);
        PlayerBuff[] adds = { 0, 0, PlayerBuff._Magni, PlayerBuff._Strong, PlayerBuff._Avdwl, PlayerBuff._Avdtp };
        for (int i = 1; i <= 6; i++)
        {
            gc.inventroy.slots[i - 1].OnEquipClick();
            gc.RetryLevel();
            Runner.bStartPlayTrick = true;
            PlayerBuff before = Runner.buffState;
            Runner.OnItemClick(Runner.equipImg.transform);
            Assert.Equal(adds[i - 1], Runner.buffState & ~before);
            // Only item 1 stays in the bag after use.
            Assert.Equal(i == 1, gc.inventroy.FindFirstItem(i) != null);
            // Only items 2 and 5 clear bStartPlayTrick.
            Assert.Equal(i != 2 && i != 5, Runner.bStartPlayTrick);
            if (i != 2) continue;
            Transform bull = GameObject.Find("ItemBull(Clone)").transform;
            // Item 2 spawns ItemBull one unit ahead of the runner, under raceTrack.
            Assert.Equal(new Vector3(0, 0, RunnerZ + 1), bull.position);
            Assert.Equal(gc.raceTrack, bull.parent);
        }
    }

    [Fact]
    public void ResetEquipmentUnequipsWhenTheBagHasNoneLeft()
    {
        foreach (int n in new[] { 1, 2 })
        {
            GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("eqpitem", 4));
            // With one of item 4, the use at start empties the bag, so death unequips it and saves
            // -1. With two, it stays equipped and its button returns after RetryLevel.
            gc.inventroy.AddItem(4, n);
            Runner.OnItemClick(Runner.equipImg.transform);
            Die();
            Assert.Equal(n == 1 ? -1 : 4, PlayerPrefs.GetInt("eqpitem"));
            Assert.Equal(n == 1, Runner.equipped == null);
            gc.RetryLevel();
            Assert.Equal(n == 2, Runner.equipImg.gameObject.activeSelf);
        }
    }
}
