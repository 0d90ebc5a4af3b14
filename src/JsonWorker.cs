using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Skins, bag and tracks as JSON. Skins and bag are saved under Application.persistentDataPath;
/// the defaults and the tracks come from Resources.
/// </summary>
public static class JsonWorker
{
    /// <summary>
    /// Inside JsonWorker the name TrackData means this empty subclass, so levels and pieces are
    /// lists of it.
    /// </summary>
    public class TrackData : global::TrackData
    {
    }
    public enum ModState
    {
        _Locked,
        _Unlocked
    }
    public class ModelData
    {
        public int set;
        public int id;
        public ModState State;
    }
    class SlotData
    {
        public int itemID;
        public int num;
    }
    class TrackFile
    {
        public List<TrackData> levels;
        public List<TrackData> pieces;
    }
    public static List<TrackData> levels;
    public static List<TrackData> pieces;
    static List<ModelData> models;

    static string FilePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }
    public static List<ModelData> GetModelsBySet(int set)
    {
        // LoadModels must run first; until then models is null and this throws.
        List<ModelData> list = models.FindAll(m => m.set == set);
        list.Sort((a, b) => a.id - b.id);
        return list;
    }
    public static ModelData GetModelBySetId(int set, int id)
    {
        // Gives null when no model has both this set and this id.
        return models.Find(m => m.set == set && m.id == id);
    }
    public static void LoadModels()
    {
        string path = FilePath("models.json");
        // Once a saved file exists it wins over the models resource, so later changes to that
        // resource reach only players without one.
        models = JsonMapper.ToObject<List<ModelData>>(File.Exists(path) ? File.ReadAllText(path) : Resources.Load<TextAsset>("models").text);
    }
    public static void SaveModels()
    {
        File.WriteAllText(FilePath("models.json"), JsonMapper.ToJson(models));
    }
    /// <summary>
    /// Fills the bag's slots in order; with no saved bag they stay as they are.
    /// </summary>
    public static void LoadInventroy()
    {
        string path = FilePath("inventroy.json");
        if (File.Exists(path))
        {
            List<Slot> slots = GameControl.instance.inventroy.slots;
            List<SlotData> bag = JsonMapper.ToObject<List<SlotData>>(File.ReadAllText(path));
            // Slots past the saved count keep their values, and a saved bag longer than the slot
            // list throws.
            for (int i = 0; i < bag.Count; i++)
            {
                slots[i].itemID = bag[i].itemID;
                slots[i].num = bag[i].num;
            }
        }
    }
    public static void SaveInventroy()
    {
        List<SlotData> bag = GameControl.instance.inventroy.slots.ConvertAll(s => new SlotData { itemID = s.itemID, num = s.num });
        File.WriteAllText(FilePath("inventroy.json"), JsonMapper.ToJson(bag));
    }
    public static void LoadTracks()
    {
        TrackFile file = JsonMapper.ToObject<TrackFile>(Resources.Load<TextAsset>("tracks").text);
        levels = file.levels;
        pieces = file.pieces;
    }
}
