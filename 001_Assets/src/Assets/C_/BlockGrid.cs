/*
 * Represents one board cell. It forwards hits to a caller, plays animator and particle effects for
 * clicks, focus and clearing, and recolors its sprite by game mode. Focus flashing is throttled by
 * flashCount, and sounds are spawned through the Board and GameController singletons.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockGrid : MonoBehaviour
{
    const int edgeNume = 6;
    public List<BlockGrid> adjoinBlocks;    
    public Block block;
    [HideInInspector]
    public List<BlockGrid> pathGrid;
    public int pathdeep;
    Animator ani;
    
    public ParticleSystem effect;

    public int gridIdx;

    int flashCount=0;

    void Awake()
    {
        flashCount = 0;
        pathGrid = new List<BlockGrid>();
        ani = GetComponent<Animator>();
        spriteRenderder = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {        
    }

    // Update is called once per frame
    void Update()
    {      
    }    

    /// <summary>
    /// 被点击到的回调
    /// </summary>
    /// <param name="callback"></param>
    public void OnHit(System.Action<BlockGrid> callback)
    {
        callback(this);
    }

    /// <summary>
    /// 是否关注引导下落位置
    /// </summary>
    public void SetFocusOnGrid(bool isfocus=true)
    {
        // Starting above 1 makes the OnRoundFlash call below emit at once. After that the count
        // resets to 0 and increments to 1, so later calls emit every second time (at 1 it skips,
        // at 2 it emits).
        flashCount = 4;
        ani.SetBool("isFocusOn", isfocus);
        if(isfocus)
        {
            OnRoundFlash();
        }

    }

    /// <summary>
    /// 格子消除效果
    /// </summary>
    public void GridClickEffect(bool cango = true)
    {              
        // Only a false cango emits particles; the default call with true does nothing.
        if(cango)
        {
            return;
        }
        
        Color32 gcolor = new Color32(208,16,76,255);
        // main is a view of the particle system, so assigning startColor on this copy still
        // changes the emitted particles.
        var em = effect.main;
        em.startColor = new ParticleSystem.MinMaxGradient()
        {
            color = gcolor
        };
        effect.Emit(2);
    }

    /// <summary>
    /// 点击效果
    /// </summary>
    public void OnClick()
    {
        if(block != null)
        {
            block.transform.localScale = Vector3.one;
        }        
        ani.SetTrigger("OnClick");
    }

    public void OnRoundFlash()
    {        
        if (flashCount > 1)
        {
            // 被摧毁的格子，直接返回
            if(block == null)
            {
                // Returning here also skips the increment, so the count stays put while no block
                // is present.
                return;
            }
            var em = effect.main;

            em.startColor = new ParticleSystem.MinMaxGradient()
            {
                color = block.blockColor
            };
            PlaySnd(Board.instance.sndFocusOnGrid, transform.position, 0, 0.4f);
            effect.Emit(2);
            flashCount = 0;
        }
        flashCount++;
    }

    void PlaySnd(AudioClip src, Vector3 pos, float delay,float volum)
    {
        if (Board.instance.isSoundPlay)
        {
            // Each sound gets its own spawned SoundPlayer, placed at pos and parented under the
            // GameController.
            GameObject soundGo = Instantiate(Board.instance.SoundPlayer, pos, Quaternion.identity, GameController.instance.transform);
            soundGo.GetComponent<SoundPlayer>().PlaySound(src, volum, delay);
        }
    }

    public Color32 ColorDefault;    
    public Color32 ColorOnlyColor;
    SpriteRenderer spriteRenderder;
    /// <summary>
    /// Relies on spriteRenderder being set in Awake. OnlyColor mode uses ColorOnlyColor, and every
    /// other mode uses ColorDefault.
    /// </summary>
    public void UpdateGrid()
    {
        if (Board.instance.GMode == Board.GameMode.OnlyColor)
        {
            spriteRenderder.color = ColorOnlyColor;
        }
        else
        {
            spriteRenderder.color = ColorDefault;
        }
    }
}
