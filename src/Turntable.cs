/*
 * Builds and spins a weighted prize wheel. RandData or RandDataNew fills datas with six shuffled
 * prizes, BuildGOByData places one slice per prize, and SpintheBoard picks an index and starts
 * Rotate, which lands on that slice and passes the prize to GameControl's present popup. While a
 * spin runs, TurnoffPanel is taken off OnClickOff, so OnClickTurnoff cannot close the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Data
{
    public Sprite sprite;
    public string Explain;
    public int probability = 1;
    public int itemID = 0;
    public int num = 0;//道具个数
    public int groupID = 0;//道具组ID
}
[System.Serializable]
public class Group
{
    public int id = 0;//组ID
    public int prob = 0;//概率
}
public class Turntable : MonoBehaviour
{
    public GameObject prefab;
    public Button but;
    List<GameObject> gameObjects = new List<GameObject>();
    public List<Data> datas;

    public delegate void OnClickDelegate();
    public OnClickDelegate OnClickOff;
    public List<Group> groups;
    public GameObject panel;
    public Button off;

    public int drawTimesToday;
    bool bFirst;
    /// <summary>
    /// Set by GetCheckedInt in SpintheBoard; Rotate reads it for both the stop angle and the
    /// reward.
    /// </summary>
    int rewardindex;
    void Start ()
    {
        Init();
    }
    #region 随机一组，固定奖品
    public void RandData()
    {
        datas.Clear();

        List<Data> items = new List<Data>();
        // Weights here are 4, 1, 40, 40, 8 and 7, which total 100.
        Data d11 = new Data { sprite = GameControl.instance.inventroy.itemimgs[1], Explain = "×2", probability = 4, itemID = 1, num = 2 };
        items.Add(d11);
        Data d12 = new Data { sprite = GameControl.instance.inventroy.itemimgs[0], Explain = "×500", probability = 1, itemID = 0, num = 500};
        items.Add(d12);
        Data d13 = new Data { sprite = GameControl.instance.inventroy.itemimgs[2], Explain = "×2", probability = 40, itemID = 2, num = 2 };
        items.Add(d13);
        Data d14 = new Data { sprite = GameControl.instance.inventroy.itemimgs[0], Explain = "×50", probability = 40, itemID = 0, num = 50 };
        items.Add(d14);

        //配对转
        int i = Random.Range(3, 7);
        // Integer Random.Range excludes 7, so i is 3 to 6, and the loop below redraws j until it
        // differs from i.
        Data d15 = new Data { sprite = GameControl.instance.inventroy.itemimgs[i], Explain = "×1", probability = 8, itemID = i, num = 1 };
        items.Add(d15);
        int j;
        do
        {
            j = Random.Range(3, 7);
        } while (j == i);
        Data d16 = new Data { sprite = GameControl.instance.inventroy.itemimgs[j], Explain = "×1", probability = 7, itemID = j, num = 1 };
        items.Add(d16);
        //概率随机
        for (int a = 0; a < 6;)
        {
            // Redraws until each of the six items has been added once, which leaves datas
            // shuffled. Contains compares references, and every item is a separate instance.
            int ra = Random.Range(0, 6);
            if (datas.Contains(items[ra]))
            {
                continue;
            }
            datas.Add(items[ra]);
            a++;
        }
    }
    #endregion
    #region 随机池随机一组
    public void RandDataNew()
    {
        // Uses the same weights as RandData, so they again total 100, and adds groupID tags.
        datas.Clear();
        datas = new List<Data>();
        Data d1 = new Data { sprite = GameControl.instance.inventroy.itemimgs[1], Explain = "复活", probability = 1, itemID = 1, num = 1, groupID = 1 };
        Data d2 = new Data { sprite = GameControl.instance.inventroy.itemimgs[0], Explain = "✖\uFE0F50", probability = 4, itemID = 0, num = 50, groupID = 2 };
        Data d3 = new Data { sprite = GameControl.instance.inventroy.itemimgs[2], Explain = "手雷", probability = 40, itemID = 2, num = 1, groupID = 3 };
        Data d4 = new Data { sprite = GameControl.instance.inventroy.itemimgs[0], Explain = "✖\uFE0F5", probability = 40, itemID = 0, num = 5, groupID = 3 };
        int i = Random.Range(3, 7);
        Data d5 = new Data { sprite = GameControl.instance.inventroy.itemimgs[i], Explain = ItemFactory.GetItem(i).shortname, probability = 8, itemID = i, num = 1, groupID = 4 };
        int j;
        do
        {
            j = Random.Range(3, 7);
        } while (j == i);
        Data d6 = new Data { sprite = GameControl.instance.inventroy.itemimgs[j], Explain = ItemFactory.GetItem(j).shortname, probability = 7, itemID = j, num = 1, groupID = 4 };
        List<Data> item = new List<Data> { d1, d2, d3, d4, d5, d6 };
        //概率随机
        for (int a = 0; a < 6;)
        {
            int ra = Random.Range(0, 6);
            if (datas.Contains(item[ra]))
            {
                continue;
            }
            datas.Add(item[ra]);
            a++;
        }
    }
    #endregion
    public void BuildGOByData()
    {
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
        gameObjects.Clear();
        // Resets the wheel so the slice angles below are set from zero.
        transform.eulerAngles = Vector3.zero;
        for (int i = 0; i < datas.Count; i++)
        {
            GameObject go = Instantiate(prefab);
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            gameObjects.Add(go);
        }
        // Slice j is turned back by j slices, plus half a slice for an even count. For 6 prizes,
        // slice 2 sits at -(120+30) = -150 degrees.
        if (datas.Count % 2 == 0)
        {
            for (int j = 0; j < datas.Count; j++)
            {
                gameObjects[j].transform.eulerAngles -= new Vector3(0, 0, 360 / datas.Count) * j + new Vector3(0, 0, 180 / datas.Count);
            }
        }
        else
        {
            for (int j = 0; j < datas.Count; j++)
            {
                gameObjects[j].transform.eulerAngles -= new Vector3(0, 0, 360 / datas.Count) * j;
            }
        }
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].sprite != null)
            {
                gameObjects[i].GetComponentInChildren<Image>().sprite = datas[i].sprite;
            }
            if (datas[i].Explain != null)
            {
                gameObjects[i].GetComponentInChildren<Text>().text = datas[i].Explain;

            }
        }
    }

    void Init()
    {
        OnClickOff += TurnoffPanel;
    }

    /// <summary>
    /// Keeps a running total of weights in list order and compares it with the draw. With weights
    /// 40 then 4, a draw of 42 fails at index 0 (40) and returns 1 (44). It returns -1 only if the
    /// weights total no more than the draw.
    /// </summary>
    int GetCheckedInt()
    {
        int rdm = Random.Range(0, 100);
        for (int i = 0; i < datas.Count; i++)
        {

            int sum = 0;
            for (int j = 0; j <= i; j++)
            {
                sum += datas[j].probability;
            }
            if (rdm < sum)
            {
                return i;
            }


        }
        return -1;
    }
    /// <summary>
    /// Targets five full turns plus the chosen slice's centre. For 6 slices and index 2 that is
    /// 1800 + 150 = 1950 degrees, which brings slice 2 back to zero. Speed grows 0.2 per frame up
    /// to about 15 until two thirds of the target, then falls to 2, so the wheel eases in and out.
    /// </summary>
    IEnumerator Rotate()
    {
        float speed = 0;
        //order : plus -> minus
        int cycleInt = 5;
        float Degrees = 0;
        while (true)
        {
            if (Degrees > ((cycleInt * 360) + ((rewardindex + 0.5f) * 360 / datas.Count)) / 3 * 2)
            {
                if (speed > 2)
                {
                    speed -= 0.2f;
                }
            }
            else
            {
                if (speed <= 15)
                {
                    speed += 0.2f;
                }
            }

            Degrees += speed;
            transform.eulerAngles = new Vector3(0, 0, Degrees);
            if (Degrees > cycleInt * 360 + (rewardindex + 0.5f) * 360 / datas.Count)
            {
                break;
            }
            yield return null;
        }
        // Snaps to the exact target, because the last step overshoots it.
        transform.eulerAngles = new Vector3(0, 0, cycleInt * 360 + (rewardindex + 0.5f) * 360 / datas.Count);
        // Lets OnClickTurnoff close the panel again.
        OnClickOff += TurnoffPanel;
        
        GameControl.instance.presid = datas[rewardindex].itemID;

        GameControl.instance.presnum = datas[rewardindex].num;
        GameControl.instance.uiPresent.SetActive(true);
        GameControl.instance.StartCoroutine(GameControl.instance.DelayShowSkip());
        GameControl.instance.uiPresent.GetComponent<PresentScript>().presItem.sprite = GameControl.instance.inventroy.itemimgs[GameControl.instance.presid];
        GameControl.instance.uiPresent.GetComponent<PresentScript>().presNum.text = "X" + GameControl.instance.presnum.ToString();
        GameControl.instance.uiPresent.GetComponent<Animation>().Play();
    }
    public void OnClickLuckdraw(Transform btn)
    {
        GameControl.instance.StartCoroutine(GameControl.instance.ButtonEffect(btn));
        // With a rewarded ad cached, it requests the ad instead of spinning here.
        if (GameControl.instance.vaCached)
        {
            SDKManager.GetInstance().ADcode = 302;
            SDKManager.GetInstance().RequestAds(AdType.ShowReward, 300);
        }
        else
        {
            SpintheBoard();
        }
        

    }
    public void SpintheBoard()
    {
        drawTimesToday++;
        // Persists today's count under the key dttoday.
        PlayerPrefs.SetInt("dttoday", drawTimesToday);
        GameControl.instance.StartCoroutine(GameControl.instance.StartDrawCountdown());
        transform.eulerAngles = Vector3.zero;
        // Rotate restores this handler when the spin ends.
        OnClickOff -= TurnoffPanel;
        rewardindex = GetCheckedInt();
        StartCoroutine(Rotate());
    }
    public void TurnoffPanel()
    {
        panel.SetActive(false);
    }
    public void OnClickTurnoff()
    {
        OnClickOff?.Invoke();
    }
}
