using System.Collections;
using UnityEngine;
using static JsonWorker;

/// <summary>
/// The skin chooser.
/// </summary>
public class ChooseScript : MonoBehaviour
{
    /// <summary>
    /// A preview's scale by its x position (SlotScript).
    /// </summary>
    public AnimationCurve translating;

    /// <summary>
    /// Unlocks and saves the skin, then rebuilds the owned skins.
    /// </summary>
    public IEnumerator UnlockModel(ModelData model)
    {
        model.State = ModState._Unlocked;
        JsonWorker.SaveModels();
        GameControl.instance.InitOwnedSkins();
        yield break;
    }
}
