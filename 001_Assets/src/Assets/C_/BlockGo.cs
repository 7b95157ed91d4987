/*
 * Plays a one-shot burst for a block. Every transform in singleParts flies 40 units up while
 * spinning four turns, and even-indexed parts take the given color. The whole GameObject is
 * destroyed once a spin finishes. Start sets the draw order of the trails beforehand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockGo : MonoBehaviour
{
    Transform srcBlock;
    public Transform baseBlocks;
    public List<Transform> singleParts;
    public List<TrailRenderer> singlePartsRender;

    // Start is called before the first frame update
    void Start()
    {
        // Draw order peaks at index 0 and falls symmetrically to index 3, with indices 1/5 and 2/4
        // paired. With fewer than six trails, the trails keep their default order.
        if (singlePartsRender.Count >= 6)
        {
            singlePartsRender[0].sortingOrder = 11;
            singlePartsRender[1].sortingOrder = 10;
            singlePartsRender[5].sortingOrder = 10;
            singlePartsRender[2].sortingOrder = 9;
            singlePartsRender[4].sortingOrder = 9;
            singlePartsRender[3].sortingOrder = 8;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlayFX(int blkval, Color32 c)
    {
        for (int i = 0; i < singleParts.Count; i++)
        {
            if (i % 2 == 0)
            {
                singleParts[i].GetComponent<SpriteRenderer>().color = c;

                singlePartsRender[i].GetComponent<TrailRenderer>().startColor = c;
                singlePartsRender[i].GetComponent<TrailRenderer>().endColor = c;
            }

            // The random stagger is below Count*0.06 s. With 6 parts, a part starts within 0 to
            // 0.36 s, so its move ends by 2.86 s, before the 3 s spin ends.
            float delayt = Random.Range(0f, singleParts.Count) * 0.06f;

            Hashtable ht = new Hashtable();
            ht.Add("y", transform.position.y + 40);            
            ht.Add("time", 2.5f);
            ht.Add("delay", delayt);
            ht.Add("easetype", iTween.EaseType.linear);
            ht.Add("oncomplete", "OnLeaveScreen");
            ht.Add("oncompletetarget", this.gameObject);
            ht.Add("oncompleteparams", i);
            iTween.MoveTo(singleParts[i].gameObject, ht);

            Hashtable r_ht = new Hashtable();
            r_ht.Add("rotation", new Vector3(0, 0, 360*4));
            r_ht.Add("time", 3f);   
            r_ht.Add("islocal", true);
            r_ht.Add("easetype", iTween.EaseType.linear);
            r_ht.Add("oncomplete", "OnRotateEnd");
            r_ht.Add("oncompletetarget", this.gameObject);
            // Every part's spin calls OnRotateEnd after 3 s, and the first such call destroys this
            // object.
            iTween.RotateTo(singleParts[i].gameObject, r_ht);
        }
    }

    void OnLeaveScreen(int i)
    {
        singleParts[i].GetComponent<SpriteRenderer>().enabled = false;
    }

    void OnRotateEnd()
    {
        Destroy(this.gameObject);
    }
}
