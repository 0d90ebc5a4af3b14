/*
 * Drives the runner along a rotating race track. FixedUpdate acts on the current PlayerState, and
 * while running or stopped it calls RayTest, which casts a downward ray, a forward ray and six
 * side rays. Those rays react to floor gaps, traps, walls and doors by changing state, moving the
 * player or adding buffs. Buffs are timed entries in buffs, mirrored as bits in buffState: AddBuff
 * adds or refreshes them, Update counts them down through UpdateBuff, and RemoveEndedBuff undoes
 * them when they run out. LateUpdate keeps the main camera behind the player, shakes it after a
 * side crash and turns it to watch a fall. A death is handled once in the _Die case, which parks
 * the state at _Wait, so Reset must be called before the next run; ReachEnd handles the finish
 * door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PlayerScript : MonoBehaviour
{
    public Inventroy inventroy;
    public Rigidbody rig;
    public BoxCollider bc;
    /// <summary>
    /// Forward speed used while the player's screen position is on the right half of the screen;
    /// speed_accelrate is used on the left half, and both are doubled while _Spdup is active.
    /// </summary>
    public float speed_normal;
    public float speed_accelrate;
    RaycastHit dwnHit;
    RaycastHit fwdHit;
    RaycastHit lrHit;
    Ray dwnRay;
    Ray fwdRay;
    /// <summary>
    /// Six side rays, rebuilt on each RayTest: indices 0 to 2 point left and 3 to 5 point right;
    /// gizRed indexes into this array.
    /// </summary>
    Ray[] lrRay = new Ray[6];
    public Collider preCollider;
    public Animation anim;

    /// <summary>
    /// Set when a fall passes the death depth, so the _Die case stops the animation instead of
    /// playing the crash clip; Reset clears it.
    /// </summary>
    public bool bNoCrash;
    /// <summary>
    /// Z position recorded whenever the player starts to fall or crash.
    /// </summary>
    public float diePosZ;

    /// <summary>
    /// Held true for the half second of CrashtoDie; while set, LateUpdate jitters the camera around
    /// cameraDiePos and skips following the player.
    /// </summary>
    bool bCameraShake;//when player crash

    /// <summary>
    /// Index of the side ray that last touched a wall or door, drawn red in the editor; -1 means
    /// none. It stays at the field default 0 until Reset runs, so ray 0 is drawn red before that.
    /// </summary>
    int gizRed;

    public PlayerState state;
    public enum PlayerState
    {
        _Wait,
        _Normal,
        _Stop,
        _Die,
        _Drop,
        _Trans,
        /// <summary>
        /// _Jump is set while the Jump coroutine moves the player. FixedUpdate has no case for it,
        /// nor for _Wait or _Trans, so neither RayTest nor the speed update runs in those states.
        /// </summary>
        _Jump
    };
    /*
    _Wait: default
    _Normal: running
    _Stop: stop and adsorb
    _Die: crash and dying animation
    _Drop: fall and dying animation
    _Trans:Trans ported
   */
    [System.Flags]
    public enum PlayerBuff
    {
        /// <summary>
        /// Each value is a distinct bit, so any set of active buffs fits in buffState and is tested
        /// with a bitwise AND against zero.
        /// </summary>
        _Magni = 0x1,
        _Strong = 0x2,
        _Avdwl = 0x4,
        _Avdtp = 0x8,
        _Spdup = 0x10,
        _Froze = 0x20,
        _Mist = 0x40,
        _LockRo = 0x80,
        _Dizz = 0x100
    };
    /*
    _Magni: adsort the coins
    _Strong: destory walls
    _Avdwl: go through wall
    _Avdtp: go through traps
    _Spdup: speed adds
    _Froze: freeze player
    _Mist: all the coins on the route become visible
    _LockRo: lock the track rotation
    _Dizz: stop in front of wall
    */
    public class BuffData
    {
        /// <summary>
        /// One timed entry per active buff; buffs never holds two entries for the same PlayerBuff,
        /// because AddBuff refreshes an existing one.
        /// </summary>
        public PlayerBuff buff;
        /// <summary>
        /// Seconds remaining. UpdateBuff subtracts frame time, and the entry is removed once this
        /// reaches zero or below.
        /// </summary>
        public float lasttime;//for buffs
        /// <summary>
        /// Turns true once lasttime drops below 2.7; the change from false to true starts the blink
        /// exactly once.
        /// </summary>
        public bool bEndPrepare;//for blink
    }
    public bool bStartPlayTrick;//if trick is triggered
    /// <summary>
    /// Walls on the four faces of the trick wall's track, filled by RayTest. While the list is not
    /// empty, another trick wall does not restart the trick; UseItem and Reset empty it.
    /// </summary>
    public List<WallScript> trickNumWalls = new List<WallScript>();

    /// <summary>
    /// Item taken from the persisted eqpitem setting; null when nothing is equipped.
    /// </summary>
    public Item equipped;
    public Image equipImg;
    /// <summary>
    /// Button sprites indexed by item id.
    /// </summary>
    public Sprite[] itemBtnImgs;

    public List<BuffData> buffs;
    /// <summary>
    /// Effect objects indexed by buff: 0 for _Magni, 1 for _Avdwl, 2 for _Strong, 3 for _Froze and
    /// 4 for _Dizz, as AddBuff and RemoveEndedBuff use them.
    /// </summary>
    public List<GameObject> buffPrefabs;
    /// <summary>
    /// Bit union of the buffs held in buffs, kept in step by AddBuff and RemoveEndedBuff.
    /// </summary>
    public PlayerBuff buffState;

    private void Awake()
    {
        Initialize();
    }

    private void FixedUpdate()
    {
        // While the walk clip plays it is set to ping-pong; the _Die case and ReachEnd restore the
        // default wrap mode.
        if (anim.IsPlaying("playerWalk"))
        {
            anim.wrapMode = WrapMode.PingPong;
        }
        switch (state)
        {
            case PlayerState._Normal:
                //deter if next step is a trap
                RayTest();
                // RayTest may have stopped the player, dropped it, started a jump or transport, or
                // finished the level, so speed is set only if the player is still running.
                if (state == PlayerState._Normal)
                {
                    if ((buffState & PlayerBuff._Spdup) > 0)
                    {
                        // The player's on-screen x picks the speed: left of the screen middle uses
                        // speed_accelrate, otherwise speed_normal. The velocity is purely along z,
                        // so any x or y motion is cleared on each step.
                        if (Camera.main.WorldToScreenPoint(transform.position).x < Screen.width / 2)
                        {
                            rig.velocity = new Vector3(0, 0, speed_accelrate * 2);
                        }
                        else
                        {
                            rig.velocity = new Vector3(0, 0, speed_normal * 2);
                        }
                    }
                    else
                    {
                        if (Camera.main.WorldToScreenPoint(transform.position).x < Screen.width / 2)
                        {
                            rig.velocity = new Vector3(0, 0, speed_accelrate);
                        }
                        else
                        {
                            rig.velocity = new Vector3(0, 0, speed_normal);
                        }
                    }

                }
                break;
            // A stopped player is probed again on each step, so it resumes once the way ahead
            // clears.
            case PlayerState._Stop:
                RayTest();
                break;
            case PlayerState._Drop:
                // A falling player counts as dead below y = -25, and bNoCrash makes that death
                // skip the crash clip.
                if (transform.position.y < -25)
                {
                    state = PlayerState._Die;
                    bNoCrash = true;
                }
                break;
            case PlayerState._Die:
                // This branch runs once per death, because it ends by setting _Wait. Buffs are
                // removed first so their effects end, and ResetEquipment drops the equipped item
                // if the inventory holds no more of it.
                CleanBuff();
                ResetEquipment();
                // The _EXPLO item offers a second chance only while retryCount is below one.
                if (equipped != null && equipped.func == Item.Func._EXPLO && GameControl.instance.retryCount < 1)
                {
                    GameControl.instance.bShowReju = true;
                }
                else
                {
                    GameControl.instance.bShowReju = false;
                }
                anim.wrapMode = WrapMode.Default;
                if (!bNoCrash)
                {
                    anim.Play("playerCrash");
                }
                else
                {
                    anim.Stop();
                }
                rig.velocity = Vector3.zero;

                // The stored coin value is only ever raised.
                if(GameControl.instance.coinNum> PlayerPrefs.GetInt("coin"))
                {
                    PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                }

                // Every child of the scene object named Testbin is destroyed.
                Transform bin = GameObject.Find("Testbin").transform;
                for (int i = 0; i < bin.childCount; i++)
                {
                    Destroy(bin.GetChild(i).gameObject);
                }
                if (GameControl.instance.retryCount >0)//retry die show retry button
                {
                    GameControl.instance.state = GameControl.GameState._Dying;
                }
                else
                {
                    GameControl.instance.state = GameControl.GameState._DyingPre;
                }
                    
                GameControl.instance.bgmSource.Stop();
                GameControl.instance.PlayLoseAu();
                System.GC.Collect();
                // preReset puts the body back at the origin with gravity off before the state is
                // parked at _Wait.
                preReset();
                state = PlayerState._Wait;
                // From level 3 on, a full-screen video ad is requested when fsReady is set and
                // bFsCd is false; otherwise the UI is switched to the new game state right away.
                if (GameControl.instance.curLv < 3)
                {
                    GameControl.instance.SetGObyState();
                }
                else
                {
                    if (GameControl.instance.fsReady && SDKManager.GetInstance().bFsCd == false)
                    {
                        SDKManager.GetInstance().RequestAds(AdType.ShowFullScreenVideo, 200);
                    }
                    else
                    {
                        GameControl.instance.SetGObyState();
                    }

                }
                break;
        }
    }
    private void Update()
    {
        UpdateBuff();
    }
    private void LateUpdate()
    {
        if (bCameraShake)
        {
            //shake when crash
            Camera.main.transform.position = GameControl.instance.cameraDiePos + Random.insideUnitSphere * 0.2f;
            return;
        }

        if (state != PlayerState._Die && state!= PlayerState._Drop)
        {
            // The camera sits cameraDistance behind the player along its own forward axis, and its
            // rigidbody is given the player's velocity.
            Camera.main.transform.position = transform.position - Camera.main.transform.forward * GameControl.instance.cameraDistance;
            Camera.main.transform.GetComponent<Rigidbody>().velocity = rig.velocity;
        }
        else if (state == PlayerState._Drop)
        {
            Camera.main.GetComponent<Rigidbody>().velocity = Vector3.zero;
            Camera.main.transform.rotation = Quaternion.LookRotation(this.transform.position - Camera.main.transform.position);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawRay(dwnRay);
        Gizmos.DrawRay(fwdRay);
        foreach (var ray in lrRay)
        {
            Gizmos.DrawRay(ray);
        }
        if (gizRed != -1)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawRay(lrRay[gizRed]);
        }
    }

    /// <summary>
    /// Loads the equipped item from the eqpitem setting, using 0 when it is unset; Reset reloads it
    /// later and treats 0 or below as none.
    /// </summary>
    void Initialize()
    {
        buffs = new List<BuffData>();
        equipped = ItemFactory.GetItem(PlayerPrefs.GetInt("eqpitem", 0));
    }
    public void RayTest()
    {
        // Bounds are read before any state change and feed the forward and side rays.
        var center = GetComponent<BoxCollider>().bounds.center;
        var min = GetComponent<BoxCollider>().bounds.min;

        // Floor probes are skipped while the floor animation plays.
        if (GameControl.instance.floorAnim.isPlaying == false)
        {
            // The ray starts 0.2 above the pivot and reaches 0.5, so it finds floor up to 0.3
            // below the pivot; no hit means there is no floor, and the player falls.
            dwnRay = new Ray(transform.position + new Vector3(0, 0.2f, 0), -transform.up);
            if (Physics.Raycast(dwnRay, out dwnHit, 0.5f))
            {
                // A floor tagged over ends the segment. The player enters _Trans with rotation
                // locked, a new track piece is placed one unit past the hit floor, and a door is
                // raised on the face given by GetFaceNum. Clearing the tag keeps this from firing
                // again on later steps.
                if (dwnHit.collider.tag == "over")
                {
                    state = PlayerState._Trans;
                    AddBuff(PlayerBuff._LockRo);
                    rig.velocity = Vector3.zero;
                    Transform transTrack = Instantiate(GameControl.instance.trackElement[0], GameControl.instance.raceTrack.GetChild(0));//create trackafter
                    transTrack.localRotation = Quaternion.identity;
                    transTrack.position = dwnHit.collider.transform.position;
                    transTrack.Translate(0, 0, 1);
                    int face = GetFaceNum();
                    Transform trans = Instantiate(GameControl.instance.trackElement[3], transTrack.GetChild(face));//put door on track
                    trans.GetComponent<DoorScript>().SetEnd();
                    trans.localScale = new Vector3(0.15f, 0.01f, 0.15f);
                    trans.GetComponent<Animation>().Play("doorraise");
                    dwnHit.collider.tag = "Untagged";
                    return;
                }
                else if (dwnHit.collider.tag == "Trap" && Mathf.Abs(transform.position.z - dwnHit.transform.position.z) < 0.1)
                {

                    TrapScript trap = dwnHit.collider.gameObject.GetComponent<TrapScript>();
                    // With _Avdtp the trap is marked used without its effect, so it stays harmless
                    // after the buff ends.
                    if ((buffState & PlayerBuff._Avdtp) > 0)
                    {//goes through the trap, which is then used
                        trap.bStepped = true;
                    }
                    if (!trap.bStepped)
                    {
                        // This marks the trap used so it fires only once, the types that return
                        // below included.
                        trap.bStepped = true;
                        TrapScript.TrapType type = dwnHit.collider.gameObject.GetComponent<TrapScript>().type;
                        switch (type)
                        {
                            // The floor drops away and the player falls with its collider as a
                            // trigger, passing through the geometry below until y reaches -25.
                            case TrapScript.TrapType._Dead:
                                dwnHit.transform.GetComponent<FloorScript>().DropDown();
                                state = PlayerState._Drop;
                                diePosZ = transform.position.z;
                                GameControl.instance.cameraDiePos = Camera.main.transform.position;
                                rig.velocity = Vector3.zero;
                                rig.constraints = 0;
                                rig.useGravity = true;
                                bc.isTrigger = true;
                                anim.Stop();
                                anim.wrapMode = WrapMode.Default;
                                return;
                            // The player waits until the 2 second _Froze buff expires, and
                            // RemoveEndedBuff then sets it running again; meanwhile the _Froze
                            // check below skips the wall probes.
                            case TrapScript.TrapType._Freeze:
                                state = PlayerState._Stop;
                                rig.velocity = Vector3.zero;
                                anim.Stop();
                                AddBuff(PlayerBuff._Froze);
                                break;
                            // Mist is turned on here and off by RemoveEndedBuff when the _Mist
                            // buff expires 5 seconds later.
                            case TrapScript.TrapType._Mist:
                                GameControl.instance.StartCoroutine(GameControl.instance.MistOn());
                                AddBuff(PlayerBuff._Mist);
                                break;
                            case TrapScript.TrapType._Speed:
                                AddBuff(PlayerBuff._Spdup);
                                break;
                            // Forward and backward traps set _Jump and hand movement to the Jump
                            // coroutine. forcount is 0 when GetForwardCount finds no track ahead,
                            // which gives a jump in place.
                            case TrapScript.TrapType._Forward:
                                int forcount = GetForwardCount(dwnHit);
                                state = PlayerState._Jump;
                                StartCoroutine(Jump(transform.position, new Vector3(transform.position.x, transform.position.y, transform.position.z + forcount)));
                                return;
                            case TrapScript.TrapType._Backward:
                                int nbcount = GetBackwardCount(dwnHit);
                                state = PlayerState._Jump;
                                StartCoroutine(Jump(transform.position, new Vector3(transform.position.x, transform.position.y, transform.position.z - nbcount)));
                                return;
                        }
                    }
                }
                // Any floor hit, trap or not, marks coins for attraction on all four faces of
                // every track from four before to four after the current one, skipping coins
                // already lifted or flying. For a trap the track is two parents above its
                // collider; otherwise the hit transform itself is taken as the track. At sibling
                // index 2, tracks 0 to 6 are scanned, because negative indexes are skipped.
                if ((buffState & PlayerBuff._Magni) > 0)
                {//player has magnets
                    Transform track;
                    if (dwnHit.collider.tag == "Trap")
                    {
                        track = dwnHit.collider.transform.parent.parent;
                    }
                    else
                    {
                        track = dwnHit.collider.transform;
                    }

                    int index = track.GetSiblingIndex();
                    for (int i = index - 4; i <= index + 4; i++)
                    {
                        if (i >= 0 && i <= track.parent.childCount - 1)
                        {
                            Transform cur = track.parent.GetChild(i);
                            for (int j = 0; j < 4; j++)
                            {
                                if (cur.GetChild(j).childCount > 0)
                                {
                                    CoinScr c = cur.GetChild(j).GetChild(0).GetComponent<CoinScr>();
                                    if (c != null)
                                    {//adsorb the coins around
                                        if (!c.bLift && !c.bFly)
                                        {
                                            c.bAttract = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // No floor below: the player falls under gravity, and the _Drop case turns this
                // into death below y = -25.
                state = PlayerState._Drop;
                diePosZ = transform.position.z;
                GameControl.instance.cameraDiePos = Camera.main.transform.position;
                rig.velocity = Vector3.zero;
                rig.constraints = 0;
                rig.useGravity = true;
                anim.Play("playerFall");
                anim.wrapMode = WrapMode.Default;
                return;
            }
        }

        if ((buffState & PlayerBuff._Froze) > 0 || (buffState & PlayerBuff._Dizz) > 0)
        {//if player has these buffs, don't need to deter
            return;
        }
        if (GameControl.instance.floorAnim.isPlaying == false)
        {
            // The forward ray starts at the collider centre and reaches 0.55 ahead.
            fwdRay = new Ray(center, transform.forward);
            if (Physics.Raycast(fwdRay, out fwdHit, 0.55f))
            {
                WallScript wall = fwdHit.collider.gameObject.GetComponent<WallScript>();
                DoorScript door = fwdHit.collider.gameObject.GetComponent<DoorScript>();
                // The ending door finishes the level before any wall rule applies.
                if (door != null && door.type == DoorScript.DoorType._Ending)
                {
                    ReachEnd();
                    return;
                }
                else
                {
                    // With _Avdwl, a wall ahead becomes a trigger and is passed; doors other than
                    // the ending one are ignored.
                    if ((buffState & PlayerBuff._Avdwl) > 0)
                    {
                        if (wall != null)
                        {
                            fwdHit.collider.isTrigger = true;
                            state = PlayerState._Normal;
                        }
                    }
                    else
                    {
                        // A _Dizz wall stops the player. Only when it was sped up does it also get
                        // the 2 second _Dizz buff, whose expiry sets it running again; otherwise
                        // it stays in _Stop until a later RayTest finds nothing ahead.
                        if (wall != null && wall.type == WallScript.WallType._Dizz)
                        {
                            state = PlayerState._Stop;
                            rig.velocity = Vector3.zero;
                            if ((buffState & PlayerBuff._Spdup) > 0)
                            {
                                anim.Stop();
                                AddBuff(PlayerBuff._Dizz);
                            }
                            return;
                        }
                        else if (wall != null && wall.type == WallScript.WallType._Trick && trickNumWalls.Count == 0)//trick
                        {
                            state = PlayerState._Stop;
                            rig.velocity = Vector3.zero;
                            bStartPlayTrick = true;
                            trickNumWalls.Clear();
                            Transform track = fwdHit.collider.transform.parent.parent;
                            for (int i = 0; i < 4; i++)
                            {//find walls on track
                                if (track.GetChild(i).childCount > 0)
                                {
                                    WallScript cur = track.GetChild(i).GetChild(0).GetComponent<WallScript>();
                                    if (cur != null)
                                    {
                                        trickNumWalls.Add(cur);
                                        cur.showTrickNum.SetActive(true);
                                    }
                                }
                            }
                            if ((buffState & PlayerBuff._Spdup) > 0)
                            {
                                anim.Stop();
                                AddBuff(PlayerBuff._Dizz);
                            }
                            return;
                        }
                        else if (door != null && door.type == DoorScript.DoorType._Trans)
                        {
                            door.OnFaceHitTrans();//if next step is tanstrack, trigger it
                            return;
                        }
                    }
                }

            }
            else
            {
                // Nothing ahead, so a stopped player starts running again.
                state = PlayerState._Normal;
            }
        }
        //draw rays on left and right
        lrRay[0] = new Ray(new Vector3(center.x, min.y + 0.4f, center.z), -transform.right);
        // Each side has three rays, each 0.6 long: one 0.4 above the collider bottom at the
        // centre, one 0.2 up and 0.35 forward, and one 0.6 up and 0.35 back.
        lrRay[1] = new Ray(new Vector3(center.x, min.y + 0.2f, center.z + 0.35f), -transform.right);
        lrRay[2] = new Ray(new Vector3(center.x, min.y + 0.6f, center.z - 0.35f), -transform.right);
        lrRay[3] = new Ray(new Vector3(center.x, min.y + 0.4f, center.z), transform.right);
        lrRay[4] = new Ray(new Vector3(center.x, min.y + 0.2f, center.z + 0.35f), transform.right);
        lrRay[5] = new Ray(new Vector3(center.x, min.y + 0.6f, center.z - 0.35f), transform.right);

        for (int i = 0; i < 6; i++)
        {
            // Only walls and doors count; the first ray whose hit causes a crash ends the scan.
            if (Physics.Raycast(lrRay[i], out lrHit, 0.6f))
            {
                if (lrHit.collider.gameObject.GetComponent<WallScript>() != null || lrHit.collider.gameObject.GetComponent<DoorScript>() != null)
                {
                    gizRed = i;
                    if ((buffState & PlayerBuff._Strong) > 0)
                    {//player has destory buff
                        lrHit.collider.isTrigger = true;
                        DestroyImmediate(lrHit.collider.gameObject);
                    }
                    else if ((buffState & PlayerBuff._Avdwl) > 0)
                    {
                        lrHit.collider.isTrigger = true;
                    }
                    else
                    {
                        // Whether a side hit is fatal depends on the parity of timeCount divided
                        // by rotChangeRate: left rays 0 to 2 crash only when it is odd, and right
                        // rays 3 to 5 only when it is even; otherwise the contact is ignored. On a
                        // crash the player is snapped to x = 0.65 or -0.65, the wall becomes a
                        // trigger, and CrashtoDie lets the player fall after half a second.
                        if (i < 3 && GameControl.instance.timeCount / GameControl.instance.rotChangeRate % 2 == 1)
                        {//crash the wall
                            transform.position = new Vector3(0.65f, transform.position.y, transform.position.z);
                            state = PlayerState._Drop;
                            diePosZ = transform.position.z;
                            GameControl.instance.cameraDiePos = Camera.main.transform.position;

                            lrHit.collider.isTrigger = true;
                            rig.velocity = Vector3.zero;
                            rig.constraints = 0;
                            anim.Play("playerCrash");
                            anim.wrapMode = WrapMode.Default;
                            StartCoroutine(CrashtoDie());
                            return;
                        }
                        else if (i >= 3 && GameControl.instance.timeCount / GameControl.instance.rotChangeRate % 2 == 0)
                        {//crash the wall
                            transform.position = new Vector3(-0.65f, transform.position.y, transform.position.z);
                            state = PlayerState._Drop;
                            diePosZ = transform.position.z;
                            GameControl.instance.cameraDiePos = Camera.main.transform.position;

                            lrHit.collider.isTrigger = true;
                            rig.velocity = Vector3.zero;
                            rig.constraints = 0;
                            anim.Play("playerCrash");
                            anim.wrapMode = WrapMode.Default;
                            StartCoroutine(CrashtoDie());
                            return;
                        }

                    }

                }
            }
        }
    }

    /// <summary>
    /// Shakes the camera and vibrates the device for 0.5 seconds before turning gravity on, so the
    /// crash is shown in place before the fall leads to death at y = -25.
    /// </summary>
    public IEnumerator CrashtoDie()
    {
        bCameraShake = true;
        Handheld.Vibrate();
        yield return new WaitForSeconds(0.5f);
        bCameraShake = false;

        rig.useGravity = true;
    }
    /// <summary>
    /// Restores the player's start pose and physics without starting a run; the state, animation
    /// and equipment are left to the caller and to Reset.
    /// </summary>
    public void preReset()
    {
        transform.position = new Vector3(0, 0.5f, 0);
        transform.localScale = Vector3.one;
        // Freezing rotation and the x and y positions keeps the body moving only along z.
        rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        rig.useGravity = false;
        bc.isTrigger = false;
    }
    /// <summary>
    /// Starts a run with the same physics as preReset, plus the running state, the walk clip queued
    /// after the rotate clip, and cleared trick data and gizmo marker. The item button is rebuilt
    /// from the saved eqpitem value, where 0 or below means nothing is equipped.
    /// </summary>
    public void Reset()
    {
        transform.position = new Vector3(0, 0.5f, 0);
        transform.localScale = Vector3.one;
        bNoCrash = false;
        state = PlayerState._Normal;
        anim.Play("playerRotate0");
        anim.PlayQueued("playerWalk");
        rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        rig.useGravity = false;
        bc.isTrigger = false;
        gizRed = -1;
        bStartPlayTrick = false;
        trickNumWalls.Clear();
        if(PlayerPrefs.GetInt("eqpitem")>0)
            equipped = ItemFactory.GetItem(PlayerPrefs.GetInt("eqpitem"));
        else
        {
            equipped = null;
        }
        if (equipped != null)
        {
            equipImg.sprite = itemBtnImgs[equipped.id];
            if (equipped.id == 1)
            {//for tran item
                equipImg.gameObject.GetComponent<Button>().interactable = false;
            }
            else
            {
                equipImg.gameObject.GetComponent<Button>().interactable = true;
            }
            equipImg.gameObject.SetActive(true);
        }
        else
        {
            equipImg.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Expects equipped to be non-null, which OnItemClick checks. The button is disabled after use,
    /// and Reset enables it again for the next run.
    /// </summary>
    public void UseItem()
    {
        inventroy.UseItem(equipped.id);
        equipImg.gameObject.GetComponent<Button>().interactable = false;
        switch (equipped.func)
        {
            // The bomb and the bulldozer are spawned under raceTrack, the bomb half a unit above
            // the player and the bulldozer one unit ahead; both cancel any running trick.
            case Item.Func._EXPLO:
                GameObject go1 = Instantiate(Resources.Load<GameObject>("ItemBomb"));
                go1.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
                go1.transform.parent = GameControl.instance.raceTrack;

                bStartPlayTrick = false;
                trickNumWalls.Clear();
                break;
            case Item.Func._BULDZ:
                GameObject go2 = Instantiate(Resources.Load<GameObject>("ItemBull"));
                go2.transform.position = new Vector3(transform.position.x, 0, transform.position.z + 1);
                go2.transform.parent = GameControl.instance.raceTrack;
                bStartPlayTrick = false;
                trickNumWalls.Clear();
                break;
            case Item.Func._CLCOI:
                AddBuff(PlayerBuff._Magni);
                break;
            case Item.Func._STRONG:
                AddBuff(PlayerBuff._Strong);
                break;
            // Passing walls also cancels the trick, since the trick walls no longer block the
            // player.
            case Item.Func._AVDWL:
                AddBuff(PlayerBuff._Avdwl);
                bStartPlayTrick = false;
                trickNumWalls.Clear();
                break;
            case Item.Func._AVDTP:
                AddBuff(PlayerBuff._Avdtp);
                break;
        }
    }

    /// <summary>
    /// Linear search that returns null when bf is not active; a combination of several flags never
    /// matches an entry.
    /// </summary>
    public BuffData GetBuff(PlayerBuff bf)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buffs[i].buff == bf)
            {
                return buffs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the duration for bf and shows its effect object where it has one. Re-adding an active
    /// buff only resets its time to the full length, so buffs do not stack, and the bit in
    /// buffState is set once. Example: a _Magni buff with 3 seconds left goes back to 10.
    /// </summary>
    public void AddBuff(PlayerBuff bf)
    {
        float lasttime = 0;
        switch (bf)
        {
            case PlayerBuff._Magni:
                lasttime = 10;
                buffPrefabs[0].SetActive(true);
                break;
            case PlayerBuff._Strong:
                lasttime = 10;
                buffPrefabs[2].SetActive(true);
                buffPrefabs[2].GetComponent<Animation>().wrapMode = WrapMode.Loop;
                break;
            case PlayerBuff._Avdwl:
                buffPrefabs[1].SetActive(true);
                buffPrefabs[1].GetComponent<Animation>().wrapMode = WrapMode.Loop;
                lasttime = 5;
                break;
            case PlayerBuff._Avdtp:
                lasttime = 3;
                break;
            case PlayerBuff._Spdup:
                lasttime = 2;
                break;
            case PlayerBuff._Froze:
                buffPrefabs[3].SetActive(true);
                lasttime = 2;
                break;
            case PlayerBuff._Mist:
                lasttime = 5;
                break;
            case PlayerBuff._LockRo:
                lasttime = 3;
                break;
            case PlayerBuff._Dizz:
                buffPrefabs[4].SetActive(true);
                lasttime = 2;
                break;
        }
        BuffData cur = GetBuff(bf);
        if (cur != null)
        {
            cur.lasttime = lasttime;
        }
        else
        {
            BuffData bd = new BuffData() { buff = bf, lasttime = lasttime };
            buffs.Add(bd);
            buffState |= bf;
        }
    }

    /// <summary>
    /// Runs each frame: counts every buff down by frame time and starts a blink once it falls under
    /// 2.7 seconds, then removes all expired buffs. Buffs that start at 2 seconds (_Spdup, _Froze,
    /// _Dizz) cross the threshold on their first frame, so _Dizz blinks for its whole life. For
    /// _Magni at 10 seconds, the blink starts after 7.3 seconds.
    /// </summary>
    public void UpdateBuff()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            bool pre = buffs[i].bEndPrepare;
            buffs[i].lasttime -= Time.deltaTime;
            if (buffs[i].lasttime < 2.7f)
            {
                buffs[i].bEndPrepare = true;
            }
            if (!pre && buffs[i].bEndPrepare)
            {//blink when time is almost used out
                switch (buffs[i].buff)
                {
                    case PlayerBuff._Magni:
                        StartCoroutine(BlinkEffect(buffPrefabs[0]));
                        break;
                    case PlayerBuff._Strong:
                        StartCoroutine(BlinkEffect(buffPrefabs[2]));
                        break;
                    case PlayerBuff._Avdwl:
                        StartCoroutine(BlinkEffect(buffPrefabs[1]));
                        break;
                    case PlayerBuff._Dizz:
                        StartCoroutine(BlinkEffect(buffPrefabs[4]));
                        break;
                    default:
                        break;
                }
            }
        }
        while (RemoveEndedBuff()) ;
    }
    /// <summary>
    /// Toggles the object nine times, 0.3 seconds apart, which takes 2.7 seconds and matches the
    /// blink threshold; an object that starts active ends inactive.
    /// </summary>
    private IEnumerator BlinkEffect(GameObject go)
    {
        int i = 0;
        while (i < 9)
        {
            go.SetActive(!go.activeInHierarchy);
            yield return new WaitForSeconds(0.3f);
            i++;
        }
    }
    /// <summary>
    /// Removes the first expired buff, undoes its visuals and side effects, and clears its bit with
    /// XOR. XOR acts as a clear here because the bit was set once, when the entry was created.
    /// Returning right after the removal avoids going on through a list that just changed.
    /// </summary>
    public bool RemoveEndedBuff()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buffs[i].lasttime <= 0)
            {
                switch (buffs[i].buff)
                {
                    case PlayerBuff._Magni:
                        buffPrefabs[0].SetActive(false);
                        buffPrefabs[0].transform.localEulerAngles = Vector3.zero;
                        break;
                    case PlayerBuff._Strong:
                        buffPrefabs[2].SetActive(false);
                        buffPrefabs[2].transform.localEulerAngles = new Vector3(90, 0, 0);
                        break;
                    case PlayerBuff._Avdwl:
                        buffPrefabs[1].SetActive(false);
                        buffPrefabs[1].transform.localEulerAngles = new Vector3(0,180,0);
                        break;
                    case PlayerBuff._Froze:
                        buffPrefabs[3].SetActive(false);
                        buffPrefabs[3].transform.localEulerAngles = Vector3.zero;
                        if (state == PlayerState._Stop)
                        {//unfrozen
                            state = PlayerState._Normal;
                            anim.Play("playerWalk");
                        }
                        break;
                    case PlayerBuff._Mist:
                        GameControl.instance.StartCoroutine(GameControl.instance.MistOff());
                        break;
                    case PlayerBuff._Dizz:
                        buffPrefabs[4].SetActive(false);
                        buffPrefabs[4].transform.localEulerAngles = Vector3.zero;
                        if (state == PlayerState._Stop)
                        {
                            state = PlayerState._Normal;
                            anim.Play("playerWalk");
                        }
                        break;
                }
                buffState ^= buffs[i].buff;
                buffs.Remove(buffs[i]);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Plays the button effect on every click, but uses the item only when one is equipped and its
    /// id is not 1.
    /// </summary>
    public void OnItemClick(Transform btn)
    {
        GameControl.instance.StartCoroutine(GameControl.instance.ButtonEffect(btn));
        if (equipped != null && equipped.id != 1)
        {
            UseItem();
        }
    }
    /// <summary>
    /// Expires every buff at once, so RemoveEndedBuff runs each one's cleanup, such as ending mist
    /// or unfreezing the player.
    /// </summary>
    public void CleanBuff()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].lasttime = 0;
        }
        while (RemoveEndedBuff()) ;
    }

    /// <summary>
    /// Keeps the equipped item only while the inventory still holds one with its id; otherwise the
    /// saved selection becomes -1 and equipped becomes null.
    /// </summary>
    public void ResetEquipment()
    {
        if (equipped != null)
        {
            GameObject itemgo = GameControl.instance.inventroy.FindFirstItem(equipped.id);
            if (itemgo == null)
            {
                PlayerPrefs.SetInt("eqpitem", -1);
                equipped = null;
            }
        }
    }
    /// <summary>
    /// Finishes the level: buffs and equipment are settled, all motion stops and the win state is
    /// shown. The level counter then advances, capped at 99, and is saved as level; reaching level
    /// 2 also shows the intro UI.
    /// </summary>
    public void ReachEnd()
    {
        CleanBuff();
        ResetEquipment();
        Camera.main.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        rig.velocity = Vector3.zero;
        state = PlayerState._Wait;
        anim.wrapMode = WrapMode.Default;
        GameControl.instance.state = GameControl.GameState._Wining;
        GameControl.instance.bgmSource.Stop();
        GameControl.instance.PlayVictoryAu();
        System.GC.Collect();
        GameControl.instance.SetGObyState();
        GameControl.instance.curLv++;
        if(GameControl.instance.curLv == 2)
        {
            GameControl.instance.uiIntro.SetActive(true);
        }
        if (GameControl.instance.curLv > 99)
        {
            GameControl.instance.curLv = 99;
        }
        PlayerPrefs.SetInt("level", GameControl.instance.curLv);
    }
    /// <summary>
    /// Puts the player back into _Normal; apart from Reset, this is the only exit from _Trans in
    /// this class.
    /// </summary>
    public void OnDoorAniEnd()
    {
        state = PlayerState._Normal;
    }

    /// <summary>
    /// Moves the player along a parabola over one second: y = from.y + 15t - 15t², which peaks 3.75
    /// above the start at t = 0.5 and returns to the start height at t = 1. Meanwhile z moves at a
    /// constant (to.z - from.z) per second, so a 3 track jump covers 3 units of z each second. x is
    /// held at 0, the collider is a trigger so nothing blocks the arc, and the end snaps exactly to
    /// the target.
    /// </summary>
    public IEnumerator Jump(Vector3 from, Vector3 to)
    {
        float halft = 0.5f;
        float v0y = 30 * halft;
        float v0x = (to.z - from.z) / (2 * halft);
        anim.Stop();
        bc.isTrigger = true;
        float t0 = Time.time;
        while (Time.time - t0 < 2 * halft)
        {
            float t = Time.time - t0;
            float y = from.y + v0y * t + (-15) * t * t;
            float z = from.z + v0x * t;
            transform.position = new Vector3(0, y, z);
            yield return null;
        }
        transform.position = to;
        anim.Play("playerWalk");
        bc.isTrigger = false;
        state = PlayerState._Normal;
    }
    /// <summary>
    /// Maps the track's z rotation to the child index of the face under the runner: 0° gives 0, 90°
    /// gives 3, 180° gives 2, anything else gives 1. The 1° tolerance absorbs float drift from
    /// rotation, on either side of 0° too, where a drift below it reads as nearly 360°.
    /// </summary>
    public int GetFaceNum()
    {
        if (Mathf.Abs(GameControl.instance.raceTrack.eulerAngles.z) < 1.0f || GameControl.instance.raceTrack.eulerAngles.z > 359.0f)
        {
            return 0;
        }
        else if (Mathf.Abs(GameControl.instance.raceTrack.eulerAngles.z - 90.0f) < 1.0f)
        {
            return 3;
        }
        else if (Mathf.Abs(GameControl.instance.raceTrack.eulerAngles.z - 180.0f) < 1.0f)
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Returns how far a forward trap throws the player. Because every branch breaks, only the
    /// farthest existing track up to 5 ahead is checked. An empty face, a coin or a treasure lands
    /// there; anything else lands one past it, or one short if it is the last track. Example: at
    /// index 10 with 13 tracks, offsets 5, 4 and 3 are out of range, so offset 2 is checked, and an
    /// empty face gives 2. With no track ahead the result is 0.
    /// </summary>
    int GetForwardCount(RaycastHit hit)
    {
        Transform current = hit.collider.transform.parent.parent;
        int curindex = current.GetSiblingIndex();
        int face = GetFaceNum();
        int forcount = 0;
        for (int i = 5; i > 0; i--)
        {
            if (curindex + i < current.parent.childCount)
            {
                Transform cur = current.parent.GetChild(curindex + i).GetChild(face);
                if (cur.childCount > 0)
                {
                    if (cur.GetChild(0).GetComponent<CoinScr>() != null || cur.GetChild(0).GetComponent<Tresure>() != null)
                    {
                        forcount = i;
                        break;
                    }
                    else 
                    {
                        if (curindex + i + 1 < current.parent.childCount)
                            forcount = i + 1;
                        else
                            forcount = i - 1;
                        break;
                    }
                }
                else
                {
                    forcount = i;
                    break;
                }
            }
        }
        return forcount;
    }

    /// <summary>
    /// Always returns 4 or 5. A track five behind holding something other than a coin or treasure
    /// on the current face gives 4; an empty face, a coin or treasure, or fewer than five tracks
    /// behind gives 5.
    /// </summary>
    int GetBackwardCount(RaycastHit hit)
    {
        Transform current = hit.collider.transform.parent.parent;
        int curindex = current.GetSiblingIndex();
        int face = GetFaceNum();
        int nbcount = 0;
        if (curindex - 5 > -1)
        {
            Transform cur = current.parent.GetChild(curindex - 5).GetChild(face);
            if (cur.childCount > 0)
            {
                if (cur.GetChild(0).GetComponent<CoinScr>() != null || cur.GetChild(0).GetComponent<Tresure>() != null)
                {
                    nbcount = 5;
                }
                else
                {
                    nbcount = 4;
                }
            }
            else
            {
                nbcount = 5;
            }
        }
        else
        {
            nbcount = 5;
        }
        return nbcount;
    }
}
