/*
 * Holds the prefabs for coins, two kinds of obstacle, a WpTrigger and a door.
 */
using UnityEngine;

public class TrackEditorPrefab : MonoBehaviour
{
    public GameObject CoinPrefab;
    public GameObject Obstacle_A;
    public GameObject Obstacle_B;
    public GameObject WpTrigger;
    public GameObject Door;
}
