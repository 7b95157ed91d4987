/*
 * Scores blocks on a board laid out in rows of five grids by comparing each block's value with its
 * neighbours, read from Board.instance.blockGrids. SameBlkNum counts how many neighbours share or
 * differ in value, using a six-neighbour pattern that depends on whether the block's column is
 * even or odd. GetBlk resolves a neighbour index and returns null off the board or on an empty
 * grid. GetBadBlk gathers the blocks with the fewest matching neighbours, and GetGoodBlk gathers
 * those with the most. Each returns every block tied for the best score.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameAid : MonoBehaviour {
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Ranks by fewest same-valued neighbours, then by most different-valued ones. All blocks tied
    /// on both are returned, and a board with no blocks gives an empty array.
    /// </summary>
    public Block[] GetBadBlk() {
        List<BlockGrid> bgs = Board.instance.blockGrids;
        List<Block> ret = new List<Block>();
        int samenum,unsamenum,maxval,maxvalnum;
        // Starts at int.MaxValue so the first occupied grid always takes the lead.
        int minsnum = int.MaxValue;
        int minumaxnum = 0;

        foreach (var item in bgs) {
            if (item.block != null) {
                SameBlkNum(item,out samenum,out unsamenum,out maxval,out maxvalnum,false);
                if (samenum == minsnum) {
                    if (unsamenum == minumaxnum) {
                        ret.Add(item.block);
                    } else if(unsamenum > minumaxnum) {
                        minumaxnum = unsamenum;
                        ret.Clear();
                        ret.Add(item.block);
                    }
                } else if (samenum < minsnum) {//优先选同值数量最少的
                    minsnum = samenum;
                    minumaxnum = unsamenum;
                    ret.Clear();
                    ret.Add(item.block);
                }
            }
        }

        return ret.ToArray();
    }

    /// <summary>
    /// Ranks by most same-valued neighbours, then by fewest different ones. Both trackers start at
    /// 0, so a block with no matching neighbour is kept only if it has no neighbours at all. When
    /// nothing matches anywhere, the result holds just isolated blocks, or is empty.
    /// </summary>
    public Block[] GetGoodBlk() {
        List<BlockGrid> bgs = Board.instance.blockGrids;
        List<Block> ret = new List<Block>();
        int samenum, unsamenum, maxval, maxvalnum;
        int minsnum = 0;
        int minumaxnum = 0;

        foreach (var item in bgs) {
            if (item.block != null) {
                SameBlkNum(item, out samenum, out unsamenum, out maxval, out maxvalnum, false);
                if (samenum == minsnum) {
                    if (unsamenum == minumaxnum) {
                        ret.Add(item.block);
                    } else if (unsamenum < minumaxnum) {
                        minumaxnum = unsamenum;
                        ret.Clear();
                        ret.Add(item.block);
                    }
                } else if (samenum > minsnum) {
                    minsnum = samenum;
                    minumaxnum = unsamenum;
                    ret.Clear();
                    ret.Add(item.block);
                }
            }
        }

        return ret.ToArray();
    }

    /// <summary>
    /// Returns an empty array in every case.
    /// </summary>
    public Block[] GetGoodChgBlk() {
        List<Block> ret = new List<Block>();
        
        return ret.ToArray();
    }

    /// <summary>
    /// Expects grid.block to be non-null, which both callers check first. Only existing neighbours
    /// are counted, so samenum + unsamenum ranges from 0 to 6. Both callers pass ex as false, so
    /// maxval and maxvalnum stay 0.
    /// </summary>
    void SameBlkNum(BlockGrid grid,out int samenum,out int unsamenum,out int maxval,out int maxvalnum,bool ex) {
        samenum = 0;
        maxval = 0;
        maxvalnum = 0;
        unsamenum = 0;
        List<Block> blks = new List<Block>();
        // Even columns take three neighbours in the row above (left, same, right), the left and
        // right in the same row, and one directly below.
        if ((grid.gridIdx % 5) % 2 == 0) {
            Block otherb = GetBlk(grid.gridIdx - 5, -1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }
            
            otherb = GetBlk(grid.gridIdx - 5, 0);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }
            
            otherb = GetBlk(grid.gridIdx - 5, 1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }
            
            otherb = GetBlk(grid.gridIdx, -1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx, 1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }
            
            otherb = GetBlk(grid.gridIdx + 5, 0);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }
        } else {
            // Odd columns mirror the even layout: one neighbour directly above, left and right in
            // the same row, and three in the row below.
            Block otherb = GetBlk(grid.gridIdx, -1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx - 5, 0);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx, 1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx + 5, -1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx + 5, 0);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

            otherb = GetBlk(grid.gridIdx + 5, 1);
            if (otherb != null) {
                if (grid.block.blockValue == otherb.blockValue) {
                    samenum++;
                } else {
                    unsamenum++;
                }
                blks.Add(otherb);
            }

        }

        // For each neighbour, counts the later neighbours with the same value and keeps the value
        // with the highest count. For values [2,3,2,2], the first 2 finds two matches, giving
        // maxval 2 and maxvalnum 2, one less than the number of occurrences.
        if (blks.Count > 0 && ex) {
            int num = 0;
            for (int i = 0; i < blks.Count; i++) {
                num = 0;
                for (int j = i+1;j < blks.Count;j++) {
                    if (blks[i].blockValue == blks[j].blockValue) {
                        num++;
                    }
                }
                if (num > maxvalnum) {
                    maxvalnum = num;
                    maxval = blks[i].blockValue;
                }
            }
        }
        
    }

    /// <summary>
    /// Returns the block at column idx%5 + chg of row idx/5, or null. Example: idx 9 is column 4,
    /// and chg +1 gives column 5, which is rejected instead of wrapping to index 10 in the next
    /// row.
    /// </summary>
    Block GetBlk(int idx,int chg) {
        Block ret = null;
        int col = idx % 5 + chg;
        // Negative idx comes from a neighbour row above the top row. It is rejected before the
        // column test can use a negative remainder.
        if (idx < 0 || col < 0 || col > 4) {
            return ret;
        }
        // The column is already checked, so only the bottom edge of the board remains for the
        // range check.
        idx = idx + chg;
        if (idx >= 0 && idx < Board.instance.blockGrids.Count) {
            if (Board.instance.blockGrids[idx].block != null) {
                ret = Board.instance.blockGrids[idx].block;
            }
        }

        return ret;
    }
}
