/*
 * Connects the game to ad methods on the Android activity and turns the activity's callbacks back
 * into game actions. One persistent instance, reached through GetInstance, registers four ad kinds
 * at start. Callers set ADcode to say what an interstitial or reward ad is for and then call
 * RequestAds, which pauses time for the full-screen kinds. The callbacks take the ad kind as a
 * string; on close they grant whatever ADcode names, restore Time.timeScale and reset ADcode to
 * -1. onAdClick records that a reward ad was clicked, and onAdClose requires that before it grants
 * a reward.
 */
using System.Security.Cryptography;
using UnityEngine;
using static JsonWorker;

public class SDKManager : MonoBehaviour
{
    static SDKManager instance;
    /// <summary>
    /// Unity cannot construct a MonoBehaviour with new; called before Awake has set instance,
    /// GetInstance puts one on a new "SDKManager" object, whose Awake keeps it across scenes.
    /// </summary>
    private SDKManager() { }
    public static SDKManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("SDKManager").AddComponent<SDKManager>();
        }
        return instance;
    }

    public bool rwClicked;
    public float fsCd;
    public bool bFsCd;
    AndroidJavaClass ac;
    AndroidJavaObject ao;
    /// <summary>
    /// ADcode names the purpose of the pending ad and is -1 when there is none; onAdClose and
    /// onAdFailed reset it.
    /// </summary>
    public int ADcode=-1;
    private void Awake()
    {
        gameObject.name = "SDKManager";
        // A second copy, such as one placed in a later scene, is destroyed at once, so the
        // existing instance keeps its state.
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
    private void Update()
    {
        // While bFsCd is set, fsCd counts seconds since the last full-screen ad closed, and both
        // reset after 180 s. Time.deltaTime is scaled, so the count stops while timeScale is 0.
        if (bFsCd)
        {
            fsCd += Time.deltaTime;
            if (fsCd > 180.0f)
            {
                bFsCd = false;
                fsCd = 0.0f;
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ac = this.ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
                // The param values 1, 100, 200 and 300 mark the ad kinds; 100, 200 and 300 are the
                // same codes that the callbacks below test as strings.
                InitializeAds("UInitBanner", ao, "10500", "10500", 1, -1);
                InitializeAds("UInitInterstitialAd", ao, "10501", "10501", 100, -1);
                InitializeAds("UInitFullScreenVideo", ao, "10502", "10502", 200, -1);
                InitializeAds("UInitReward", ao, "rw005", "rw005", 300, -1);
                
            }
        }
    }
    private void InitializeAds(string Method, AndroidJavaObject ao, string adId, string openId, int param, int limit)
    {
        ao.Call(Method, ao, adId, openId, param, limit);
    }
    public void RequestAds(AdType Type, int param)
    {
        // Off Android nothing is called, no callback arrives and timeScale stays as it was.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject ao = ac.GetStatic<AndroidJavaObject>("currentActivity");

                if (ao != null)
                {
                    if (Type == AdType.ShowBanner)
                    {
                        ao.Call("UShowBanner");
                    }
                    else if (Type == AdType.CloseBanner)
                    {
                        ao.Call("UCloseBanner");
                    }
                    else if (Type == AdType.ShowNativeBanner)
                    {
                        ao.Call("UShowNativeBanner");
                    }
                    else if (Type == AdType.CloseNativeBanner)
                    {
                        ao.Call("UCloseNativeBanner");
                    }
                    else if (Type == AdType.ShowInterstitialAd)
                    {
                        // Time stops while an interstitial, reward or full-screen ad is shown;
                        // onAdClose or onAdFailed sets it back to 1.
                        Time.timeScale = 0;
                        ao.Call("UShowInterstitialAd", param);
                    }
                    else if (Type == AdType.ShowReward)
                    {
                        Time.timeScale = 0;
                        ao.Call("UShowReward", param);
                    }
                    else if (Type == AdType.ShowFullScreenVideo)
                    {
                        Time.timeScale = 0;
                        ao.Call("UShowFullScreenVideo", param);
                    }
                    else if (Type == AdType.ShowNativeInterstitialAd)
                    {
                        ao.Call("UShowNativeInterstitialAd", param);
                    }
                    else if (Type == AdType.ShowSplashAd)
                    {
                        ao.Call("UShowSplashAd");
                    }
                }
            }
        }
    }
    public void onAdReady(object obj)
    {
        // The readiness flags on GameControl are set per ad kind and are not cleared by this
        // class.
        if ((string)obj == "100")
        {
            GameControl.instance.iaLoaded = true;
        }
        if ((string)obj == "200")
        {
            GameControl.instance.fsReady = true;
        }
        if ((string)obj == "300")
        {
            GameControl.instance.vaCached = true;
        }
    }
    public void onAdClose(object obj)
    {
        if ((string)obj == "100")
        {
            // For interstitials, code 104 resumes the game and 105 moves to the next level; every
            // other code only restores time.
            switch (ADcode)
            {
                case 101: break;
                case 102: break;
                case 103: break;
                case 104: GameControl.instance.ContinueGame(); break;
                case 105: GameControl.instance.GotoNextLevel(); break;
                default: break;
            }
        }
        else if ((string)obj == "200")
        {
            // Starts the 180-second full-screen cooldown that Update counts.
            bFsCd = true;
            GameControl.instance.SetGObyState();
        }
        else if ((string)obj == "300")
        {
            // A reward is granted only if onAdClick reported a click on the reward ad before it
            // closed.
            if (rwClicked)
            {
                switch (ADcode)
                {
                    //coin get.
                    case 301:
                        GameControl.instance.GetVideoCoin();
                        break;
                    //lotus radio get.
                    case 302:
                        GameControl.instance.drawModule.SpintheBoard();
                        break;
                    //coin double.
                    case 303:
                        GameControl.instance.GetDouble();
                        break;
                    //rejuv
                    case 305:
                        GameControl.instance.RetryLevel();
                        break;
                    //sign get.
                    case 306:
                        GameControl.instance.signmodule.GetSignRewardDouble();
                        break;
                    //present page skip get .
                    case 307:
                        GameControl.instance.ShowPresPage();
                        break;
                    //present page double get.
                    case 308:
                        GameControl.instance.GetDoublePresent();
                        break;

                }
                // Codes above 30000 unlock a model: the tens digit is the set and the units digit
                // is the index within it, so 30125 gives set 2, model 5.
                if (ADcode>30000)
                {
                    int i = ADcode % 100 / 10;
                    int j= ADcode % 10;
                    ModelData model = JsonWorker.GetModelsBySet(i)[j];
                    GameControl.instance.cs.StartCoroutine(GameControl.instance.cs.UnlockModel(model));
                }
                
            }
            rwClicked = false;
        }
        // With ADcode 103 the game stays paused after any close.
        if (ADcode != 103)
        {
            Time.timeScale = 1;
        }
        ADcode = -1;
        
    }
    public void onAdShow(object obj)
    {

    }
    /// <summary>
    /// A failed ad never closes, so the resume that onAdClose would do comes here: a failed
    /// full-screen ad still shows the state's panel, time runs again unless ADcode is 103, and
    /// ADcode is reset.
    /// </summary>
    public void onAdFailed(object obj)
    {
        Debug.Log(obj);
        if ((string)obj == "200")
        {
            GameControl.instance.SetGObyState();
        }
        if (ADcode != 103)
        {
            Time.timeScale = 1;
        }
        ADcode = -1;
    }
    public void onAdClick(object obj)
    {
        if ((string)obj == "300")
        {
            rwClicked = true;
            // Each reward-ad click raises the total and stores it under "wctotal".
            GameControl.instance.watchCountTotal ++;
            PlayerPrefs.SetInt("wctotal", GameControl.instance.watchCountTotal);
        }
        
    }
    public void onShowMsg(object obj)
    {
        if (((string)obj).Split('_')[1] == "103")
        {

        }
    }
}
