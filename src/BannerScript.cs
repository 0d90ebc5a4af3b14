using UnityEngine;

/// <summary>
/// Marks a banner slot of the skin chooser (SlotScript).
/// </summary>
public class BannerScript : MonoBehaviour
{
}
