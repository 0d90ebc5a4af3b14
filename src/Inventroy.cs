using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bag. Its slots hold the items (itemID, num; itemID 0 or less is empty); every change is
/// saved through JsonWorker.
/// </summary>
public class Inventroy : MonoBehaviour
{
    /// <summary>
    /// 0 is the coin, 1 to 6 the items.
    /// </summary>
    public Sprite[] itemimgs;
    public List<Slot> slots;

    /// <summary>
    /// Adds to the slot that holds the item, else to the first empty one.
    /// </summary>
    public void AddItem(int id, int num)
    {
        Slot slot = slots.Find(s => s.itemID == id) ?? slots.Find(s => s.itemID <= 0);
        slot.itemID = id;
        slot.num += num;
        JsonWorker.SaveInventroy();
        ReFreshSlotShow();
    }
    public void UseItem(int id)
    {
        Slot slot = slots.Find(s => s.itemID == id);
        slot.num--;
        if (slot.num <= 0)
        {
            slot.itemID = 0;
            slot.num = 0;
        }
        JsonWorker.SaveInventroy();
        ReFreshSlotShow();
    }
    public GameObject FindFirstItem(int id)
    {
        Slot slot = slots.Find(s => s.itemID == id);
        return slot == null ? null : slot.gameObject;
    }
    /// <summary>
    /// Redraws every slot; the equipped mark follows "eqpitem".
    /// </summary>
    public void ReFreshSlotShow()
    {
        int eqp = PlayerPrefs.GetInt("eqpitem");
        foreach (Slot slot in slots)
        {
            bool full = slot.itemID > 0;
            slot.img.enabled = full;
            slot.img.sprite = full ? itemimgs[slot.itemID] : null;
            slot.numTxt.text = full ? slot.num.ToString() : "";
            slot.bEquipped = full && slot.itemID == eqp;
            slot.equipTxt.text = full ? (slot.bEquipped ? "已装备" : "装备") : "";
            // The chosen highlight is the first child of the slot's grandparent, as in Shop.
            slot.transform.parent.parent.GetChild(0).gameObject.SetActive(full && slot.bChosen);
        }
    }
}
