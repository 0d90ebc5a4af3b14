/*
 * Drives the game end to end through xUnit. Each test builds a scene with Scene.Start, and some
 * pass it an action that seeds PlayerPrefs first. It then advances engine time with
 * EngineLoop.Step, Run or RunUntil and checks coins, inventory, skins, panels and saved prefs. The
 * groups cover the shop, the daily sign-in panel with its web date lookup, the lucky-draw wheel,
 * ad callbacks routed by SDKManager's ADcode, skin unlocking and previews, and item and trap
 * effects. Menu flattens inventory and skin state into short strings so a whole state compares in
 * one assert.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static JsonWorker;

public class ShopTests
{
    [Fact]
    public void ShopBuysTheChosenItemAndSavesTheBag()
    {
        // Starts with 500 coins; slot 1 holds item 2, so buying it leaves 400 and the bag "2x1",
        // which puts that item's price at 100.
        GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("coin", 500));
        gc.shop.slots[1].OnShopSlotClick();
        gc.shop.OnPurchaseClick(new GameObject("Btn").transform);
        Assert.Equal(400, gc.coinNum);
        Assert.Equal(400, PlayerPrefs.GetInt("coin"));
        Assert.Equal("400", gc.coinTxt.text);
        Assert.Equal("400", gc.shop.cointxt.text);
        Assert.Equal("2x1", Menu.Bag(gc));
        // The bag file is deleted after the purchase, so the check below proves that leaving the
        // shop writes it again.
        string bag = Path.Combine(Application.persistentDataPath, "inventroy.json");
        File.Delete(bag);
        gc.shop.panel.SetActive(true);
        gc.shop.OnBackClick();
        Assert.False(gc.shop.panel.activeSelf);
        Assert.Contains("\"itemID\":2,\"num\":1", File.ReadAllText(bag));
    }

    [Fact]
    public void ShopRefusesWhenShortOrNoneChosenAndShowsShortPricesRed()
    {
        GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("coin", 150));
        Shop shop = gc.shop;
        Color red = new Color(1, 0.4f, 0.4f);
        // ChooseTest chose the first slot: item 1 at 300; item 3 costs exactly 150.
        Assert.Equal(1, shop.chosenid);
        Assert.Equal("复活", shop.chosen_name.text);
        // With 150 coins only item 1 is short; item 3's price equals the coins and still shows
        // white, so an equal balance counts as enough.
        Assert.Equal(red, shop.slots[0].equipTxt.color);
        Assert.Equal(Color.white, shop.slots[1].equipTxt.color);
        Assert.Equal(Color.white, shop.slots[2].equipTxt.color);
        // Buying item 1 at 300 with 150 coins is refused, and coins and bag stay as they were.
        shop.OnPurchaseClick(new GameObject("Btn").transform);
        Assert.Equal(150, gc.coinNum);
        Assert.Equal("", Menu.Bag(gc));

        shop.slots[1].OnShopSlotClick();
        Assert.False(shop.slots[0].bChosen);
        Assert.False(Menu.Highlight(shop.slots[0]));
        Assert.True(Menu.Highlight(shop.slots[1]));
        Assert.Equal(2, shop.chosenid);
        // Clicking the chosen slot again clears the choice to -1 and hides the chosen panel, after
        // which a purchase does nothing.
        shop.slots[1].OnShopSlotClick();
        Assert.Equal(-1, shop.chosenid);
        Assert.False(shop.ui_chosen.activeSelf);
        shop.OnPurchaseClick(new GameObject("Btn").transform);
        Assert.Equal(150, gc.coinNum);
        Assert.Equal("", Menu.Bag(gc));
    }
}

public class SignInTests
{
    [Fact]
    public void SignPanelMarksTheDayAndGivesItsReward()
    {
        // With signNum 3, toggle 3 (the day being signed now) is on with the signed sprites and
        // the stamp animation, toggle 2 is on without animation, and toggle 4 stays unmarked.
        GameControl gc = Scene.Start(() => PlayerPrefs.SetInt("signNum", 3));
        Signup sign = gc.signmodule;
        SignToggle day3 = sign.toggles[3].GetComponent<SignToggle>(), day4 = sign.toggles[4].GetComponent<SignToggle>();
        Assert.True(sign.toggles[2].isOn && sign.toggles[3].isOn && !sign.toggles[4].isOn);
        Assert.Same(day3.bg_signed, day3.img_bg.sprite);
        Assert.Same(day3.reward_signed, day3.img_reward.sprite);
        Assert.True(day3.sign.activeSelf);
        Assert.True(day3.sign.GetComponent<Animation>().IsPlaying("signmarkanim"));
        Assert.False(sign.toggles[2].GetComponent<SignToggle>().sign.GetComponent<Animation>().isPlaying);
        Assert.False(day4.sign.activeSelf);
        Assert.False(sign.skip.activeSelf);
        // The double-reward button follows gc.vaCached: it is enabled after the first step caches
        // an ad, and disabled one step after the flag is cleared.
        EngineLoop.Step();
        Assert.True(sign.dbReward.interactable);
        gc.vaCached = false;
        EngineLoop.Step();
        Assert.False(sign.dbReward.interactable);
        // Skip stays hidden through 4.8 s and shows by 5.1 s, so its delay lies between the two.
        EngineLoop.Run(4.8f);
        Assert.False(sign.skip.activeSelf);
        EngineLoop.Run(0.3f);
        Assert.True(sign.skip.activeSelf);

        int coins = gc.coinNum;
        // Skipping takes the day-3 reward of 200 coins, stores signNum 4 and closes the panel.
        sign.OnSkipClick();
        Assert.Equal(coins + 200, gc.coinNum);
        Assert.Equal(gc.coinNum.ToString(), gc.coinTxt_cho.text);
        Assert.Equal(4, PlayerPrefs.GetInt("signNum"));
        Assert.False(sign.panel.activeSelf);
    }

    [Fact]
    public void SignRewardsByDayNormalAndDoubled()
    {
        // Each entry is "coins bag skins" after that day. The doubled run doubles item counts and
        // coins and adds coins on the skin days (200 on day 1, 500 on day 6), while skins stay
        // single.
        string[] normal =
        {
            "0 1x1 0", "0 1x1 0,20", "0 1x1,2x5 0,20", "200 1x1,2x5 0,20", "200 1x1,2x5,4x3 0,20",
            "200 1x1,2x5,4x3,6x2 0,20", "200 1x1,2x5,4x3,6x2 0,5,20",
        };
        string[] doubled =
        {
            "0 1x2 0", "200 1x2 0,20", "200 1x2,2x10 0,20", "600 1x2,2x10 0,20", "600 1x2,2x10,4x6 0,20",
            "600 1x2,2x10,4x6,6x4 0,20", "1100 1x2,2x10,4x6,6x4 0,5,20",
        };
        var owned = new System.Collections.Generic.List<int>();
        foreach (bool twice in new[] { false, true })
        {
            GameControl gc = Scene.Start();
            for (int day = 0; day < 7; day++)
            {
                // The panel opens each day; no rewarded ad is ready before the second frame, so the
                // double is given at once.
                gc.signmodule.panel.SetActive(true);
                if (twice) gc.signmodule.OnDoubleRewardClick();
                else gc.signmodule.OnSkipClick();
                Assert.Equal((twice ? doubled : normal)[day], gc.coinNum + " " + Menu.Bag(gc) + " " + Menu.Skins());
            }
            Assert.Equal(7, PlayerPrefs.GetInt("signNum"));
            Assert.False(gc.signmodule.panel.activeSelf);
            // Lets the close finish before counting; 3 is the starting skin plus the two won.
            EngineLoop.Run(0.2f);
            owned.Add(gc.ownedSkins.Count);
            LoadModels();
            Assert.Equal("0,5,20", Menu.Skins());
        }
        // SavingModel's rebuild of the owned skins must survive the panel's closing.
        Assert.Equal(new[] { 3, 3 }, owned);
    }

    /// <summary>
    /// Reads Signup's private today field; AwaitDate treats its default value as no date yet.
    /// </summary>
    static readonly FieldInfo today = typeof(Signup).GetField("today", BindingFlags.NonPublic | BindingFlags.Instance);

    static void AwaitDate(Signup s)
    {
        // Polls up to 500 times, 10 ms apart with one engine step each (about five seconds), then
        // requires the date found to be today's local date.
        for (int i = 0; i < 500 && (DateTime)today.GetValue(s) == default; i++)
        {
            Thread.Sleep(10);
            EngineLoop.Step();
        }
        Assert.Equal(DateTime.Now.Date, ((DateTime)today.GetValue(s)).Date);
    }

    [Fact]
    public void WebSignInOnceADayWithTheGift()
    {
        GameControl gc = Scene.Start();
        AwaitDate(gc.signmodule);
        // The first sign-in of the day stores signNum 1, today's date and item 1, and marks toggle
        // 0; a second click the same day changes nothing.
        gc.signmodule.OnSignClick();
        Assert.Equal(1, PlayerPrefs.GetInt(Signup.SignNumPrefs));
        Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString(Signup.SignDataPrefs)).Date);
        Assert.Equal("1x1", Menu.Bag(gc));
        Assert.Equal(1, gc.signNum);
        Assert.True(gc.signmodule.toggles[0].isOn);
        gc.signmodule.OnSignClick();
        Assert.Equal(1, PlayerPrefs.GetInt(Signup.SignNumPrefs));
        Assert.Equal("1x1", Menu.Bag(gc));
        Assert.Equal(1, gc.signNum);
    }

    [Fact]
    public void WebSignInCleansAnEarlierWeekAndKeepsThisOne()
    {
        // A save from seven days back is dropped: the signNum key is deleted and toggle 1 is off,
        // so the next sign-in starts again at 1.
        GameControl gc = Scene.Start(() => Saved(DateTime.Now.AddDays(-7)));
        AwaitDate(gc.signmodule);
        Assert.False(PlayerPrefs.HasKey(Signup.SignNumPrefs));
        Assert.False(gc.signmodule.toggles[1].isOn);
        gc.signmodule.OnSignClick();
        Assert.Equal(1, PlayerPrefs.GetInt(Signup.SignNumPrefs));

        // A save of three days dated today is kept and counts as signed, so another click leaves
        // 3.
        gc = Scene.Start(() => Saved(DateTime.Now));
        AwaitDate(gc.signmodule);
        Assert.Equal(3, PlayerPrefs.GetInt(Signup.SignNumPrefs));
        Assert.True(gc.signmodule.toggles[2].isOn);
        gc.signmodule.OnSignClick();
        Assert.Equal(3, PlayerPrefs.GetInt(Signup.SignNumPrefs));

        // Offline the device clock stands in; a week holds no more sign-ins than toggles.
        string proxy = Environment.GetEnvironmentVariable("http_proxy");
        // Routes the web request through a local proxy address so the date comes from the device
        // clock; the finally block restores the variable for other tests.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        try
        {
            gc = Scene.Start(() => { Saved(DateTime.Now); PlayerPrefs.SetInt(Signup.SignNumPrefs, 7); });
            AwaitDate(gc.signmodule);
        }
        finally { Environment.SetEnvironmentVariable("http_proxy", proxy); }
        Assert.True(gc.signmodule.toggles[6].isOn);
        // Moving today to tomorrow makes a new sign-in due, yet with seven days stored the count
        // stays at 7.
        today.SetValue(gc.signmodule, DateTime.Now.AddDays(1));
        gc.signmodule.OnSignClick();
        Assert.Equal(7, PlayerPrefs.GetInt(Signup.SignNumPrefs));
    }

    static void Saved(DateTime at)
    {
        PlayerPrefs.SetInt(Signup.SignNumPrefs, 3);
        PlayerPrefs.SetString(Signup.SignDataPrefs, at.ToString());
    }
}

public class WheelTests
{
    /// <summary>Runs the spin to its end; the index of the slice now on top.</summary>
    static int Land(GameControl gc)
    {
        // Waits up to 15 s for the present page. A slice is on top when its world z angle is
        // within 0.5 degrees of 0, so |z - 180| exceeds 179.5 (for example 359.7 or 0.2).
        Assert.True(EngineLoop.RunUntil(() => gc.uiPresent.activeSelf, 15));
        Transform board = gc.drawModule.transform;
        return Enumerable.Range(0, board.childCount).Single(k => Math.Abs(board.GetChild(k).eulerAngles.z - 180) > 179.5f);
    }

    [Fact]
    public void LuckyDrawSpinsLandsOnTheDrawnSliceAndGivesThePresent()
    {
        UnityEngine.Random.InitState(7);
        GameControl gc = Scene.Start();
        Turntable wheel = gc.drawModule;
        Assert.Equal(6, wheel.transform.childCount);
        // A spin records the day's draw in dttoday and disables the button until the wait ends.
        wheel.OnClickLuckdraw(new GameObject("Btn").transform);
        Assert.Equal(1, PlayerPrefs.GetInt("dttoday"));
        Assert.False(wheel.but.interactable);
        int k = Land(gc);
        // Each slice label shows its data's Explain text, and the present equals the landed
        // slice's item and count.
        Assert.Equal(wheel.datas[k].Explain, wheel.transform.GetChild(k).GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal((wheel.datas[k].itemID, wheel.datas[k].num), (gc.presid, gc.presnum));
        PresentScript page = gc.uiPresent.GetComponent<PresentScript>();
        Assert.Equal("X" + gc.presnum, page.presNum.text);
        Assert.Same(gc.inventroy.itemimgs[gc.presid], page.presItem.sprite);
        Assert.False(page.skipBtn.activeSelf);
        EngineLoop.Run(3.1f);
        Assert.True(page.skipBtn.activeSelf);

        int had = Menu.Have(gc, gc.presid);
        // ShowPresPage closes the page and adds the present once. GetDoublePresent then adds twice
        // more, so the holding grows by 3 * presnum in all (coins when presid is 0).
        gc.ShowPresPage();
        Assert.False(gc.uiPresent.activeSelf);
        Assert.Equal(had + gc.presnum, Menu.Have(gc, gc.presid));
        gc.GetDoublePresent();
        Assert.Equal(had + 3 * gc.presnum, Menu.Have(gc, gc.presid));
        Assert.False(wheel.but.interactable);
        // The draw button returns once 24 s of engine time have passed.
        EngineLoop.Run(24);
        Assert.True(wheel.but.interactable);
    }

    [Fact]
    public void WheelPicksByWeightAndStaysOpenMidSpin()
    {
        GameControl gc = Scene.Start();
        Turntable wheel = gc.drawModule;
        wheel.RandDataNew();
        wheel.BuildGOByData();
        // The running totals are 4, 5, 45, 85, 93 and 100; a roll lands in the first slice whose
        // total exceeds it, so 3 gives 0, 4 gives 1 and 99 gives 5.
        int[] weights = { 4, 1, 40, 40, 8, 7 };
        for (int i = 0; i < 6; i++) wheel.datas[i].probability = weights[i];
        // A roll of 4 falls just past the first weight; 99 in the last slice.
        foreach ((int roll, int slice) in new[] { (4, 1), (3, 0), (99, 5) })
        {
            UnityEngine.Random.InitState(Seed(roll));
            wheel.SpintheBoard();
            // Closing half a second into the spin leaves the panel open; closing after the spins
            // end shuts it.
            EngineLoop.Run(0.5f);
            wheel.OnClickTurnoff();
            Assert.True(wheel.panel.activeSelf);
            Assert.Equal(slice, Land(gc));
            Assert.Equal((wheel.datas[slice].itemID, wheel.datas[slice].num), (gc.presid, gc.presnum));
            Assert.True(gc.presnum > 0 && wheel.datas[slice].sprite == gc.inventroy.itemimgs[gc.presid]);
            gc.uiPresent.SetActive(false);
        }
        wheel.OnClickTurnoff();
        Assert.False(wheel.panel.activeSelf);
    }

    /// <summary>A seed whose first Random.Range(0, 100) is roll.</summary>
    static int Seed(int roll)
    {
        // Counts seeds up from 0 until System.Random's first draw equals roll; the loop has no
        // upper bound.
        int s = 0;
        while (new System.Random(s).Next(0, 100) != roll) s++;
        return s;
    }
}

public class AdTests
{
    static SDKManager Sdk => SDKManager.GetInstance();

    /// <summary>
    /// Sets the pending code, optionally sends the click, then sends the close; after every close
    /// SDKManager must reset ADcode to -1 and rwClicked to false.
    /// </summary>
    static void Ad(int code, string id = "300", bool click = true)
    {
        GameObject go = GameObject.Find("SDKManager");
        Sdk.ADcode = code;
        if (click) go.SendMessage("onAdClick", id);
        go.SendMessage("onAdClose", id);
        Assert.Equal(-1, Sdk.ADcode);
        Assert.False(Sdk.rwClicked);
    }

    [Fact]
    public void AdsGetReadyAndARewardComesAfterClickAndClose()
    {
        GameControl gc = Scene.Start();
        // No ad is ready at start; one engine step caches the video, loads the interstitial and
        // readies the full-screen ad.
        Assert.False(gc.vaCached);
        EngineLoop.Step();
        Assert.True(gc.vaCached && gc.iaLoaded && gc.fsReady);
        // Watching for coins pauses time; after the click, wctotal counts the watch, and within
        // one second time resumes and 100 coins are given and saved.
        gc.OnVideoCoinClick();
        Assert.Equal(0, Time.timeScale);
        GameObject.Find("SDKManager").SendMessage("onAdClick", "300");
        Assert.Equal(1, PlayerPrefs.GetInt("wctotal"));
        Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 1, 1));
        Assert.Equal(100, gc.coinNum);
        Assert.Equal(100, PlayerPrefs.GetInt("coin"));
    }

    [Fact]
    public void InterstitialAndFullScreenClosesRouteAndResume()
    {
        GameControl gc = Scene.Start();
        // Code 104 turns a dying run back into play and shows the playing UI.
        gc.state = GameControl.GameState._Dying;
        Ad(104, "100");
        Assert.Equal(GameControl.GameState._Playing, gc.state);
        Assert.True(gc.uiPlaying.activeSelf);

        gc.retryCount = 2;
        gc.coinNum = 77;
        Ad(105, "100");
        Assert.Equal(0, gc.retryCount);
        Assert.Equal(77, PlayerPrefs.GetInt("coin"));

        // Code 200 from a dying state sets the full-screen cooldown flag and keeps the dying UI;
        // the countdown starts on the next step.
        gc.state = GameControl.GameState._Dying;
        Ad(200, "200");
        Assert.True(Sdk.bFsCd);
        Assert.True(gc.uiDying.activeSelf);
        EngineLoop.Step();
        Assert.True(Sdk.fsCd > 0);

        // Code 103 leaves a paused game paused, while 101 sets timeScale back to 1.
        Time.timeScale = 0;
        Ad(103, "100");
        Assert.Equal(0, Time.timeScale);
        Ad(101, "100");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RewardedClosesRouteTheirCodeOnlyAfterAClick()
    {
        GameControl gc = Scene.Start();
        gc.coinNum = 30;
        // Code 303 doubles 30 coins to 60; 301 adds 100 only after a click, so the unclicked
        // closes leave the total unchanged.
        Ad(303);
        Assert.Equal(60, gc.coinNum);
        Ad(301, click: false);
        Assert.Equal(60, gc.coinNum);
        Ad(301);
        Assert.Equal(160, gc.coinNum);
        Assert.Equal(160, PlayerPrefs.GetInt("coin"));
        Ad(301, click: false);
        Assert.Equal(160, gc.coinNum);

        // Code 302 records the day's draw; 305 destroys the first child of the track's first child
        // and resumes a dying run.
        Ad(302);
        Assert.Equal(1, PlayerPrefs.GetInt("dttoday"));
        Transform first = gc.raceTrack.GetChild(0).GetChild(0);
        gc.state = GameControl.GameState._Dying;
        Ad(305);
        Assert.True(first == null);
        Assert.Equal(GameControl.GameState._Playing, gc.state);
        // Code 306 gives the doubled first sign reward, item 1 x2, and stores signNum 1.
        Ad(306);
        Assert.Equal("1x2", Menu.Bag(gc));
        Assert.Equal(1, gc.signNum);
        gc.presid = 0;
        gc.presnum = 50;
        // Code 307 adds the 50 coins once (160 to 210), while 308 turns presnum 1 of item 3 into
        // 2.
        Ad(307);
        Assert.Equal(210, gc.coinNum);
        gc.presid = 3;
        gc.presnum = 1;
        Ad(308);
        Assert.Equal("1x2,3x2", Menu.Bag(gc));
        Ad(30023);
        Assert.Equal(ModState._Unlocked, GetModelBySetId(2, 3).State);
        Assert.Contains(GetModelBySetId(2, 3), gc.ownedSkins);
    }
}

public class SkinTests
{
    [Fact]
    public void UnlockModelSavesTheSkinAndRebuildsTheOwnedList()
    {
        GameControl gc = Scene.Start();
        // Unlocking set 1 id 2 grows the owned list from the starting skin to two, and after
        // LoadModels the unlocked skins read 0 and 12.
        gc.cs.StartCoroutine(gc.cs.UnlockModel(GetModelBySetId(1, 2)));
        Assert.Equal(2, gc.ownedSkins.Count);
        Assert.Contains(GetModelBySetId(1, 2), gc.ownedSkins);
        LoadModels();
        Assert.Equal("0,12", Menu.Skins());
    }

    [Fact]
    public void PreviewsScaleByTheCurveAndOnlyTheChosenSpins()
    {
        GameControl gc = Scene.Start();
        // After 0.1 s the left preview is scaled to 0.8 and the middle one to 1, and only the
        // middle model has turned.
        gc.cs.gameObject.SetActive(true);
        EngineLoop.Run(0.1f);
        Transform left = gc.cs.transform.GetChild(0), mid = gc.cs.transform.GetChild(1);
        Assert.Equal(0.8f, left.localScale.x, 3);
        Assert.Equal(1f, mid.localScale.x, 3);
        Assert.Equal(Quaternion.identity, left.GetChild(0).localRotation);
        Assert.NotEqual(Quaternion.identity, mid.GetChild(0).localRotation);
    }
}

public class EffectTests
{
    [Fact]
    public void ItemFlashSpinsBrightensAndRemovesTheItem()
    {
        Scene.Start();
        // Within half a second the flash turns and its red rises above 0.6 from 0.5; the bomb is
        // destroyed between 0.5 and 1.3 s.
        GameObject bomb = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ItemBomb"));
        Transform flash = bomb.transform.GetChild(0);
        flash.GetComponent<MeshRenderer>().material.color = new Color(0.5f, 0.5f, 0.5f);
        EngineLoop.Run(0.5f);
        Assert.NotEqual(Quaternion.identity, flash.localRotation);
        Assert.True(flash.GetComponent<MeshRenderer>().material.color.r > 0.6f);
        Assert.True(bomb != null);
        EngineLoop.Run(0.8f);
        Assert.True(bomb == null);
    }

    [Fact]
    public void WhirlpoolRailTrapAndDoubleButtonEffects()
    {
        GameControl gc = Scene.Start();
        // After 0.06 s the bull's z angle reads 345 degrees, and SetAnimState puts rotateIndex 4
        // on the rail's Animator.
        GameObject bull = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ItemBull"));
        GameObject rail = new GameObject("Rail");
        rail.AddComponent<Animator>();
        RailScr rs = rail.AddComponent<RailScr>();
        EngineLoop.Run(0.06f);
        Assert.Equal(345, bull.transform.eulerAngles.z, 2);
        rs.SetAnimState();
        Assert.Equal(4, rail.GetComponent<Animator>().GetInteger("rotateIndex"));

        // Level 1's only trap is a _Speed one.
        TrapScript trap = gc.raceTrack.GetComponentInChildren<TrapScript>();
        Assert.Equal(TrapScript.TrapType._Speed, trap.type);
        Assert.Same(trap.mats[3], trap.GetComponent<MeshRenderer>().material);

        // The double button's state is set each time the win panel is shown: on while an ad is
        // cached, off once vaCached is cleared.
        UnityEngine.UI.Button dbl = gc.uiWining.GetComponentInChildren<WatchDoubleScript>(true).GetComponent<UnityEngine.UI.Button>();
        gc.uiWining.SetActive(true);
        Assert.True(dbl.interactable);
        gc.uiWining.SetActive(false);
        gc.vaCached = false;
        gc.uiWining.SetActive(true);
        Assert.False(dbl.interactable);
    }
}

static class Menu
{
    /// <summary>
    /// Lists filled slots as itemID x num joined by commas, so item 1 with 2 and item 3 with 2 give
    /// "1x2,3x2"; an empty bag gives "".
    /// </summary>
    public static string Bag(GameControl gc) => string.Join(",", gc.inventroy.slots.Where(s => s.itemID > 0).Select(s => s.itemID + "x" + s.num));

    /// <summary>
    /// Id 0 stands for coins; any other id sums the counts over every slot holding it.
    /// </summary>
    public static int Have(GameControl gc, int id) => id == 0 ? gc.coinNum : gc.inventroy.slots.Where(s => s.itemID == id).Sum(s => s.num);

    public static bool Highlight(Slot s) => s.transform.parent.parent.GetChild(0).gameObject.activeSelf;

    /// <summary>The unlocked skins as set * 10 + id.</summary>
    public static string Skins() => string.Join(",", Enumerable.Range(0, 3).SelectMany(GetModelsBySet).Where(m => m.State == ModState._Unlocked).Select(m => m.set * 10 + m.id));
}
