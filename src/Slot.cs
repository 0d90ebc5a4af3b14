/*
 * Holds one item slot's data and UI and is used by both the inventory and the shop. Clicks select
 * at most one slot per list, or equip at most one inventory item, and then redraw the list the
 * slot belongs to.
 */
using UnityEngine;
using UnityEngine.UI;
public class Slot : MonoBehaviour
{
    public int itemID;
    public int num;
    public Image img;
    public Text numTxt;
    public Text nameTxt;
    public Text equipTxt;
    public bool bChosen;
    public bool bEquipped;
    public Slot GetCopy()
    {
        // Shallow copy: img and the Text references still point at the same UI objects.
        return (Slot)this.MemberwiseClone();
    }
    public void OnSlotClick()
    {
        if (itemID > 0)
        {
            // Selecting first clears bChosen on every inventory slot, and clicking the chosen slot
            // deselects it; empty slots (itemID 0 or less) ignore clicks.
            if (!bChosen)
            {
                for (int i = 0; i < GameControl.instance.inventroy.slots.Count; i++)
                {
                    GameControl.instance.inventroy.slots[i].bChosen = false;
                }
                bChosen = true;
            }
            else
            {
                bChosen = false;
            }
            GameControl.instance.inventroy.ReFreshSlotShow();
        }
    }
    public void OnShopSlotClick()
    {
        if (itemID > 0)
        {
            if (!bChosen)
            {
                for (int i = 0; i < GameControl.instance.shop.slots.Count; i++)
                {
                    GameControl.instance.shop.slots[i].bChosen = false;
                }
                bChosen = true;
            }
            else
            {
                bChosen = false;
            }
            GameControl.instance.shop.ReFreshSlotShow();
        }
    }
    public void OnEquipClick()
    {
        if (itemID > 0)
        {
            if (!bEquipped)
            {
                for (int i = 0; i < GameControl.instance.inventroy.slots.Count; i++)
                {
                    GameControl.instance.inventroy.slots[i].bEquipped = false;
                }
                bEquipped = true;
                // The equipped item is given to the player and its id is stored under "eqpitem";
                // unequipping stores -1.
                GameControl.instance.player.GetComponent<PlayerScript>().equipped=ItemFactory.GetItem(itemID);
                PlayerPrefs.SetInt("eqpitem", itemID);
            }
            else
            {
                bEquipped = false;
                GameControl.instance.player.GetComponent<PlayerScript>().equipped = null;
                PlayerPrefs.SetInt("eqpitem", -1);
            }
            GameControl.instance.inventroy.ReFreshSlotShow(); 
        }
        else
        {
            // An empty slot still marked as equipped drops the flag and the stored id but leaves
            // the player's equipped item unchanged.
            if (bEquipped)
            {
                bEquipped = false;
                PlayerPrefs.SetInt("eqpitem", -1);
            } 
        }
    }
}
