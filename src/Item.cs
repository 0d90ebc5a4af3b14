/// <summary>
/// An item of the shop and the bag; ItemFactory makes them by id.
/// </summary>
public class Item
{
    public enum Func
    {
        _EXPLO,
        _BULDZ,
        _CLCOI,
        _STRONG,
        _AVDWL,
        _AVDTP
    }
    public int id;
    public Func func;
    public string name;
    public string shortname;
    public int price;
    public string intro;
    public string intro_add;
}
