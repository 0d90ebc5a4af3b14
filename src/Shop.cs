/*
 * Shows six items for sale, each with its price and whether it is affordable, plus a detail panel
 * for the chosen item, and buys that item with coins. Slot clicks set bChosen and call
 * ReFreshSlotShow, which redraws every slot and sets chosenid. OnPurchaseClick then spends coins
 * on chosenid and refreshes both the inventory and the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public GameObject panel;
    public List<Slot> slots;
    public Text cointxt;
    public GameObject ui_chosen;
    public Image chosen_img;
    public Text chosen_name;
    public Text chosen_des;
    public Text chosen_des_a;

    const int maxSlots = 6;
    public void InitializeSlots()
    {

        // Item ids 1 to 6 go to slots 0 to 5, so slots must hold at least maxSlots entries.
        slots[0].itemID = 1;
        slots[1].itemID = 2;
        slots[2].itemID = 3;
        slots[3].itemID = 4;
        slots[4].itemID = 5;
        slots[5].itemID = 6;

    }
    public void ChooseTest()
    {
        // Selects the first slot when none is chosen, so the detail panel has an item to show.
        int i = 0;
        for (;i<maxSlots;i++)
        {
            if (slots[i].bChosen)
            {
                break;
            }
        }
        if (i == maxSlots)
        {
            slots[0].bChosen = true;
        }
    }
    public void ReFreshSlotShow()
    {
        cointxt.text = GameControl.instance.coinNum.ToString();
        int chosennum = 0;
        for (int i= 0; i < maxSlots; i++)
        {
            if (slots[i].itemID > 0)
            {
                slots[i].img.enabled = true;
                slots[i].img.sprite = GameControl.instance.inventroy.itemimgs[slots[i].itemID];
                Item item = ItemFactory.GetItem(slots[i].itemID);
                slots[i].nameTxt.text = item.shortname;
                slots[i].equipTxt.text = item.price.ToString();
                // The price shows white when affordable and light red otherwise, for example with
                // 150 coins and a price of 200.
                if (GameControl.instance.coinNum >= item.price)
                {
                    slots[i].equipTxt.color = Color.white;
                }
                else
                {
                    slots[i].equipTxt.color = new Color(1, 0.4f, 0.4f);
                }
                if (slots[i].bChosen)
                {
                    chosennum++;
                    // The grandparent's first child is shown only for chosen slots; if several are
                    // chosen, the last one sets chosenid and fills the detail panel.
                    slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(true);
                    chosenid = slots[i].itemID;
                    Item cItem = ItemFactory.GetItem(chosenid);
                    chosen_img.sprite = slots[i].img.sprite;
                    chosen_name.text = cItem.name;
                    chosen_des.text = cItem.intro;
                    chosen_des_a.text = cItem.intro_add;
                    ui_chosen.SetActive(true);
                }
                else
                {
                    slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(false);
                }

            }
            else
            {
                slots[i].img.enabled = false;
                slots[i].img.sprite = null;
                slots[i].nameTxt.text = "";
                slots[i].equipTxt.text = "";
                slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(false);
            }
        }
        // With no slot chosen, chosenid goes back to -1, and then OnPurchaseClick does nothing.
        if (chosennum == 0)
        {
            chosenid = -1;
            ui_chosen.SetActive(false);
        }
    }

    public void OnBackClick()
    {
        JsonWorker.SaveInventroy();
        panel.SetActive(false);
    }
    /// <summary>
    /// -1 means no item is chosen; within this class only ReFreshSlotShow sets it.
    /// </summary>
    public int chosenid = -1;
    public void OnPurchaseClick(Transform btn)
    {
        if (chosenid != -1)
        {
            // The button effect plays on every click while an item is chosen, whether or not it is
            // affordable.
            GameControl.instance.StartCoroutine(GameControl.instance.ButtonEffect(btn));
            if (GameControl.instance.coinNum >= ItemFactory.GetItem(chosenid).price)
            {
                // Deducts the price, saves the balance under "coin", updates both coin texts, adds
                // one item and redraws the inventory and the shop.
                GameControl.instance.coinNum -= ItemFactory.GetItem(chosenid).price;
                PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
                GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
                GameControl.instance.inventroy.AddItem(chosenid, 1);
                GameControl.instance.inventroy.ReFreshSlotShow();
                GameControl.instance.shop.ReFreshSlotShow();
            }
        }
    }
}
