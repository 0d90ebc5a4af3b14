/*
 * Exposes the TrackData type nested in JsonWorker on a scene object so it can be edited.
 */
using UnityEngine;
using static JsonWorker;

public class TrackEditor : MonoBehaviour
{
    public JsonWorker.TrackData data;
}
