/*
 * Serializable layout of 100 track ints and a difficulty; GetCopy shares the tracks array with the
 * original.
 */
using UnityEngine;
using UnityEngine.Rendering;
[System.Serializable]
public class TrackData
{
    public int[] tracks = new int[100];
    public int difficulty;
    public TrackData GetCopy()
    {
        return (TrackData)this.MemberwiseClone();
    }
}
