/*
 * When the player touches this object, it places an element in a free lane of each of up to 15
 * tracks, starting at the base grid set through SetBase, and then removes itself.
 */
using UnityEngine;

public class Tresure : MonoBehaviour
{
    Transform baseGrid;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag=="Player")
        {
            int index = baseGrid.GetSiblingIndex();
            for (int n=0;n<15;n++)
            {
                // Tracks past the parent's last child are skipped, so near the end fewer than 15
                // tracks get an element.
                if (index+n >= 0 && index +n<= baseGrid.parent.childCount-1)
                {
                    Transform track = baseGrid.parent.GetChild(index + n);
                    bool bFull = true;
                    for(int l = 0; l < 4; l++)
                    {
                        // A lane counts as taken when its first child is not tagged Trap, so a
                        // lane holding a trap can still receive the new element.
                        bFull &= (track.GetChild(l).childCount>0&& track.GetChild(l).GetChild(0).tag!="Trap");
                    }
                    if (!bFull) {
                        int i;
                        // The retry loop ends because bFull was false, which means at least one
                        // lane is free.
                        do
                        {
                            i = Random.Range(0, 4);
                        } while (track.GetChild(i).childCount > 0 && track.GetChild(i).GetChild(0).tag != "Trap");
                        Instantiate(GameControl.instance.trackElement[1], track.GetChild(i)); 
                    }
                    
                }
            }
            Destroy(gameObject);
        }
    }
    public void SetBase(Transform bs)
    {
        baseGrid = bs;
    }
}
