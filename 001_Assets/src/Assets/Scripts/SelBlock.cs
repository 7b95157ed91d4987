/*
 * Places a marker at a grid's position and, when asked, has the board delete that grid's block
 * with sound.
 */
using UnityEngine;

public class SelBlock : MonoBehaviour {
    BlockGrid linkGrid;

    public void Init(Vector3 pos, BlockGrid grid) {
        transform.position = pos;
        linkGrid = grid;
    }

    public void HideMe() {
        gameObject.SetActive(false);
    }

    public void DelLinkBlk() {
        Board.instance.DelBlockWithSnd(linkGrid);
    }
}
