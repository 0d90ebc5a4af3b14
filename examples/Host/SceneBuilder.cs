/*
 * Builds the whole game scene in code and returns its GameControl, as a scene load would. Build
 * makes every scene object under one inactive root, so no component added along the way wakes
 * early; activating the root at the end runs Awake and OnEnable once all fields are wired. Track
 * pieces, item effects and the prize are made by Asset outside that root, and GameControl later
 * clones the track pieces by their index in trackElement. The helpers at the end create named
 * children, colliders, clips, sprites and UI parts, so Build reads as a list of parts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part of the start: builds the game's scene in code under an inactive root, wires
/// GameControl, the runner, the prefabs and the UI, then activates the root so that Awake and
/// OnEnable run as on a scene load. The art is blank placeholders.
/// </summary>
public static class SceneBuilder
{
    public static GameControl Build()
    {
        // Nothing made under this root runs Awake until the SetActive call at the end of Build.
        GameObject root = Make("Scene", null, false);
        Transform scene = root.transform;

        // GameControl.Awake sets the static instance that CoinScr, DoorScript and ChooseScript
        // reach through, and it runs only on activation, so nothing in Build may use
        // GameControl.instance.
        GameControl gc = Make("GameControl", scene).AddComponent<GameControl>();
        gc.bgmSource = gc.gameObject.AddComponent<AudioSource>();
        gc.bgmSource.clip = new AudioClip();
        gc.loseAu = new AudioClip();
        gc.victoryAu = new AudioClip();
        gc.cameraDistance = 5;
        // GameControl.Update divides whole seconds by this rate to count turns: at 3 s it reaches
        // turn 1 and turns the track +90 degrees, and at 6 s it reaches turn 2 and turns it back
        // -90.
        gc.rotChangeRate = 3;

        // The runner: its box stands on the track (y 0.5 to 1.5), so the down ray starts inside it.
        GameObject player = Make("Player", scene);
        player.tag = "Player";
        player.transform.position = new Vector3(0, 0.5f, 0);
        Rigidbody rig = player.AddComponent<Rigidbody>();
        rig.useGravity = false;
        BoxCollider bc = Box(player, new Vector3(0, 0.5f, 0), new Vector3(0.5f, 1, 0.5f), false);
        Animation anim = Anim(player, Clip("playerWalk", 0.6f), Clip("playerRotate0", 0.2f), Clip("playerCrash", 0.5f), Clip("playerFall", 0.5f));
        PlayerScript ps = player.AddComponent<PlayerScript>();
        ps.rig = rig;
        ps.bc = bc;
        ps.anim = anim;
        ps.speed_normal = 3;
        ps.speed_accelrate = 4;
        // Seven sprites, the same count as Inventroy.itemimgs, where index 0 is the coin and 1 to
        // 6 are the items.
        ps.itemBtnImgs = Sprites(7);
        ps.buffPrefabs = new List<GameObject>();
        for (int i = 0; i < 5; i++)
        {
            // 0 magnet, 1 pass walls, 2 strong, 3 frozen, 4 dizzy.
            GameObject buff = Make("Buff" + i, player.transform, false);
            if (i == 1 || i == 2)
            {
                Anim(buff, Clip("buffspin", 1));
            }
            ps.buffPrefabs.Add(buff);
        }
        gc.player = player;

        GameObject cam = Make("Main Camera", scene);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Rigidbody>().useGravity = false;
        cam.transform.rotation = Quaternion.Euler(20, 0, 0);
        // The camera sits cameraDistance back along its own view line, so it looks at the runner's
        // origin. With a 20 degree pitch, forward is about (0, -0.34, 0.94); times 5 that is (0,
        // -1.71, 4.70), which puts the camera near (0, 2.21, -4.70). GameControl.Start saves this
        // rotation and restores it on every level start.
        cam.transform.position = player.transform.position - cam.transform.forward * gc.cameraDistance;

        GameObject track = Make("RaceTrack", scene);
        // This must stay the track's first child, because SetNextTrack and SetRandTrack_new reach
        // the segment holder through raceTrack.GetChild(0).
        Make("Segments", track.transform);
        gc.raceTrack = track.transform;
        gc.floorAnim = Anim(track, Clip("floorturn", 0.3f));
        // The order is fixed by AddSegment's indices: 0 is the segment, code 2 is the coin at 1,
        // codes 10 to 19 are walls at 2, codes 20 and up are traps at 4, and code 3 is the
        // treasure at 5.
        gc.trackElement = new Transform[] { Segment(), Coin(), Wall(), Door(), Trap(), Treasure() };

        GameObject bomb = Asset("ItemBomb");
        Effect(bomb.transform);
        // The two item effects are kept in Resources under these names instead of in a field.
        Resources.Register("ItemBomb", bomb);
        GameObject bull = Asset("ItemBull");
        bull.AddComponent<WhirlpoolScript>();
        Effect(bull.transform);
        Resources.Register("ItemBull", bull);

        Make("Testbin", scene);
        Make("SDKManager", scene).AddComponent<SDKManager>();
        // The mist starts hidden; MistOn and MistOff only toggle it.
        gc.mist = Make("Mist", scene, false);

        Transform canvas = Make("Canvas", scene).transform;
        GameObject playing = Make("Playing", canvas);
        gc.uiPlaying = playing;
        // CoinScr.Lift and AddCoin write both coinTxt and coinTxt_cho, so both must be set before
        // the first coin is counted.
        gc.coinTxt = Txt("Coins", playing.transform);
        ps.equipImg = Img("Equip", playing.transform);
        ps.equipImg.gameObject.AddComponent<Button>();
        gc.uiIntro = Make("Intro", canvas, false);

        GameObject bag = Make("Bag", canvas, false);
        gc.inventroy = bag.AddComponent<Inventroy>();
        gc.inventroy.itemimgs = Sprites(7);
        gc.inventroy.slots = Slots(bag.transform, 6);
        // The bag and the runner share this one Inventroy.
        ps.inventroy = gc.inventroy;

        GameObject shopPanel = Make("Shop", canvas, false);
        Shop shop = shopPanel.AddComponent<Shop>();
        shop.panel = shopPanel;
        shop.slots = Slots(shopPanel.transform, 6);
        shop.cointxt = Txt("Coins", shopPanel.transform);
        shop.ui_chosen = Make("Chosen", shopPanel.transform, false);
        shop.chosen_img = Img("Image", shop.ui_chosen.transform);
        shop.chosen_name = Txt("Name", shop.ui_chosen.transform);
        shop.chosen_des = Txt("Intro", shop.ui_chosen.transform);
        shop.chosen_des_a = Txt("IntroAdd", shop.ui_chosen.transform);
        gc.shop = shop;

        // Open at the start: BuildGOByData finds the prizes' parts only in an active hierarchy.
        GameObject wheelPanel = Make("Wheel", canvas);
        Turntable wheel = Make("Board", wheelPanel.transform).AddComponent<Turntable>();
        wheel.panel = wheelPanel;
        wheel.but = Make("Draw", wheelPanel.transform).AddComponent<Button>();
        wheel.off = Make("Off", wheelPanel.transform).AddComponent<Button>();
        wheel.datas = new List<Data>();
        wheel.groups = new List<Group>();
        // Each prize clone carries an Image and a child named Text.
        wheel.prefab = Asset("Prize");
        wheel.prefab.AddComponent<Image>();
        Txt("Text", wheel.prefab.transform);
        gc.drawModule = wheel;

        gc.signmodule = SignPanel(canvas);

        GameObject present = Make("Present", canvas, false);
        Anim(present, Clip("presentshow", 0.5f));
        PresentScript pres = present.AddComponent<PresentScript>();
        pres.presItem = Img("Item", present.transform);
        pres.presNum = Txt("Num", present.transform);
        pres.skipBtn = Make("Skip", present.transform);
        // DelayShowSkip reads skipBtn from this PresentScript and hides it for its first 3
        // seconds.
        pres.doubleBtn = DoubleButton(present.transform);
        gc.uiPresent = present;

        GameObject choose = Make("Choose", canvas, false);
        ChooseScript cs = choose.AddComponent<ChooseScript>();
        // A preview at x 0 keeps scale 1, and one at x 600 or -600 shrinks to 0.6.
        cs.translating = new AnimationCurve(new Keyframe(-600, 0.6f), new Keyframe(0, 1), new Keyframe(600, 0.6f));
        for (int i = 0; i < 3; i++)
        {
            SlotScript preview = Make("Preview" + i, choose.transform).AddComponent<SlotScript>();
            Make("Model", preview.transform);
            // The previews sit at x -300, 0 and 300, and only the middle one starts chosen.
            preview.transform.localPosition = new Vector3(300 * (i - 1), 0, 0);
            preview.cs = cs;
            preview.bChosen = i == 1;
        }
        gc.coinTxt_cho = Txt("Coins", choose.transform);
        gc.cs = cs;

        // One death page for _DyingPre and _Dying.
        GameObject death = Make("Death", canvas, false);
        GameObject reju = Make("Revive", death.transform, false);
        reju.AddComponent<Image>();
        RejuvButtonScript rb = reju.AddComponent<RejuvButtonScript>();
        rb.fill = Img("Fill", reju.transform);
        GameObject watch = Make("Watch", death.transform, false);
        watch.AddComponent<Image>();
        watch.AddComponent<Button>();
        // SetGObyState gets this component from dieWatch to hook OnRetryClick, so it must sit on
        // the same object as dieWatch.
        watchVideoScript wv = watch.AddComponent<watchVideoScript>();
        wv.fill = Img("Fill", watch.transform);
        wv.countdownTxt = Txt("Countdown", watch.transform);
        rb.dieWatch = watch;
        // SetGObyState rewrites this label each time a dying state is shown.
        gc.rejuBtnTxt = Txt("Label", watch.transform);
        gc.rejuButton = reju;
        gc.dieWatch = watch;
        gc.dieCountdown = Make("Countdown", death.transform, false);
        gc.dieSkip = Make("Skip", death.transform, false);
        gc.uiDyingPre = death;
        // Both states point to one object, so SetGObyState's p != cur test skips it for either
        // state and never hides the page it is showing.
        gc.uiDying = death;

        GameObject win = Make("Win", canvas, false);
        DoubleButton(win.transform);
        gc.uiWining = win;

        // Activation wakes the scene's components; GameControl.Start then loads the saved progress
        // and builds the first level on the first frame step.
        root.SetActive(true);
        return gc;
    }

    /// <summary>
    /// A segment: a unit box with four faces; face k is turned 90k degrees about z.
    /// </summary>
    static Transform Segment()
    {
        GameObject seg = Asset("Segment");
        Box(seg, Vector3.zero, Vector3.one, false);
        for (int k = 0; k < 4; k++)
        {
            Transform face = Make("Face" + k, seg.transform).transform;
            face.localRotation = Quaternion.Euler(0, 0, 90 * k);
            // Each face sits on the box surface with its up pointing outward: k 0 at (0, 0.5, 0)
            // on top, k 1 at (-0.5, 0, 0), k 2 at (0, -0.5, 0), and k 3 at (0.5, 0, 0). AddSegment
            // picks a face with GetChild(face), so these four must stay the segment's only
            // children, in this order.
            face.localPosition = face.localRotation * new Vector3(0, 0.5f, 0);
        }
        return seg.transform;
    }

    /// <summary>
    /// Coins and treasures float above the face, clear of the runner's down ray.
    /// </summary>
    static Transform Coin()
    {
        GameObject coin = Asset("Coin");
        // The trigger spans 0.3 to 0.7 above the face; CoinScr picks up the coin when it touches
        // an object tagged Player.
        Box(coin, new Vector3(0, 0.5f, 0), new Vector3(0.4f, 0.4f, 0.4f), true);
        coin.AddComponent<CoinScr>();
        return coin.transform;
    }

    static Transform Treasure()
    {
        GameObject treasure = Asset("Treasure");
        Box(treasure, new Vector3(0, 0.5f, 0), new Vector3(0.6f, 0.4f, 0.6f), true);
        treasure.AddComponent<Tresure>();
        return treasure.transform;
    }

    /// <summary>
    /// A wall wider than the track, so that turned to a side it reaches the runner's side rays.
    /// </summary>
    static Transform Wall()
    {
        GameObject wall = Asset("Wall");
        // At 2.4 wide, the wall reaches 0.7 past each side of the unit track.
        Box(wall, new Vector3(0, 0.5f, 0), new Vector3(2.4f, 1, 0.2f), false);
        AnimationClip shrink = Clip("shrink_model", 0.5f);
        // At the clip's end this event calls OnEndofShrink on the wall's scripts.
        shrink.AddEvent(new AnimationEvent { functionName = "OnEndofShrink", time = 0.5f });
        Anim(wall, Clip("wallshow", 0.3f), shrink);
        Make("Warning", wall.transform).AddComponent<Animator>();
        GameObject num = Make("TrickNum", wall.transform, false);
        wall.AddComponent<WallScript>().showTrickNum = num;
        return wall.transform;
    }

    /// <summary>
    /// PlayerScript scales the raised door to (0.15, 0.01, 0.15) and no curve grows it, so the box
    /// is sized to stand 1 wide, 1 high and 0.2 deep on the face at that scale.
    /// </summary>
    static Transform Door()
    {
        GameObject door = Asset("Door");
        // At scale (0.15, 0.01, 0.15), the center 50 becomes 0.5, the height 100 becomes 1, the
        // width 6.67 becomes 1 and the depth 1.33 becomes 0.2, so the door spans 0 to 1 above the
        // face.
        Box(door, new Vector3(0, 50, 0), new Vector3(1 / 0.15f, 100, 0.2f / 0.15f), false);
        Anim(door, Clip("doorraise", 0.5f), Clip("doortrans", 0.5f));
        door.AddComponent<DoorScript>();
        return door.transform;
    }

    /// <summary>
    /// A thin tile whose top is just above the face.
    /// </summary>
    static Transform Trap()
    {
        GameObject trap = Asset("Trap");
        trap.tag = "Trap";
        // The tile spans -0.01 to 0.03 relative to the face.
        Box(trap, new Vector3(0, 0.01f, 0), new Vector3(1, 0.04f, 1), false);
        trap.AddComponent<MeshRenderer>().material = new Material();
        TrapScript ts = trap.AddComponent<TrapScript>();
        // TrapScript picks its look from these six materials in SetMatByType.
        ts.mats = new Material[6];
        for (int i = 0; i < 6; i++)
        {
            ts.mats[i] = new Material();
        }
        // FloorScript sits on the trap object itself, so DropDown drops and removes the whole
        // trap.
        trap.AddComponent<FloorScript>();
        return trap.transform;
    }

    /// <summary>
    /// A spinning flash that removes its item effect after a second (TurnScript).
    /// </summary>
    static void Effect(Transform item)
    {
        GameObject flash = Make("Flash", item);
        flash.AddComponent<MeshRenderer>().material = new Material();
        flash.AddComponent<TurnScript>();
    }

    static Signup SignPanel(Transform canvas)
    {
        // The module stays active, so its coroutines outlive the panel it closes.
        GameObject module = Make("SignModule", canvas);
        // The panel starts hidden; GameControl.Start opens it only while fewer than 7 days are
        // signed.
        GameObject panel = Make("Sign", module.transform, false);
        Signup sign = module.AddComponent<Signup>();
        sign.panel = panel;
        sign.skip = Make("Skip", panel.transform);
        sign.dbReward = Make("Double", panel.transform).AddComponent<Button>();
        sign.toggles = new Toggle[7];
        for (int i = 0; i < 7; i++)
        {
            GameObject day = Make("Day" + i, panel.transform);
            Toggle tg = day.AddComponent<Toggle>();
            SignToggle st = day.AddComponent<SignToggle>();
            st.tg = tg;
            st.img_bg = day.AddComponent<Image>();
            st.img_reward = Img("Reward", day.transform);
            st.bg_unsigned = new Sprite();
            st.bg_signed = new Sprite();
            st.reward_unsigned = new Sprite();
            st.reward_signed = new Sprite();
            st.sign = Make("Mark", day.transform, false);
            st.sign.AddComponent<SignMark>();
            Anim(st.sign, Clip("signmarkanim", 0.5f));
            // st is declared inside the loop, so each listener calls the SignToggle of its own
            // day; the new toggle value is ignored.
            tg.onValueChanged.AddListener(on => st.OnToggle());
            sign.toggles[i] = tg;
        }
        return sign;
    }

    /// <summary>
    /// Slots as Shop and Inventroy expect: cell / frame / slot, the cell's first child is the
    /// chosen highlight.
    /// </summary>
    static List<Slot> Slots(Transform parent, int count)
    {
        List<Slot> slots = new List<Slot>();
        for (int i = 0; i < count; i++)
        {
            Transform cell = Make("Cell" + i, parent).transform;
            // The highlight is made before Frame so that it is the cell's child 0, which
            // Inventroy.ReFreshSlotShow reaches as slot.parent.parent.GetChild(0).
            Make("Highlight", cell, false);
            Slot slot = Make("Slot", Make("Frame", cell).transform).AddComponent<Slot>();
            slot.img = Img("Image", slot.transform);
            slot.numTxt = Txt("Num", slot.transform);
            slot.nameTxt = Txt("Name", slot.transform);
            slot.equipTxt = Txt("Equip", slot.transform);
            slots.Add(slot);
        }
        return slots;
    }

    static Button DoubleButton(Transform parent)
    {
        Button btn = Make("Double", parent).AddComponent<Button>();
        btn.gameObject.AddComponent<WatchDoubleScript>();
        return btn;
    }

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        // The parent is set first, so a child made active under the inactive root stays asleep
        // until the root wakes.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A prefab: marked as an asset before anything is added under it.
    /// </summary>
    static GameObject Asset(string name)
    {
        GameObject go = new GameObject(name);
        go.MarkAsset();
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static AnimationClip Clip(string name, float length)
    {
        return new AnimationClip { name = name, length = length };
    }

    static Animation Anim(GameObject go, params AnimationClip[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (AnimationClip clip in clips)
        {
            // Each clip is stored under its own name, so a call such as DoorScript's
            // Play("doortrans") finds it.
            anim.AddClip(clip, clip.name);
        }
        return anim;
    }

    static Image Img(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Image>();
    }

    static Text Txt(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    static Sprite[] Sprites(int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite();
        }
        return sprites;
    }
}
