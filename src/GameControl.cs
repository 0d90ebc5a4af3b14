using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static JsonWorker;

/// <summary>
/// The scene's controller: loads the saved progress, builds the level's track, turns it while the
/// runner plays, and switches the panels of each game state; it also grants the ad rewards.
/// </summary>
public class GameControl : MonoBehaviour
{
    public static GameControl instance;
    public GameObject player;
    public Transform raceTrack;
    public Transform[] trackElement;
    public Animation floorAnim;
    public AudioSource bgmSource;
    public AudioClip loseAu, victoryAu;
    public float cameraDistance;
    public int rotChangeRate;
    public Inventroy inventroy;
    public Shop shop;
    public Turntable drawModule;
    public Signup signmodule;
    public ChooseScript cs;
    public Text coinTxt, coinTxt_cho, rejuBtnTxt;
    public GameObject uiIntro, dieCountdown, dieSkip, uiPresent, mist;
    public GameObject uiPlaying, uiDyingPre, uiDying, uiWining;
    public GameObject rejuButton;
    public GameObject dieWatch;
    public enum GameState
    {
        _Playing,
        _DyingPre,
        _Dying,
        _Wining
    }
    public GameState state;
    public int retryCount, coinNum, curLv, signNum, watchCountTotal, presid, presnum, timeCount;
    public bool bShowReju, fsReady, iaLoaded, vaCached;
    public Vector3 cameraDiePos;
    public List<ModelData> ownedSkins;

    PlayerScript runner;
    Quaternion cameraRot;
    float runTime;
    int turnNum;
    int levelCoin;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        runner = player.GetComponent<PlayerScript>();
        cameraRot = Camera.main.transform.rotation;
        coinNum = PlayerPrefs.GetInt("coin");
        curLv = PlayerPrefs.GetInt("level", 1);
        signNum = PlayerPrefs.GetInt("signNum");
        watchCountTotal = PlayerPrefs.GetInt("wctotal");
        drawModule.drawTimesToday = PlayerPrefs.GetInt("dttoday");
        coinTxt.text = coinNum.ToString();
        coinTxt_cho.text = coinNum.ToString();
        LoadModels();
        LoadInventroy();
        LoadTracks();
        shop.InitializeSlots();
        shop.ChooseTest();
        shop.ReFreshSlotShow();
        inventroy.ReFreshSlotShow();
        drawModule.RandData();
        drawModule.BuildGOByData();
        InitOwnedSkins();
        if (signNum < 7)
        {
            signmodule.panel.SetActive(true);
            signmodule.InitToggles(signNum);
            signmodule.SignNew();
        }
        StartCoroutine(signmodule.GetDate());
        StartLevel();
    }

    /// <summary>
    /// Counts whole seconds of the run; every rotChangeRate seconds the track turns a quarter,
    /// forth on odd turns and back on even ones, unless the runner has _LockRo.
    /// </summary>
    void Update()
    {
        if (state == GameState._Playing)
        {
            runTime += Time.deltaTime;
            timeCount = (int)runTime;
            int turn = timeCount / rotChangeRate;
            if (turn != turnNum)
            {
                turnNum = turn;
                if ((runner.buffState & PlayerScript.PlayerBuff._LockRo) == 0)
                {
                    raceTrack.Rotate(0, 0, turn % 2 == 1 ? 90 : -90, Space.World);
                    floorAnim.Play();
                }
            }
        }
    }

    /// <summary>
    /// Builds level curLv and sets the runner running from its start.
    /// </summary>
    void StartLevel()
    {
        SetNextTrack();
        runTime = 0;
        timeCount = 0;
        turnNum = 0;
        Camera.main.transform.rotation = cameraRot;
        runner.Reset();
        state = GameState._Playing;
        bgmSource.Play();
        SetGObyState();
        levelCoin = coinNum;
    }

    /// <summary>
    /// Shows the panel of the state and hides the others; two states may share one panel.
    /// </summary>
    public void SetGObyState()
    {
        GameObject[] panels = { uiPlaying, uiDyingPre, uiDying, uiWining };
        GameObject cur = panels[(int)state];
        foreach (GameObject p in panels)
        {
            if (p != cur)
            {
                p.SetActive(false);
            }
        }
        cur.SetActive(true);
        if (state == GameState._DyingPre || state == GameState._Dying)
        {
            bool reju = state == GameState._DyingPre && bShowReju;
            rejuButton.SetActive(reju);
            dieCountdown.SetActive(state == GameState._DyingPre && !reju);
            rejuBtnTxt.text = "免费复活";
            dieWatch.GetComponent<watchVideoScript>().OnClickReju = OnRetryClick;
            dieWatch.SetActive(!reju);
        }
    }

    /// <summary>
    /// Rebuilds the track from the level's TrackData on face 0 of a level track; levels repeat
    /// past the last one. The last segment is tagged "over".
    /// </summary>
    public void SetNextTrack()
    {
        Transform holder = raceTrack.GetChild(0);
        for (int i = holder.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(holder.GetChild(i).gameObject);
        }
        raceTrack.rotation = Quaternion.identity;
        int[] tracks = levels[(curLv - 1) % levels.Count].tracks;
        int n = 0;
        for (; n < tracks.Length && tracks[n] != 0; n++)
        {
            AddSegment(holder, n, tracks[n], 0);
        }
        holder.GetChild(n - 1).tag = "over";
    }

    /// <summary>
    /// Appends a random piece of difficulty set after the last segment, on the face now on top.
    /// </summary>
    public void SetRandTrack_new(int set)
    {
        var sets = pieces.FindAll(p => p.difficulty == set);
        int[] tracks = sets[Random.Range(0, sets.Count)].tracks;
        Transform holder = raceTrack.GetChild(0);
        int z = (int)(holder.GetChild(holder.childCount - 1).localPosition.z + 0.5f) + 1;
        int face = runner.GetFaceNum();
        for (int i = 0; i < tracks.Length && tracks[i] != 0; i++)
        {
            AddSegment(holder, z + i, tracks[i], face);
        }
    }

    /// <summary>
    /// One segment at holder-local z with the element of its track code on the given face.
    /// </summary>
    void AddSegment(Transform holder, int z, int code, int face)
    {
        Transform seg = Instantiate(trackElement[0], holder);
        seg.localPosition = new Vector3(0, 0, z);
        seg.localRotation = Quaternion.identity;
        Transform f = seg.GetChild(face);
        if (code == 2)
        {
            Instantiate(trackElement[1], f);
        }
        else if (code == 3)
        {
            Instantiate(trackElement[5], f).GetComponent<Tresure>().SetBase(seg);
        }
        else if (code >= 20)
        {
            TrapScript trap = Instantiate(trackElement[4], f).GetComponent<TrapScript>();
            trap.type = (TrapScript.TrapType)(code - 20);
            trap.SetMatByType();
        }
        else if (code >= 10)
        {
            Instantiate(trackElement[2], f).GetComponent<WallScript>().type = (WallScript.WallType)(code - 10);
        }
    }

    public void RetryLevel()
    {
        StartLevel();
    }

    public void ResetonRetry()
    {
        rejuButton.SetActive(false);
        dieWatch.SetActive(false);
        dieCountdown.SetActive(false);
        dieSkip.SetActive(false);
    }

    public void OnRetryClick()
    {
        retryCount++;
        ResetonRetry();
        if (vaCached)
        {
            ShowReward(305);
        }
        else
        {
            RetryLevel();
        }
    }

    public void OnDieSkipClick()
    {
        state = GameState._Dying;
        SetGObyState();
    }

    public void GotoNextLevel()
    {
        PlayerPrefs.SetInt("coin", coinNum);
        retryCount = 0;
        StartLevel();
    }

    public void ContinueGame()
    {
        state = GameState._Playing;
        SetGObyState();
    }

    public void GetVideoCoin()
    {
        AddCoin(100);
    }

    /// <summary>
    /// Gives the coins gained this level once more; a second call gives nothing.
    /// </summary>
    public void GetDouble()
    {
        AddCoin(coinNum - levelCoin);
        levelCoin = coinNum;
    }

    void AddCoin(int num)
    {
        coinNum += num;
        PlayerPrefs.SetInt("coin", coinNum);
        coinTxt.text = coinNum.ToString();
        coinTxt_cho.text = coinNum.ToString();
    }

    public void ShowPresPage()
    {
        GivePresent(presnum);
    }

    public void GetDoublePresent()
    {
        GivePresent(presnum * 2);
    }

    /// <summary>
    /// presid 0 is coins, any other is an item.
    /// </summary>
    void GivePresent(int num)
    {
        if (presid == 0)
        {
            AddCoin(num);
        }
        else
        {
            inventroy.AddItem(presid, num);
        }
        uiPresent.SetActive(false);
    }

    public void OnDoubleClick()
    {
        if (vaCached)
        {
            ShowReward(303);
        }
    }

    public void OnPresDoubleClick()
    {
        if (vaCached)
        {
            ShowReward(308);
        }
        else
        {
            GetDoublePresent();
        }
    }

    public void OnVideoCoinClick()
    {
        if (vaCached)
        {
            ShowReward(301);
        }
    }

    /// <summary>
    /// The reward of code comes through SDKManager.onAdClose once the ad is clicked and closed.
    /// </summary>
    void ShowReward(int code)
    {
        SDKManager.GetInstance().ADcode = code;
        SDKManager.GetInstance().RequestAds(AdType.ShowReward, 300);
    }

    /// <summary>
    /// The unlocked skins of every set.
    /// </summary>
    public void InitOwnedSkins()
    {
        ownedSkins = new List<ModelData>();
        for (int set = 0; set < 3; set++)
        {
            ownedSkins.AddRange(GetModelsBySet(set).FindAll(m => m.State == ModState._Unlocked));
        }
    }

    public IEnumerator ButtonEffect(Transform btn)
    {
        btn.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        yield return new WaitForSeconds(0.1f);
        btn.localScale = Vector3.one;
    }

    public IEnumerator DelayShowSkip()
    {
        GameObject skip = uiPresent.GetComponent<PresentScript>().skipBtn;
        skip.SetActive(false);
        yield return new WaitForSeconds(3);
        skip.SetActive(true);
    }

    /// <summary>
    /// The wheel waits 30 seconds before the next draw.
    /// </summary>
    public IEnumerator StartDrawCountdown()
    {
        drawModule.but.interactable = false;
        yield return new WaitForSeconds(30);
        drawModule.but.interactable = true;
    }

    public IEnumerator MistOn()
    {
        mist.SetActive(true);
        yield break;
    }

    public IEnumerator MistOff()
    {
        mist.SetActive(false);
        yield break;
    }

    public void PlayLoseAu()
    {
        bgmSource.PlayOneShot(loseAu);
    }

    public void PlayVictoryAu()
    {
        bgmSource.PlayOneShot(victoryAu);
    }
}
