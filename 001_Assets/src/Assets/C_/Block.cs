/*
 * Drives one numbered block on the board: it shows its value as a sprite taken from an array
 * loaded in Awake, tints itself by the board's current game mode, and moves, scales and rotates
 * through iTween tweens and a coroutine. Awake must run before Init or UpdateBlock, because it
 * fills the sprite array and the renderer they use. Tween callbacks are named by string and
 * receive their arguments packed in a Hashtable. While the block travels along its recorded path,
 * its collider makes each grid it leaves run OnClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Block : MonoBehaviour
{
    public SpriteRenderer srNumber;
    public Board board;
    public int blockValue;
    public Color32 blockColor;
    public Color32 OnlyNumberModeColor;
    private SpriteRenderer sprite;
    private Sprite[] numSprites;
    public ParticleSystem effect;
    /// <summary>
    /// 移动时间
    /// </summary>
    public float moveTime = 0.2f;
    /// <summary>
    /// 回弹目标
    /// </summary>
    public Vector3 posTargetElastic { private get; set; }
    [HideInInspector]
    public CircleCollider2D blockCollider;
    [HideInInspector]
    public List<Vector3> movePath;

    private void Awake()
    {
        numSprites = Resources.LoadAll<Sprite>("BlkNumbers_Effect");
        sprite = GetComponent<SpriteRenderer>();
        movePath = new List<Vector3>();
        blockCollider = GetComponent<CircleCollider2D>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Reads the value as RRGGBBAA, one byte per channel; for example 0x11223344 gives r=0x11,
    /// g=0x22, b=0x33, a=0x44.
    /// </summary>
    public static Color32 ColorHex2Color32(uint c)
    {
        Color32 c32 = new Color32(
            (byte)(c >> 24),
            (byte)((c & 0x00FFFFFF) >> 16),
            (byte)((c & 0x0000FFFF) >> 8),
            (byte)(c & 0x000000FF));
        return c32;
    }

    // 设定块上的初始数字
    public void Init(int? v = null, bool order = true)
    {
        // A null value leaves the block unchanged; when order is false the current sorting order
        // is kept, which is how BlockBuffer creates its blocks.
        if (v != null)
        {
            blockValue = (int)v;
            UpdateBlock();

            if (order)
            {
                RenderLayerDown();
            }
        }
    }

    // 更新块的外观和值
    public void UpdateBlock()
    {
        // blockValue indexes the loaded sprite array directly, so it must lie between 0 and the
        // array length minus one; BlockValUp clamps to that upper bound.
        srNumber.sprite = numSprites[blockValue];
        if(Board.instance.GMode==Board.GameMode.OnlyNumber)
        {
            blockColor = OnlyNumberModeColor;
            sprite.color = blockColor;
            srNumber.gameObject.SetActive(true);
        }
        else if(Board.instance.GMode == Board.GameMode.OnlyColor)
        {
            // Colors wrap by modulo, so with 5 board colors a value of 7 uses color index 2.
            blockColor = Board.instance.blockColors[blockValue % Board.instance.blockColors.Count];
            // The alpha is forced to 255 so the tint is always opaque, whatever alpha the palette
            // entry has.
            blockColor.a = 255;
            sprite.color = blockColor;
            srNumber.gameObject.SetActive(false);
        }
        else
        {
            blockColor = Board.instance.blockColors[blockValue % Board.instance.blockColors.Count];
            blockColor.a = 255;
            sprite.color = blockColor;
            srNumber.gameObject.SetActive(true);
        }
    }

    public void UpdateNumber()
    {
    }

    // 删除动画
    // core格子不接收动画
    // fgrid是core格子的消除前驱
    public void DoDel(BlockGrid core, BlockGrid fgrid, System.Action<BlockGrid, BlockGrid> endcall)
    {
        // With fewer than two recorded points nothing moves and endcall is never invoked.
        if (movePath.Count > 1)
        {
            // Reversing in place makes the block travel its recorded path from the last point back
            // to the first.
            movePath.Reverse();
            // 创建函数参数传递表
            Hashtable vars = new Hashtable();
            vars.Add("core", core);
            vars.Add("fgrid", fgrid);
            vars.Add("callback", endcall);

            Hashtable ht = new Hashtable();
            ht.Add("path", movePath.ToArray());
            ht.Add("speed", 20.0f);
            ht.Add("easetype", iTween.EaseType.linear);
            ht.Add("oncomplete", "OnDoDelEnd");            
            ht.Add("oncompletetarget", this.gameObject);
            // core, fgrid and the callback come back unchanged in OnDoDelEnd through this table.
            ht.Add("oncompleteparams", vars);
            transform.localScale = Vector3.one;
            // The collider stays on during the trip so OnTriggerExit2D can fire on each grid the
            // block passes out of.
            blockCollider.enabled = true;
            iTween.MoveTo(this.gameObject, ht);
        }
    }

    // 移位到清除格子的动画的结束回调函数
    void OnDoDelEnd(object vars)
    {
        // iTween calls this by name when the path tween ends; turning the collider off stops
        // further grid OnClick calls from this block.
        blockCollider.enabled = false;
        Hashtable vht = vars as Hashtable;
        BlockGrid core = vht["core"] as BlockGrid;
        BlockGrid fgrid = vht["fgrid"] as BlockGrid;
        System.Action<BlockGrid, BlockGrid> endcall = vht["callback"] as System.Action<BlockGrid, BlockGrid>;
        if (endcall != null)
        {
            endcall(core, fgrid);
        }
    }

    // 该块的渲染层级（z)设置为前端
    public void RenderLayerUp()
    {
        // In every layer method the number renderer sits one order above the block sprite, so the
        // digit draws over the block.
        sprite.sortingOrder = 3;
        srNumber.sortingOrder = 4;
    }

    // 该块的渲染层级设置为飞行层级
    public void RenderFlyLayerUp()
    {
        sprite.sortingOrder = 5;
        srNumber.sortingOrder = 6;
    }

    // 该块的渲染层级设置为普通层级
    public void RenderLayerDown()
    {
        sprite.sortingOrder = 1;
        srNumber.sortingOrder = 2;
    }

    // 块的上升增加
    public void BlockValUp(int val)
    {
        blockValue += val;
        // Clamps to the last sprite; with 10 sprites, a value of 8 raised by 3 becomes 9 instead
        // of 11.
        if (blockValue >= numSprites.Length)
        {
            blockValue = numSprites.Length - 1;
        }
        UpdateBlock();
        // Clearing the path means a later DoDel will not replay moves recorded before this merge.
        movePath.Clear();
    }
    
    // 旋转块
    public void RotateBlock(System.Action<Transform> callback = null)
    {
        StartCoroutine(RotateToAngle(0.5f, callback));
    }

    IEnumerator RotateToAngle(float time, System.Action<Transform> callback = null)
    {
        float dur = 0;
        Vector3 tar = new Vector3(0, 0, 0);
        Vector3 src = new Vector3(tar.x, -180, tar.z);
        // The block snaps to -180 degrees on Y, then turns back to 0 over the given time.
        transform.eulerAngles = new Vector3(tar.x, -180, tar.z);
        while (dur < time)
        {
            dur += Time.deltaTime;
            transform.eulerAngles = Vector3.Lerp(src, tar, dur / time);
            yield return null;
        }
        // Setting the exact target also covers a time of zero or less, when the loop never runs.
        transform.eulerAngles = tar;
        if (callback != null)
        {
            callback(transform);
        }
    }

    public void PlayParticle(Material m)
    {
    }

    /// <summary>
    /// 弹性缩放到
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="speed"></param>
    public void ElasticToScale(float x, float y, float speed,float delay, GameObject frm=null, object vars=null, string callback=null)
    {
        Hashtable ht = new Hashtable();
        ht.Add("x", x);
        ht.Add("y", y);
        ht.Add("speed", speed);
        ht.Add("delay", delay);
        ht.Add("easetype", iTween.EaseType.easeOutElastic);
        // The completion callback is attached only when both a method name and a target object are
        // given; iTween then invokes that method on frm.
        if (callback != null && frm != null)
        {
            ht.Add("oncomplete", callback);
            ht.Add("oncompletetarget", frm);
            if (vars != null)
            {
                ht.Add("oncompleteparams", vars);
            }
        }
        iTween.ScaleTo(this.gameObject, ht);
    }

    /// <summary>
    /// 弹性移动到
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="speed"></param>
    public void ElasticToPos(Vector3 pos, float speed, float delay,bool elastic = true, GameObject frm=null, object vars=null,string startcb=null,string endcb=null)
    {        
        Hashtable ht = new Hashtable();
        ht.Add("position", pos);
        ht.Add("speed", speed);
        ht.Add("delay", delay);
        if (elastic)
        {
            ht.Add("easetype", iTween.EaseType.easeOutElastic);
        }
        else
        {
            ht.Add("easetype", iTween.EaseType.linear);
        }
        // The same vars table is passed to both the start and the end callbacks.
        if(frm!=null)
        {
            if(startcb!=null)
            {
                ht.Add("onstart", startcb);
                ht.Add("onstarttarget", frm);
                if (vars != null)
                {
                    ht.Add("onstartparams", vars);
                }
            }
            if(endcb!=null)
            {
                ht.Add("oncomplete", endcb);
                ht.Add("oncompletetarget", frm);
                if (vars != null)
                {
                    ht.Add("oncompleteparams", vars);
                }
            }
        }
        iTween.MoveTo(this.gameObject, ht);
    }

    // 粒子效果，数量，颜色，块值
    public void PlayEffect(int num)
    {
        var em = effect.main;

        // Particles take the block's current color, so UpdateBlock must have run before this for
        // the color to match the value.
        em.startColor = new ParticleSystem.MinMaxGradient()
        {
            color = blockColor
        };
        effect.Emit(num);
    }


    private void OnTriggerExit2D(Collider2D collision)
    {
        // Only colliders tagged "Grid" are handled, and they must carry a BlockGrid component.
        if (collision.tag == "Grid")
        {
            collision.gameObject.GetComponent<BlockGrid>().OnClick();
        }
    }

}
