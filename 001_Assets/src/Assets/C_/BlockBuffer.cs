/*
 * Keeps the row of waiting blocks that the player sends onto the board. Awake precomputes a
 * centered row of slot positions for each block count listed in preBlockGridsNum. Update refills
 * the row through PushBlocks whenever it is empty. PopBlocks flies the blocks to random free
 * grids, and OnPopBlocksEnd counts the landings to invoke the caller's callback once. bufferThree,
 * set from the number of free grids, switches refills between exactly three blocks and a random
 * larger count. Each step uses helpBoard when it is assigned and Board.instance otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockBuffer : MonoBehaviour
{
    public float deltaX = 1.35f;
    public int numberMax = 5;
    public Transform prePosTrans;
    public GameObject blockPreb;
    public List<int> preBlockGridsNum;
    List<List<Vector3>> preBlockGrids;
    public List<Block> blocks;
    bool bufferThree;
    int popBlockNum;
    public AudioClip blockAppear;
    public AudioClip blockFly;
    public AudioClip blockMove;
    public AudioClip blockOnGrid;
    public GameObject SoundPlayer;

    public HelpBoard helpBoard;

    private void Awake()
    {
        bufferThree = false;
        blocks = new List<Block>();
        preBlockGrids = new List<List<Vector3>>();
        float wid = blockPreb.GetComponent<SpriteRenderer>().bounds.size.x;
        float posWid = wid;
        for (int i = 0; i < preBlockGridsNum.Count; i++)
        {
            // 计算中心到外围的间隔
            if (preBlockGridsNum[i] - 1 < 0)
            {
                posWid = wid;
            }
            else
            {
                // Half of posWid centers the row: for 3 slots with deltaX 1.35, posWid is 2.7 and
                // the x positions are -1.35, 0 and 1.35; a single slot gets posWid 0 and sits at x
                // 0.
                posWid = deltaX * (preBlockGridsNum[i] - 1);
            }

            preBlockGrids.Add(new List<Vector3>());
            for (int j = 0; j < preBlockGridsNum[i]; j++)
            {
                // z decreases along the row, for example 0.03, 0.02, 0.01 for three slots.
                Vector3 blockPos = new Vector3(deltaX * j - posWid / 2, prePosTrans.position.y, (preBlockGridsNum[i]-j)*0.01f);
                preBlockGrids[i].Add(blockPos);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The refill waits until the row is empty and some board is available.
        if (blocks.Count < 1)
        {
            if (Board.instance != null || helpBoard != null)
            {
                PushBlocks();
            }
        }
    }

    /// <summary>
    /// 恢复buffer上的块
    /// </summary>
    /// <param name="bvals"></param>
    public void RestoreBlocks(List<int> bvals)
    {
        Clear();
        int num = bvals.Count;
        // If no layout has exactly this many slots, the buffer is left empty.
        int idx = GetBlockGridsGroupIdx(num);
        if (idx == -1)
        {
            return;
        }
        for (int i = 0; i < num; i++)
        {
            GameObject blkObj = CreateNewBlock(preBlockGrids[idx][i], bvals[i]);
            // CreateNewBlock starts blocks at zero scale, so restored blocks are set to full size
            // right away.
            blkObj.transform.localScale = Vector3.one;
            blocks.Add(blkObj.GetComponent<Block>());
        }
    }

    public void Clear()
    {
        bufferThree = false;
        for (int i=0; i<blocks.Count;i++)
        {
            Destroy(blocks[i].gameObject);
        }
        blocks.Clear();
    }

    /// <summary>
    /// 从buffer上弹走块，弹块结束调用callback
    /// </summary>
    /// <param name="OnPopBlocksEnd"></param>
    public void PopBlocks(System.Action OnPopBlocksEnd)
    {
        int popNum = 0;
        bufferThree = true;
        List<BlockGrid> grids = null;
        if(helpBoard!=null)
        {
            grids = helpBoard.GetGridsFree();
        }
        else
        {
            grids = Board.instance.GetGridsFree();
        }        
        // With no free grid, the callback runs at once and no block moves.
        if (grids.Count < 1)
        {
            OnPopBlocksEnd();
            return;
        }
        // The number of blocks popped is the smaller of the free-grid count and the block count.
        if (grids.Count < blocks.Count)
        {
            popNum = grids.Count;
        }
        else
        {
            popNum = blocks.Count;
        }
        popBlockNum = popNum;

        // If more than 5 free grids remain after this pop, the next refill uses a random count;
        // otherwise it uses three. For example, 4 blocks and 10 free grids leave 6, so bufferThree
        // becomes false.
        if (grids.Count - popBlockNum > 5)
        {
            bufferThree = false;
        }

        for (int i = 0; i < popNum; i++)
        {
            BlockGrid grid = grids[Random.Range(0, grids.Count)];
            Block blk = blocks[i];

            Hashtable vars = new Hashtable();
            vars.Add("grid", grid);
            vars.Add("blk", blk);
            vars.Add("callback", OnPopBlocksEnd);
            vars.Add("idx", i);
            vars.Add("num", popNum);
            blk.RenderFlyLayerUp();

            blk.ElasticToPos(grid.transform.position, 20, 0.1f * i, false, this.gameObject, vars, "OnPopBlocksStart", "OnPopBlocksEnd");
            // Removing the chosen grid keeps two blocks from targeting the same grid; the delay of
            // 0.1 s per index staggers their departures.
            grids.Remove(grid);
        }
    }

    void OnPopBlocksStart(object ps)
    {
        Hashtable vht = ps as Hashtable;
        Block blk = vht["blk"] as Block;
        //  块飞行音效
        PlaySnd(blockFly, blk.transform.position, 0);
        // A block leaves the list when its flight starts, so once every popped block has started,
        // Update's empty check can trigger a refill.
        blocks.Remove(blk);
    }

    void OnPopBlocksEnd(object ps)
    {
        popBlockNum--;

        Hashtable vht = ps as Hashtable;
        BlockGrid grid = vht["grid"] as BlockGrid;
        Block blk = vht["blk"] as Block;        
        int idx = (int)vht["idx"];
        int num = (int)vht["num"];
        System.Action callback = vht["callback"] as System.Action;
        if(helpBoard!=null)
        {
            helpBoard.SetGridBlock(grid, blk);
        }
        else
        {
            Board.instance.SetGridBlock(grid, blk);
        }        
        blk.RenderLayerDown();
        // 块落在格子
        PlaySnd(blockOnGrid, blk.transform.position, 0);
        grid.OnClick();   
        // The callback runs only when the last popped block has landed.
        if(popBlockNum<1)
        {
            callback();
        }
    }
    
    /// <summary>
    /// 将块推到buffer
    /// </summary>
    /// <param name="needReGetFreeCount">是否重新获取空闲格子数量</param>
    public void PushBlocks(bool needReGetFreeCount=false)
    {
        int num = 0;
        if(needReGetFreeCount)
        {
            List<BlockGrid> grids = null;
            if (helpBoard != null)
            {
                grids = helpBoard.GetGridsFree();
            }
            else
            {
                grids = Board.instance.GetGridsFree();
            }            
            if (grids.Count > 5)
            {
                bufferThree = false;
            }
            else
            {
                bufferThree = true;
            }
        }

        if (bufferThree)
        {
            num = 3;
        }
        else
        {
            // Random.Range with int bounds excludes the upper one, so this picks from 4 to
            // numberMax.
            num = Random.Range(4, numberMax + 1);
        }

        // The row is never shrunk; if it already holds at least num blocks, nothing changes.
        if (num <= blocks.Count)
        {
            return;
        }

        int idx = GetBlockGridsGroupIdx(num);        
        if (idx == -1)
        {
            return;
        }
        int j = 0;
        // Existing blocks slide into the first slots of the new layout, and new blocks fill the
        // slots after them.
        for(j=0;j<blocks.Count;j++)
        {
            PlaySnd(blockMove, blocks[j].transform.position, 0.1f*j);
            blocks[j].GetComponent<Block>().ElasticToPos(preBlockGrids[idx][j], 2, 0.1f * j);
        }
        for(; j<num;j++)
        {
            // New values run from 1 to numberMax - 1, since the upper bound is excluded; each
            // block grows from zero scale to full size.
            GameObject blkObj = CreateNewBlock(preBlockGrids[idx][j], Random.Range(1, numberMax));
            blocks.Add(blkObj.GetComponent<Block>());
            PlaySnd(blockAppear, blkObj.transform.position, 0.1f * j);
            blkObj.GetComponent<Block>().ElasticToScale(1, 1, 1.5f, 0.1f*j);
        }
    }

    private int GetBlockGridsGroupIdx(int num)
    {
        // Returns the first layout whose slot count equals num, or -1 if there is none.
        int idx = -1;
        for (int i = 0; i < preBlockGridsNum.Count; i++)
        {
            if (preBlockGridsNum[i] == num)
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    GameObject CreateNewBlock(Vector3 pos, int blkval)
    {         
        // New blocks are parented to the buffer and keep the prefab's rotation.
        GameObject blkObj = Instantiate(blockPreb, pos, blockPreb.transform.rotation, transform);
        blkObj.transform.localScale = new Vector3(0, 0, 1);

        blkObj.GetComponent<Block>().Init(blkval,false);
        return blkObj;
    }

    
    

    void PlaySnd(AudioClip src,Vector3 pos,float delay)
    {
        // Sound plays only when the board has sound enabled; each call spawns its own SoundPlayer
        // object at the given position.
        if (Board.instance.isSoundPlay)
        {
            GameObject soundGo = Instantiate(SoundPlayer, pos, Quaternion.identity, transform);
            soundGo.GetComponent<SoundPlayer>().PlaySound(src, Board.instance.sndVolume, delay);
        }
    }
}
