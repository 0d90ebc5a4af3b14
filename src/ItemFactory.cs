/// <summary>
/// Items 1 to 6; item i has Func i-1. Any other id gives null.
/// </summary>
public static class ItemFactory
{
    /// <summary>
    /// All five arrays are read at index id - 1 and must keep six entries in the same order.
    /// </summary>
    static readonly string[] names = { "复活", "手雷", "吸金磁铁", "金刚之躯", "穿墙术", "避险符" };
    static readonly string[] shortnames = { "复活", "手雷", "磁铁", "金刚", "穿墙", "避险" };
    static readonly int[] prices = { 300, 100, 150, 200, 200, 150 };
    static readonly string[] intros = { "倒下后原地复活一次", "炸开前方的障碍", "吸取附近的金币", "撞碎身旁的墙", "穿过前方和身旁的墙", "避开陷阱" };
    static readonly string[] intro_adds = { "装备后死亡时可用", "每局限用一次", "持续10秒", "持续10秒", "持续5秒", "每局限用一次" };

    public static Item GetItem(int id)
    {
        if (id < 1 || id > 6)
        {
            return null;
        }
        int i = id - 1;
        // Each call builds a new Item; id 3, for example, reads index 2 and gets Func value 2.
        return new Item { id = id, func = (Item.Func)i, name = names[i], shortname = shortnames[i], price = prices[i], intro = intros[i], intro_add = intro_adds[i] };
    }
}
