/*
 * Runs a weekly sign-in that gives one reward per day. GetDate fetches the current time from a web
 * service, clears the stored count when the last sign-in fell in a different week, and marks the
 * signed days. The reward day is read from GameControl.instance.signNum. A plain claim, a skip
 * once the skip button appears after five seconds, or a doubled claim after a reward video each
 * grant the reward, advance that counter and close the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static JsonWorker;

public class Signup : MonoBehaviour
{
    public const string SignNumPrefs = "SignNum";
    public const string SignDataPrefs = "SignData";
    public Toggle[] toggles;
    public GameObject panel;
    public GameObject skip;
    public Button dbReward;
    private const string ntpUrl = "http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2";
    private int signNum;
    private DateTime today;
    private DateTime signData;
    /// <summary>
    /// Reads the current time from a web time service instead of the device clock. Uses the text
    /// after the first '=' and its first 10 characters as Unix seconds. When the service cannot be
    /// reached or answers in another form, the device clock stands in.
    /// </summary>
    public IEnumerator GetDate()
    {
        WWW www = new WWW(ntpUrl);
        yield return www;
        try
        {
            string dateTimeString = www.text.Split('=')[1].Substring(0, 10);
            today = GetTime(dateTimeString);
        }
        catch (Exception e)
        {
            Debug.Log(www.error ?? e.Message);
            today = DateTime.Now;
        }
        Debug.Log(today);
        signData = DateTime.Parse(PlayerPrefs.GetString(SignDataPrefs, DateTime.MinValue.ToString()));
        // With no stored date, the default MinValue is parsed, and its week never matches today's,
        // so both keys are deleted; deleting keys that are absent does nothing.
        if (NeedClean())
        {
            PlayerPrefs.DeleteKey(SignNumPrefs);
            PlayerPrefs.DeleteKey(SignDataPrefs);
        }
        signNum = PlayerPrefs.GetInt(SignNumPrefs, 0);
        RefreshView();
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public DateTime GetTime(string timeStamp)
    {
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        // Appending seven zeros turns seconds into 100-nanosecond ticks: "0000000100" becomes
        // 1,000,000,000 ticks, which is 100 seconds after the local epoch start.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }
    public void OnSignClick()
    {
        // Allows at most one sign-in per calendar day, and no more in a week than there are days.
        if (!IsOneDay(signData, today) && signNum < toggles.Length)
        {
            // signData is updated as well, so a second click on the same day fails the IsOneDay
            // check.
            signNum++;
            signData = today;
            PlayerPrefs.SetString(SignDataPrefs, today.ToString());
            PlayerPrefs.SetInt(SignNumPrefs, signNum);
            RefreshView();
            UserGift();
        }
    }
    private void RefreshView()
    {
        // Only turns toggles on, for days 0 to signNum - 1, so signNum must not exceed
        // toggles.Length.
        for (int i = 0; i < signNum; i++)
        {
            toggles[i].isOn = true;
        }
    }
    private bool IsOneDay(DateTime t1, DateTime t2)
    {
        // Compares calendar dates only and ignores the time of day.
        return t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day;
    }
    private DateTime GetMonday(DateTime t)
    {
        int day = (int)t.DayOfWeek;
        // Sunday (0) counts as day 7, so weeks run from Monday to Sunday; a Wednesday (3) moves
        // back 2 days and a Sunday moves back 6.
        day = day == 0 ? 7 : day;
        return t.AddDays(1 - day);
    }
    private bool NeedClean()
    {
        var mondayToday = GetMonday(today);
        var mondayPrev = GetMonday(signData);
        // True when the two dates fall in different Monday-based weeks.
        return !IsOneDay(mondayToday, mondayPrev);
    }
    private void UserGift()
    {
        GetSignReward();
    }
    // Update is called once per frame
    private void Update()
    {
        // The double-reward button can be used only while a reward video is cached, and this is
        // checked every frame.
        if (GameControl.instance.vaCached)
        {
            dbReward.interactable = true;
        }
        else
        {
            dbReward.interactable = false;
        }
    }
    public void InitToggles(int signnum)
    {
        // Turns on the days below signnum and turns the rest off, setting each SignToggle's bInit
        // after its own state is set.
        for (int i=0;i<toggles.Length;i++)
        {
            if (i<signnum)
            {
                toggles[i].isOn = true;
            }
            else
            {
                toggles[i].isOn = false;
            }
            toggles[i].gameObject.GetComponent<SignToggle>().bInit = true;
        }

    }
    public void SignNew()
    {
        int signNum = GameControl.instance.signNum;
        // GameControl.instance.signNum indexes the toggles and must be below toggles.Length; the
        // reward sprite is forced to its signed form.
        toggles[signNum].isOn = true;
        SignToggle signtg = toggles[signNum].transform.GetComponent<SignToggle>();
        signtg.img_reward.sprite = signtg.reward_signed;
    }
    private void OnEnable()
    {
        // Each time the panel opens, the skip button is hidden for five seconds.
        StartCoroutine(DelayShowSkip());
    }

    private IEnumerator DelayShowSkip()
    {
        skip.SetActive(false);
        yield return new WaitForSeconds(5);
        skip.SetActive(true);
    }

    public void OnSkipClick()
    {
        GetSignReward();
    }
    private void GetSignReward()
    {
        // The day index 0 to 6 picks the reward; any other value grants nothing but still advances
        // the counter below.
        switch (GameControl.instance.signNum)
        {
            case 0:
                GameControl.instance.inventroy.AddItem(1, 1);
                break;
            case 1:
                // A model unlock changes only the in-memory state; SavingModel then writes it and
                // refreshes the owned skins.
                JsonWorker.GetModelBySetId(2,0).State = ModState._Unlocked;
                StartCoroutine(SavingModel());
                break;
            case 2:
                GameControl.instance.inventroy.AddItem(2, 5);
                break;
            case 3:
                GameControl.instance.coinNum += 200;
                PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
                break;
            case 4:
                GameControl.instance.inventroy.AddItem(4, 3);
                break;
            case 5:
                GameControl.instance.inventroy.AddItem(6, 2);
                break;
            case 6:
                JsonWorker.GetModelBySetId(0, 5).State = ModState._Unlocked;
                StartCoroutine(SavingModel());
                break;
        }
        GameControl.instance.signNum++;
        // The count is stored under "signNum", a different key from SignNumPrefs.
        PlayerPrefs.SetInt("signNum", GameControl.instance.signNum);
        panel.SetActive(false);
    }
    public void OnDoubleRewardClick()
    {
        // With a cached video the reward waits for the ad: ADcode 306 makes SDKManager.onAdClose
        // call GetSignRewardDouble once the clicked ad closes. Without a cached video the doubled
        // reward is given at once.
        if (GameControl.instance.vaCached)
        {
            SDKManager.GetInstance().ADcode = 306;
            SDKManager.GetInstance().RequestAds(AdType.ShowReward, 300);
        }
        else
        {
            GetSignRewardDouble();
        }
    }
    public void GetSignRewardDouble()
    {
        // Doubles the daily amounts; on the two model days, 200 or 500 coins are added on top of
        // the unlock.
        switch (GameControl.instance.signNum)
        {
            case 0:
                GameControl.instance.inventroy.AddItem(1, 2);
                break;
            case 1:
                JsonWorker.GetModelBySetId(2, 0).State = ModState._Unlocked;
                StartCoroutine(SavingModel());
                GameControl.instance.coinNum += 200;
                PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
                break;
            case 2:
                GameControl.instance.inventroy.AddItem(2, 10);
                break;
            case 3:
                GameControl.instance.coinNum += 400;
                PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
                break;
            case 4:
                GameControl.instance.inventroy.AddItem(4, 6);
                break;
            case 5:
                GameControl.instance.inventroy.AddItem(6, 4);
                break;
            case 6:
                JsonWorker.GetModelBySetId(0, 5).State = ModState._Unlocked;
                StartCoroutine(SavingModel());
                GameControl.instance.coinNum += 500;
                PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
                break;
        }
        GameControl.instance.signNum++;
        PlayerPrefs.SetInt("signNum", GameControl.instance.signNum);
        panel.SetActive(false);
    }

    IEnumerator SavingModel()
    {
        // Waits 0.1 s after saving before calling InitOwnedSkins.
        JsonWorker.SaveModels();
        yield return new WaitForSeconds(0.1f);
        GameControl.instance.InitOwnedSkins();
    }
}
