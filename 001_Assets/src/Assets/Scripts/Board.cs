/*
 * Runs a hexagonal merge-puzzle board as a Unity singleton. Awake builds the cells and their
 * neighbour lists, Start restores or starts a game from a save file, and Update turns mouse input
 * into OnBlockHit calls. A move selects a block, finds a shortest route through empty cells with
 * CheckPath and tweens the block there. TryDel then flood-fills equal-valued neighbours; groups of
 * four or more collapse into the moved block, add score and energy, and chain through AutoCheck
 * until nothing merges. When nothing merges, the preview buffer drops blocks and the board is
 * rescanned. canClick gates input: it is off during animations and comes back through
 * SetClickEnable, timers or the VerifyBoard coroutine.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the whole board in blockGrids, where the cell in column k and row i sits at index k + hNum
/// * i; other components reach it through the static instance.
/// </summary>
public class Board : MonoBehaviour {

    /// <summary>
    /// Set by the first Board whose Awake runs; later instances leave it unchanged.
    /// </summary>
    public static Board instance = null;

	/// <summary>
	/// Number of blocks ReNew places on a fresh board; ReNew lowers it to blockGrids.Count - 1 when
	/// it is larger, and ReNewTest overwrites it with 38.
	/// </summary>
	public int startBlockNum = 14;
	
    /// <summary>
    /// Gate for player moves: OnBlockHit, RandRemove and DelBlockByColor return early while it is
    /// false, and Update only forwards taps while it is true.
    /// </summary>
    public bool canClick = false;
	/// <summary>
	/// Columns and rows of the board; Init builds hNum * vNum cells and Awake sizes lastBlkVal from
	/// the same product, so both must be set before Awake runs.
	/// </summary>
	public int hNum, vNum;
	public float moveTime = 0.2f;
	public float shakeTime = 1;
	public GameObject gridPreb;

    public Transform GridsTrans;
    public float gridSpace;
    [HideInInspector]
    public List<BlockGrid> blockGrids;
    public BlockBuffer preBlockBuffer;
    public GameObject blockPreb;

    /// <summary>
    /// Grid holding the selected block, or null when nothing is selected; OnMoveEnd points it at
    /// the destination and OnDoMoveEnd clears it again.
    /// </summary>
    BlockGrid fromGrid;
    /// <summary>
    /// Count of absorb animations still running; each DoDel callback decrements it, and the
    /// callback that takes it below 1 finishes the merge.
    /// </summary>
    int numNeedToMove = 0;
    /// <summary>
    /// Merges in the current chain; ComboUp raises it, a new move or swap resets it to 0, and
    /// SetClickEnable turns it into energy before resetting it.
    /// </summary>
    int comboNum = 0;

    int score;
	
    public int bestScore = 0;
    /// <summary>
    /// Highest block value recorded so far; it also indexes numSprites, so that array must be
    /// longer than any block value reached.
    /// </summary>
    int bestBlockValue;
    public Text bestScoreText;
    public Image bestScoreBlk;
    public Image bestScoreBlkVal;
    /// <summary>
    /// Set when UpdateBestScore beats either record; cleared on a new game and stored in the save
    /// file.
    /// </summary>
    bool isNewBestScore = false;
    /// <summary>
    /// Base file name of the save; saving and loading both use persistentDataPath/&lt;name&gt;.uml.
    /// </summary>
    public string nameOfSaveData;

    /// <summary>
    /// Number sprites indexed directly by block value; loaded once in Awake.
    /// </summary>
    Sprite[] numSprites;

    public Text curScore;
    public BadgeExchg clsBadgeExchg;

    public List<ParticleSystem> spaceEffects;

    /// <summary>
    /// Number of absorbed blocks from which a merge adds energy. With 7, a merge that pulls in 9
    /// blocks calls ProgressShow(2, true) and adds 3 energy, while 6 or fewer only play the
    /// progress effect.
    /// </summary>
    public int blockDelAddEnegy = 7;

    public AudioSource backgroundMusic;

    public float sndVolume = 1f;

	public AudioClip blockAppear;
	public AudioClip blockClick;
	public AudioClip blockMove;	
	public AudioClip blockValUp;
    public AudioClip blockDel;
	public AudioClip gridTouch;
	public AudioClip dlgAppear;	
	public AudioClip dlgDisappear;
	public AudioClip btnGameOverGirl;	
	public List<AudioClip> blockCombo;
	public AudioClip pathDeny;
	public AudioClip pathCango;
	public AudioClip blockGo;
	public AudioClip enegyUp;
    public List<AudioClip> blockGos;
    public AudioClip progressGo;
    public AudioClip addStar;
    public AudioClip badgeExchgBtnSndIn;
    public AudioClip badgeExchgBtnSndOut;
    public AudioClip electricArc;

    public GameObject SoundPlayer;

    /// <summary>
    /// Seconds before the same grid can be highlighted again while the pointer is held;
    /// ReleaseGridTouch clears touchLastGrid when this runs out.
    /// </summary>
    public float touchGridInterval = 0.5f;
    /// <summary>
    /// Grid highlighted last during a drag, so that staying inside one cell does not retrigger its
    /// highlight and sound every frame.
    /// </summary>
    GameObject touchLastGrid = null;

    /// <summary>
    /// True while a game is running; game over clears it, and VerifyBoard only re-enables clicks
    /// while it is set.
    /// </summary>
    bool isGameing = false;
	public GameObject btnPause;
	public GameObject btnResume;
    public RectTransform panelPause;
	public RectTransform panelPauseHide;
	public RectTransform panelPauseShow;
    public GameObject panelPauseBtn;
    [HideInInspector]
    public bool gamePauseImm = false;

    public GameObject btnSoundOff;
	public GameObject btnSoundOn;
	public bool isSoundPlay = true;

	public RectTransform btnDelRandom;
	public RectTransform btnDelShow;
	public RectTransform btnDelHide;	

	public List<Color32> blockColors;

    public GameObject gameHelpBoard;
    public GameObject helpBtnPanel;

    public Text skyColorIdx;
    public List<Color32> skyColors;
    public AudioClip sndFocusOnGrid;

    public GameObject btnGameOver;

    public GameObject preBlockGo;

    int curSkyColorIdx = 0;

    public EnegyBar enegyBar;
    public BtnRandDel btnRandDel;

    public List<Transform> objLeftProgress;
    public ParticleSystem objProgressLeftSpawner;
    public ParticleSystem objProgressRightSpawner;
    List<Vector3> ProgressLeft;
    List<Vector3> ProgressRight;

    public GameObject SelBoard;

    [HideInInspector]
    public int AdjoinBlkExchgScore = 200000;
    public Text ExchgScoreText;

    /// <summary>
    /// Last value VerifyBoard saw in each cell, with 0 for an empty cell; Awake sizes it to hNum *
    /// vNum.
    /// </summary>
    List<int> lastBlkVal;

    public Text appVersion;

    #region 電塔相關
    public int curPolesSec = 0;//目前電塔起點數
    public ElectricPole electricPole;
    #endregion

    public GameAid gameAid;
    public GameObject preBullet;
    /// <summary>
    /// Blocks returned by the latest gameAid.GetBadBlk call in AttackBlk.
    /// </summary>
    Block[] targetBlks;

    /// <summary>
    /// Display mode cycled by ChangeGameMode; every value other than Default also adds a 50% score
    /// bonus in ScoreUp.
    /// </summary>
    public enum GameMode
    {
        Default,
        OnlyNumber,
        OnlyColor,
    }

    public GameMode GMode = GameMode.Default;

    public DNS_PrefabSpawner ScoreAddSpawner;

    /// <summary>
    /// Stored with the save data; Start resets it to MinValue before LoadGameData may overwrite it.
    /// </summary>
    public DateTime lastADViewTime = DateTime.MinValue;

    #region UnityEvent	
    /// <summary>
    /// Runs before Start and builds the empty board; Init must run here so that LoadGameData in
    /// Start can fill blockGrids.
    /// </summary>
    void Awake () {
        if (instance == null) {
            instance = this;
        }

		blockGrids = new List<BlockGrid>();

        gamePauseImm = false;

        gameHelpBoard.SetActive(false);

        AdjoinBlkExchgScore = 200000;
        ExchgScoreText.text = AdjoinBlkExchgScore.ToString();

        // ProgressLeft records the inspector positions of the progress path, and ProgressRight
        // holds the same points mirrored across x = 0 for the second particle spawner.
        ProgressLeft = new List<Vector3>();
        ProgressRight = new List<Vector3>();

        foreach (Transform item in objLeftProgress)
        {
            ProgressLeft.Add(item.position);
            ProgressRight.Add(new Vector3(-item.position.x, item.position.y, item.position.z));
        }

        touchLastGrid = null;

        curSkyColorIdx = 0;

        isNewBestScore = false;

        isGameing = false;

        if (numSprites == null) {
            numSprites = Resources.LoadAll<Sprite>("BlkNumbers_Effect");
        }
        // Clicks stay off until ReNew, a restore or VerifyBoard turns them on.
        SetClickEnable(false);

        // lastBlkVal needs one slot per cell before VerifyBoard starts indexing it.
        lastBlkVal = new List<int>();
        for (int i = 0; i < vNum * hNum; i++)
        {
            lastBlkVal.Add(0);
        }

        // The coroutine runs its first step at once, while blockGrids is still empty, so that
        // first step only resets its index.
        StartCoroutine(VerifyBoard());

        Init();
    }
	
    /// <summary>
    /// Runs after every Awake, so GameController.instance and the board cells exist before the save
    /// is read.
    /// </summary>
    void Start()
    {
        lastADViewTime = DateTime.MinValue;

        appVersion.text = Application.version;

        // LoadGameData starts or restores a game; RefreshBestScore then redraws the record from
        // the loaded values.
        LoadGameData();
        RefreshBestScore();
    }

    /// <summary>
    /// Saves the current board when this object is destroyed, so that an unfinished game can be
    /// restored on the next Start.
    /// </summary>
    private void OnDestroy()
    {
        SaveGameData();
    }

    private void Update()
    {
        // Input is ignored while help is open, while the game is paused (the pause button is then
        // hidden), or while SelBoard is shown.
        if (gamePauseImm)
        {
            return;
        }

        if (!btnPause.activeSelf)
        {
            return;
        }

        if (SelBoard.activeSelf) {
            return;
        }

        // A release over a collider tagged Grid passes OnBlockHit to that grid's OnHit; releases
        // are dropped while canClick is false.
        if (Input.GetMouseButtonUp(0) && canClick)
        {
            Vector2 point = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D col = Physics2D.OverlapPoint(point);
            if (col && col.gameObject.tag == "Grid")
            {
                col.gameObject.GetComponent<BlockGrid>().OnHit(OnBlockHit);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // While the pointer is held, each newly entered grid gets a highlight and the touch
            // sound. The timer restarts on every new cell, so touchLastGrid resets
            // touchGridInterval seconds after the last one.
            Vector2 point = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D col = Physics2D.OverlapPoint(point);
            if (col && col.gameObject.tag == "Grid"  && touchLastGrid != col.gameObject)
            {
                touchLastGrid = col.gameObject;
                col.gameObject.GetComponent<BlockGrid>().OnClick();
                PlaySnd(gridTouch, col.transform.position, 0, sndVolume);
                CancelInvoke("ReleaseGridTouch");
                Invoke("ReleaseGridTouch", touchGridInterval);
            }
        }
    }

    /// <summary>
    /// Watchdog that compares one cell per frame with lastBlkVal. After a full pass over blockGrids
    /// with no cell changed, and while a game runs, it calls SetClickEnable(true), so input returns
    /// even if no animation callback enabled it. On a 56-cell board this takes at least 56 frames
    /// after the last change. Each such call also resets comboNum and may save the game.
    /// </summary>
    IEnumerator VerifyBoard()
    {
        int i = 0;
        bool ischg = false;
        while (true)
        {
            if (i < blockGrids.Count)
            {
                if (blockGrids[i].block == null)
                {
                    if (lastBlkVal[i] != 0)
                    {
                        lastBlkVal[i] = 0;
                        ischg = true;
                    }
                }
                else
                {
                    if (lastBlkVal[i] != blockGrids[i].block.blockValue)
                    {
                        lastBlkVal[i] = blockGrids[i].block.blockValue;
                        ischg = true;
                    }
                }

                i++;
            }
            else
            {
                i = 0;
                if (!ischg && isGameing)
                {
                    // Clicks are held back only when the purchase dialog is open, gamePauseImm is
                    // set and the pause button is hidden, all three at once.
                    if (GameController.instance.dlgIAP.activeSelf && gamePauseImm && !btnPause.activeSelf)
                    {

                    }
                    else
                    {
                        SetClickEnable(true);
                    }
                }
                // Each pass starts clean, so one change delays re-enabling by at least one more
                // full pass.
                ischg = false;
            }

            yield return null;
        }
    }

	#endregion

	#region CustomFunction	
    /// <summary>
    /// Returns the colour at curSkyColorIdx; ChangeSkyColor keeps that index inside skyColors.
    /// </summary>
    public Color32 GetCurSkyColor()
    {
        return skyColors[curSkyColorIdx];
    }

    void ReleaseGridTouch()
    {
        touchLastGrid = null;
    }

	/// <summary>
	/// Lays out hNum columns by vNum rows of hex cells and links each cell to up to six neighbours.
	/// Cells are added row by row, so the cell in column k and row i lands at index k + hNum * i,
	/// and its gridIdx equals that index.
	/// </summary>
	void Init() {
        blockGrids.Clear();

		float gridWith = gridPreb.GetComponent<SpriteRenderer>().bounds.size.x;
		float gridHeight = gridPreb.GetComponent<SpriteRenderer>().bounds.size.y;

        // Worked example with a cell sprite 1 wide and gridSpace 0.1: r = 0.5 * cos30 = 0.433, w =
        // 0.966, ox = 0.837 (the column step) and oy = 0.483 (how far odd columns are raised).
        float r = (gridWith / 2) * Mathf.Cos(30 * Mathf.Deg2Rad);
        float w = r * 2 + gridSpace;
        float ox = w * Mathf.Cos(30*Mathf.Deg2Rad);
        float oy = w * Mathf.Sin(30*Mathf.Deg2Rad);

        float Xp = 0;
        float Yp = 0;

        // Half of W and H is subtracted when each cell is placed, which centres the layout on x =
        // 0 and around GridsTrans.y.
        float W = ox * (hNum - 1);
        float H = (oy * (vNum - 1))*2;

        for (int i = 0; i < vNum; i++)
        {
            for (int k = 0; k < hNum; k++)
            {
                if (k == 0)
                {
                    Xp = 0;
                    Yp = GridsTrans.position.y + (gridHeight+gridSpace) * i;
                }
                else
                {
                    Xp += ox;
                    // Odd columns are raised by oy, which gives the staggered hex columns that the
                    // neighbour rules below depend on.
                    Yp = k % 2 == 1 ? (gridHeight + gridSpace) * i + oy : (gridHeight + gridSpace) * i;
                    Yp += GridsTrans.position.y;
                }

                // Cells become children of GridsTrans but are placed at world positions.
                GameObject item = Instantiate(gridPreb, new Vector3(Xp - W*0.5f, Yp - H*0.5f, 0), gridPreb.transform.rotation, GridsTrans) ;

                blockGrids.Add(item.GetComponent<BlockGrid>());
                blockGrids[blockGrids.Count - 1].gridIdx = blockGrids.Count - 1;
            }   
        }

        // Neighbours depend on column parity because odd columns sit higher. An odd column touches
        // the same row and the row above in the columns on either side; an even column touches the
        // same row and the row below. Every link is guarded at the board edge, so edge and corner
        // cells get fewer than six.
        for (int i = 0; i < vNum; i++)
        {
            for (int k = 0; k < hNum; k++)
            {
                // The order of links added here decides which route CheckPath keeps when several
                // routes are equally short.
                if (k % 2 == 1)
                {
                    if (i > 0)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[k + hNum * (i - 1)]);
                    }
                    if (k > 0)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k - 1) + hNum * i]);
                        if (i+1 < vNum)
                        {
                            blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k - 1) + hNum * (i + 1)]);
                        }
                    }
                    if (i+1 < vNum)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[k + hNum * (i + 1)]);
                    }
                    if (k+1 < hNum)
                    {
                        if (i + 1 < vNum)
                        {
                            blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k + 1) + hNum * (i + 1)]);
                        }
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k + 1) + hNum * i]);
                    }
                }
                else
                {
                    if (i > 0)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[k + hNum * (i - 1)]);
                    }
                    if (k > 0)
                    {
                        if (i > 0)
                        {
                            blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k - 1) + hNum * (i - 1)]);
                        }
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k - 1) + hNum * i]);
                    }
                    if (i + 1 < vNum)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[k + hNum * (i + 1)]);
                    }
                    if (k + 1 < hNum)
                    {
                        blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k + 1) + hNum * i]);
                        if (i > 0)
                        {
                            blockGrids[k + hNum * i].adjoinBlocks.Add(blockGrids[(k + 1) + hNum * (i - 1)]);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Starts a fixed test board. All blocks are removed and the first 38 cells get ((index / 2) %
    /// 19) + 1, so cells 0 and 1 hold 1, cells 2 and 3 hold 2, and cells 36 and 37 hold 19. The
    /// board needs at least 38 cells. Unlike ReNew, it leaves energy, delete counts and the pause
    /// UI untouched.
    /// </summary>
    public void ReNewTest()
    {
        isGameing = true;
        SetClickEnable(false);

        touchLastGrid = null;

        fromGrid = null;

        SetScore();

        clsBadgeExchg.Init(score);

        preBlockBuffer.Clear();
        isNewBestScore = false;

        GameObject item = null;

        foreach (BlockGrid grid in blockGrids)
        {
            if (grid.block != null)
            {
                Destroy(grid.block.gameObject);
                grid.block = null;
            }
        }

        startBlockNum = 38;

        int blkVa=0;
        int gridIdx = 0;
        int i = 0;

        for (i = 0; i < startBlockNum; i++)
        {
            gridIdx = i;
            blkVa = ((gridIdx / 2) % 19) + 1;

            item = Instantiate(blockPreb, blockGrids[gridIdx].transform);
            item.transform.localPosition = Vector3.zero;
            blockGrids[gridIdx].block = item.GetComponent<Block>();
            blockGrids[gridIdx].block.Init(blkVa, true);
            blockGrids[gridIdx].block.transform.localScale = Vector3.zero;

            PlaySnd(blockAppear, blockGrids[gridIdx].block.transform.position, 0.1f * i, sndVolume);
            blockGrids[gridIdx].block.ElasticToScale(1, 1, 1.5f, 0.1f * i);
        }

        SetFocusOnGrid();

        // Clicks come back once the pop-in delays of 0.1 s per block have passed.
        Invoke("TimerCallCanClick", 0.1f * i);
    }

    /// <summary>
    /// An index inside skyColors selects that colour. Any other value, such as -1, steps to the
    /// next colour and wraps, for example from the last of 3 colours back to 0. The choice is shown
    /// in skyColorIdx and saved at once.
    /// </summary>
    public void ChangeSkyColor(int idx)
    {
        if (idx > -1 && idx < skyColors.Count)
        {
            curSkyColorIdx = idx;
            Camera.main.backgroundColor = skyColors[idx];
        }
        else
        {
            curSkyColorIdx++;
            if (curSkyColorIdx >= skyColors.Count)
            {
                curSkyColorIdx = 0;
            }

            Camera.main.backgroundColor = skyColors[curSkyColorIdx];
        }

        skyColorIdx.text = curSkyColorIdx.ToString();
        SaveGameData();
    }

	/// <summary>
	/// Starts a new game, or, with restore true, finishes restoring a game whose blocks
	/// LoadGameData has already placed. Both paths reset the selection, show the pause button, hide
	/// the game-over panel and redraw blocks for the current mode.
	/// </summary>
	public void ReNew(bool restore = false) {
        isGameing = true;
		SetClickEnable(false);

        touchLastGrid = null;

		fromGrid = null;

        btnPause.SetActive(true);
        btnResume.SetActive(false);
        PanelPauseHide();

        ShowGameOverGirl(false);
        
        UpdateGameMode();

        // Fresh game: poles, the delete button (5 uses), energy, score, badges and the preview
        // buffer are reset, and every block is destroyed.
        if (!restore)
        {
            curPolesSec = 0;

            btnRandDel.Init(5, 0);

            enegyBar.Clear();

            SetScore();

            clsBadgeExchg.Init(score);

            preBlockBuffer.Clear();
            isNewBestScore = false;

            GameObject item = null;

            foreach (BlockGrid grid in blockGrids) {
                if (grid.block != null) {
                    Destroy(grid.block.gameObject);
                    grid.block = null;
                }
            }

            // Cells are drawn without repeats, because each chosen index is removed from allIdx.
            List<int> allIdx = new List<int>();
            for (int k = 0; k < blockGrids.Count; k++)
            {
                allIdx.Add(k);
            }

            // Leaves at least one free cell when the configured count is larger than the board.
            if (startBlockNum > blockGrids.Count)
            {
                startBlockNum = blockGrids.Count - 1;
            }

            int blkVa = 0;
            int gridIdx = 0;
            int i = 0;

            for (i = 0; i < startBlockNum; i++)
            {
                gridIdx = allIdx[UnityEngine.Random.Range(0, allIdx.Count)];
                allIdx.Remove(gridIdx);

                // Values are picked after the earlier blocks are placed, so each new block differs
                // from every neighbour already on the board.
                blkVa = GetNewBlockValue(gridIdx);
                
                item = Instantiate(blockPreb, blockGrids[gridIdx].transform);
                item.transform.localPosition = Vector3.zero;
                blockGrids[gridIdx].block = item.GetComponent<Block>();
                blockGrids[gridIdx].block.Init(blkVa, true);
                blockGrids[gridIdx].block.transform.localScale = Vector3.zero;

                PlaySnd(blockAppear, blockGrids[gridIdx].block.transform.position, 0.1f * i, sndVolume);
                blockGrids[gridIdx].block.ElasticToScale(1, 1, 1.5f, 0.1f * i);
            }

            SetFocusOnGrid();

            UpdateBestScore();

            // For example, 14 blocks pop in over about 1.4 s, and clicks return just after the
            // last one starts.
            Invoke("TimerCallCanClick", 0.1f * i);
        }
        else
        {
            // Restored blocks are already at full scale, so clicks come back immediately.
            SetFocusOnGrid();

            UpdateBestScore();
            TimerCallCanClick();
        }

        // Pole state is applied on both paths: 0 for a fresh game, the loaded value on restore.
        electricPole.SetActivePole(curPolesSec);
    }
		
	private void TimerCallCanClick() {
		SetClickEnable(true);
	}
	
	/// <summary>
	/// Picks a random value from 1 to numberMax - 1 that no occupied neighbour of cell idx holds.
	/// With numberMax 5 and neighbours holding 1 and 3, it returns 2 or 4. When every candidate is
	/// taken, it returns numberMax + 1.
	/// </summary>
	private int GetNewBlockValue(int idx) {
        int blkVal = preBlockBuffer.numberMax + 1;
        List<int> tryVals = new List<int>();
        int tryVal;

		for (int i=1; i<preBlockBuffer.numberMax; i++) {
			tryVal = i;
			bool isRepet = false;
			for (int k=0; k<blockGrids[idx].adjoinBlocks.Count; k++) {
				if (blockGrids[idx].adjoinBlocks[k].block != null) {
					if (tryVal == blockGrids[idx].adjoinBlocks[k].block.blockValue) {
						isRepet = true;
						break;
					}
				}
			}
			if (!isRepet) {
				tryVals.Add(tryVal);
			}
		}

		if (tryVals.Count > 0) {
            blkVal = tryVals[UnityEngine.Random.Range(0, tryVals.Count)];
		}

		return blkVal;
	}

	/// <summary>
	/// Handles a tap on a grid in three cases. Tapping a block selects it, deselects it or swaps
	/// it. Tapping an empty cell while a block is selected tries to move that block there. Tapping
	/// an empty cell with nothing selected only plays feedback.
	/// </summary>
	public void OnBlockHit(BlockGrid grid) {
		if (!canClick) {
			return;
		}
		
		if (grid.block != null) {
            //If click a block.
            PlaySnd(blockClick, grid.transform.position, 0, sndVolume);

            if (fromGrid == grid) {
                //Click itself, deselect.
                fromGrid = null;

                SetFocusOnGrid(null);
            } else if ((fromGrid != null) && (fromGrid.block != null) && (score >= AdjoinBlkExchgScore) && (fromGrid.block.blockValue != grid.block.blockValue))
            {
                // A swap needs a different block already selected, a score of at least
                // AdjoinBlkExchgScore and differing values. The tapped grid must also be in the
                // selected grid's neighbour list; otherwise the tap only moves the selection.
                bool isadjoin = false;
                fromGrid.adjoinBlocks.ForEach((item) => {
                    if (item == grid)
                    {
                        isadjoin = true;
                    }
                });

                if (isadjoin)//Exchange between adjoin block.
                {
                    AdjoinBlockExchage(fromGrid, grid);
                }
                else
                {
                    fromGrid = grid;
                    SetFocusOnGrid(grid);
                }
            }
            else
            {
                //Change select grid.
                fromGrid = grid;
                SetFocusOnGrid(grid);
            }
        }
		else 
        {
			if (fromGrid != null) 
            {
                //If a block are selected, start search path.

                blockGrids.ForEach((item) => {
                    // pathdeep is reset to blockGrids.Count, deeper than any real route, so
                    // CheckPath accepts the first visit to every cell.
                    item.pathGrid.Clear();
                    item.pathdeep = blockGrids.Count;
                });

                // CheckPath leaves the shortest route in grid.pathGrid, with start and end
                // included, or leaves it empty when no chain of empty cells reaches the target.
                CheckPath(fromGrid, grid);

                if (grid.pathGrid.Count > 1) 
                {
                    //Find a path.
                    grid.GridClickEffect(true);
                    grid.OnClick();
                    PlaySnd(pathCango, grid.transform.position, 0.0f, sndVolume);
                    SetFocusOnGrid();

                    // The block leaves its grid before it moves, so the source cell counts as
                    // empty from here on; the block is attached to the destination only in
                    // OnMoveEnd.
                    Block blk = fromGrid.block;
                    fromGrid.block = null;

                    // Clicks stay off until the merge chain or the buffer drop ends in AutoCheck.
                    SetClickEnable(false);
                    blk.GetComponent<SuperSpriteTrail>().enableTrail = true;
                    
                    Hashtable ps = new Hashtable();
                    ps.Add("grid", grid);
                    ps.Add("blk", blk);

                    // A two-cell route means the target is adjacent, so no route tween runs and
                    // the elastic settle in OnMoveEnd makes the whole move.
                    if (grid.pathGrid.Count == 2)
                    {
                        OnMoveEnd(ps);
                    }
                    else
                    {
                        List<Vector3> path = new List<Vector3>();
                        grid.pathGrid.ForEach(item=>
                        {
                            path.Add(item.transform.position);
                        });

                        Hashtable h2 = new Hashtable();
                        // The last point is dropped because OnMoveEnd makes the final approach
                        // with an elastic tween onto the target.
                        path.RemoveAt(path.Count - 1);
                        h2.Add("path", path.ToArray());
                        h2.Add("speed", 30f);
                        h2.Add("easetype", iTween.EaseType.linear);
                        h2.Add("oncomplete", "OnMoveEnd");
                        h2.Add("oncompletetarget", gameObject);
                        h2.Add("oncompleteparams", ps);

                        // The collider is on only during the move; OnElasticEnd turns it off
                        // again.
                        blk.transform.localScale = Vector3.one;
                        blk.blockCollider.enabled = true;

                        iTween.MoveTo(blk.gameObject, h2);
                        PlaySnd(blockMove, blk.transform.position, 0.0f, sndVolume);
                    }
                } 
                else 
                {
                    //No avaliable path.
                    grid.GridClickEffect(false);
					PlaySnd(pathDeny, grid.transform.position, 0.0f, sndVolume);
                }
            }
			else
			{
				PlaySnd(pathCango, grid.transform.position, 0.0f, sndVolume);
                grid.OnClick();
            }
        }
    }

    /// <summary>
    /// Called by iTween when the route ends, or directly for adjacent moves, with the grid and
    /// block in a Hashtable. It attaches the block to the grid, starts the elastic settle and runs
    /// the merge check at once, without waiting for the settle.
    /// </summary>
    void OnMoveEnd(object ps)
    {
        Hashtable tps = ps as Hashtable;
        BlockGrid grid = tps["grid"] as BlockGrid;
        Block blk = tps["blk"] as Block;
        
        SetGridBlock(grid, blk);

        // fromGrid names the destination while OnDoMoveEnd runs; OnDoMoveEnd clears it at the end.
        fromGrid = grid;

        Hashtable h = new Hashtable();//移動要做的動作
        h.Add("position", grid.transform.position);
        h.Add("speed", 1.3f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "OnElasticEnd");
        h.Add("oncompletetarget", gameObject);
        h.Add("oncompleteparams", ps);

        iTween.MoveTo(blk.gameObject, h);

        comboNum = 0;
        OnDoMoveEnd(grid);
    }

    /// <summary>
    /// Ends a move after the elastic settle: turns off the block's collider, restores its scale and
    /// clears its sprite trail.
    /// </summary>
    void OnElasticEnd(object ps)
    {
        Hashtable tps = ps as Hashtable;
        Block blk = tps["blk"] as Block;

        blk.blockCollider.enabled = false;
        blk.transform.localScale = Vector3.one;
        blk.GetComponent<SuperSpriteTrail>().Clear();
    }

    /// <summary>
    /// Depth-first search over empty cells that keeps the shortest route found so far for each
    /// cell. A cell is entered again only when reached at a smaller depth; it then copies its
    /// parent's route and appends itself. Example: if empty A touches start S and target T touches
    /// only A, T ends with [S, A, T]. The start is entered although it holds a block, only empty
    /// neighbours are expanded, and the search never expands past the target.
    /// </summary>
    void CheckPath(BlockGrid fgrid, BlockGrid tgrid, List<BlockGrid> fgrids = null, int deep = 0)
    {
        if (deep < fgrid.pathdeep)//檢查是否已經搜尋過該方塊，已經存有路徑且比本次深度更近則忽略本次的結果
        {
            fgrid.pathGrid.Clear();//清除之前所記錄的路徑
            if (fgrids != null)//如果有父節點則複製父節點的路徑
            {
                fgrid.pathGrid.AddRange(fgrids);
            }

            fgrid.pathGrid.Add(fgrid);//記錄本次路徑
            fgrid.pathdeep = deep;//紀錄搜尋深度
        }
        else
        {
            return;
        }

        if (fgrid == tgrid)//已找到終點
        {
            return;
        }

        fgrid.adjoinBlocks.ForEach(item=>
        {
            if (item.block == null)
            {
                CheckPath(item, tgrid, fgrid.pathGrid, deep + 1);
            }
        });
    }

    /// <summary>
    /// Checks the block that just moved for a merge. movePath is cleared on every block first
    /// because TryDel uses it as its visited mark.
    /// </summary>
    void OnDoMoveEnd(BlockGrid grid)
    {
        blockGrids.ForEach((item) => 
        {
            if (item.block != null)
            {
                item.block.movePath.Clear();
            }
        });

        List<BlockGrid> samebs = new List<BlockGrid>();
        TryDel(grid, grid, samebs); 

        // samebs leaves out the core, so more than 2 means at least four equal blocks touch,
        // counting the moved one.
        if (samebs.Count > 2)
        {
            grid.block.RenderLayerUp();//Core block render layer up.

            // Every absorbed block runs DoDel towards the core; the callback counts arrivals, and
            // only the last one finishes the merge.
            numNeedToMove = samebs.Count;

            int samenum = samebs.Count;

            foreach (BlockGrid bgrid in samebs)
            {
                bgrid.block.DoDel(grid, bgrid, (core, fgrid) => {
                    numNeedToMove --;
                    // Each absorbed block adds its own value to the score before it is destroyed.
                    ScoreUp(fgrid.block.blockValue);
                    Destroy(fgrid.block.gameObject);
                    fgrid.block = null;
                    PlaySnd(blockDel, fgrid.transform.position, 0.0f, sndVolume);

                    if (numNeedToMove < 1)//All block moved.
                    {
                        // With blockDelAddEnegy 7, absorbing 8 blocks calls ProgressShow(1, true)
                        // and adds 2 energy; absorbing 4 calls ProgressShow(4), which plays the
                        // effect without energy.
                        if (samenum >= blockDelAddEnegy)
                        {
                            ProgressShow(samenum - blockDelAddEnegy, true);
                        }
                        else
                        {
                            ProgressShow(samenum);
                        }

                        // The core block grows and the records are checked. The chain then
                        // continues from the core, whose new value may match its neighbours.
                        core.block.BlockValUp(2);
                        UpdateBestScore();

                        core.block.RenderLayerDown();

                        ComboUp();

                        blockGrids.ForEach((it) => 
                        {
                            if (it.block != null)
                            {
                                it.block.movePath.Clear();
                            }
                        });

                        core.block.PlayEffect(40);

                        AutoCheck(core);
                    }
                    else
                    {
                        // Every block except the last only pulses the core with a smaller effect.
                        core.block.PlayEffect(10);
                    }
                });
            }
        }
        else
        {
            // No merge: the preview buffer drops its blocks, and when that completes the whole
            // board is rescanned, because dropped blocks can form groups too.
            preBlockBuffer.PopBlocks(() => 
            {
                blockGrids.ForEach((it) => 
                {
                    if (it.block != null)
                    {
                        it.block.movePath.Clear();
                    }
                });

                comboNum = 0;

                AutoCheck();
            });
        }

        // Cleared right after the merge or drop starts; their callbacks run later and do not read
        // fromGrid.
        fromGrid = null;
    }

    /// <summary>
    /// Flood-fills from grid through occupied neighbours holding core's value, collecting every
    /// matching cell except core into samebs. A block is visited only while its movePath is empty,
    /// so callers must clear movePath first. Each movePath becomes the parent's path plus the
    /// block's own position: with core C, neighbour A and A's neighbour B all equal, the paths are
    /// [C], [C, A] and [C, A, B].
    /// </summary>
    void TryDel(BlockGrid core, BlockGrid grid, List<BlockGrid> samebs, List<Vector3> poslist = null)
    {        
        if ((core.block != null) && (grid.block != null) && (core.block.blockValue == grid.block.blockValue) && (grid.block.movePath.Count == 0))
        {
            if (poslist != null)
            {
                grid.block.movePath.AddRange(poslist);
            }

            grid.block.movePath.Add(grid.transform.position);

            if (core != grid)
            {
                samebs.Add(grid);
            }
        }
        else
        {
            return;
        }

        grid.adjoinBlocks.ForEach(item=>
        {
            if (item.block != null)
            {
                TryDel(core, item, samebs, grid.block.movePath);
            }
        });
    }

    /// <summary>
    /// Swaps the blocks of two neighbouring grids. The grid references change at once, then both
    /// blocks tween elastically into their new cells. The buffer drop starts without waiting for
    /// the tweens, and its callback rescans the whole board through AutoCheck(), so a swap can set
    /// off merges anywhere.
    /// </summary>
    void AdjoinBlockExchage(BlockGrid fromgrid, BlockGrid togrid)
    {
        SetClickEnable(false);

        Block frombk = fromgrid.block;
        Block tobk = togrid.block;

        SetGridBlock(fromgrid, tobk);
        SetGridBlock(togrid, frombk);

        Hashtable ps = new Hashtable();
        ps.Add("grid", togrid);
        ps.Add("blk", frombk);

        Hashtable h = new Hashtable();
        h.Add("position", togrid.transform.position);
        h.Add("speed", 1.3f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "OnAdjoinBlockExchageEnd");
        h.Add("oncompletetarget", gameObject);
        h.Add("oncompleteparams", ps);

        frombk.transform.localScale = Vector3.one;
        frombk.blockCollider.enabled = true;

        iTween.MoveTo(frombk.gameObject, h);
        PlaySnd(blockMove, frombk.transform.position, 0.0f, sndVolume);


        Hashtable ps2 = new Hashtable();
        ps2.Add("grid", fromgrid);
        ps2.Add("blk", tobk);

        Hashtable h2 = new Hashtable();
        h2.Add("position", fromgrid.transform.position);
        h2.Add("speed", 1.3f);
        h2.Add("easetype", iTween.EaseType.easeOutElastic);
        h2.Add("oncomplete", "OnAdjoinBlockExchageEnd");
        h2.Add("oncompletetarget", gameObject);
        h2.Add("oncompleteparams", ps2);

        tobk.transform.localScale = Vector3.one;
        tobk.blockCollider.enabled = true;

        iTween.MoveTo(tobk.gameObject, h2);

        // A swap starts a new chain, and clearing fromGrid makes the next tap select afresh.
        comboNum = 0;
        fromGrid = null;

        SetFocusOnGrid();

        preBlockBuffer.PopBlocks(() =>
        {
            blockGrids.ForEach((it) =>
            {
                if (it.block != null)
                {
                    it.block.movePath.Clear();
                }
            });

            comboNum = 0;

            AutoCheck();
        });
    }

    /// <summary>
    /// Runs once for each swapped block when its tween ends, undoing the collider, scale and trail
    /// changes made for the move.
    /// </summary>
    void OnAdjoinBlockExchageEnd(object ps)
    {
        Hashtable tps = ps as Hashtable;
        Block blk = tps["blk"] as Block;

        blk.blockCollider.enabled = false;
        blk.transform.localScale = Vector3.one;
        blk.GetComponent<SuperSpriteTrail>().Clear();
    }

    /// <summary>
    /// Returns the empty cells in index order; AutoCheck treats an empty result as game over.
    /// </summary>
    public List<BlockGrid> GetGridsFree()
    {
        List<BlockGrid> gfree = new List<BlockGrid>();
        blockGrids.ForEach(item => {
            if (item.block == null)
            {
                gfree.Add(item);
            }
        });

        return gfree;
    }

    /// <summary>
    /// 檢查四周相鄰方塊是否有一樣的數值
    /// </summary>
    bool CheckSameBlock(BlockGrid grid, bool isCore = true)
    {
        // Runs the same merge as OnDoMoveEnd but returns whether one started, so AutoCheck can
        // stop scanning; the rest of the chain then runs from the last DoDel callback. Here every
        // use of the core block is null-checked, and isCore decides how the chain continues.
        List<BlockGrid> samebs = new List<BlockGrid>();
        TryDel(grid, grid, samebs);

        if (samebs.Count > 2)
        {
            grid.block.RenderLayerUp();//Core block render layer up.

            numNeedToMove = samebs.Count;

            int samenum = samebs.Count;

            foreach (BlockGrid bgrid in samebs)
            {
                bgrid.block.DoDel(grid, bgrid, (core, fgrid) =>
                {
                    numNeedToMove--;
                    ScoreUp(fgrid.block.blockValue);
                    Destroy(fgrid.block.gameObject);
                    fgrid.block = null;
                    PlaySnd(blockDel, fgrid.transform.position, 0.0f, sndVolume);

                    if (numNeedToMove < 1)//All block moved.
                    {
                        if (samenum >= blockDelAddEnegy)
                        {
                            ProgressShow(samenum - blockDelAddEnegy, true);
                        }
                        else
                        {
                            ProgressShow(samenum);
                        }

                        if (core.block != null)
                        {
                            core.block.BlockValUp(2);
                        }

                        UpdateBestScore();

                        if (core.block != null)
                        {
                            core.block.RenderLayerDown();
                        }

                        ComboUp();

                        blockGrids.ForEach((it) =>
                        {
                            if (it.block != null)
                            {
                                it.block.movePath.Clear();
                            }
                        });

                        if (core.block != null)
                        {
                            core.block.PlayEffect(40);
                        }

                        // A check on the core that still finds the same block in grid rechecks
                        // only the core. A check from the full scan (isCore false) rescans the
                        // whole board after each merge.
                        if (isCore && grid.block == core.block)
                        {
                            AutoCheck(core);
                        }
                        else
                        {
                            AutoCheck();
                        }
                    }
                    else
                    {
                        if (core.block != null)
                        {
                            core.block.PlayEffect(10);
                        }
                    }
                });
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Continues a merge chain. With a grid it checks only that grid; otherwise it checks every
    /// grid in index order. It stops at the first merge, because that merge calls AutoCheck again
    /// when it finishes. When no merge starts, the chain ends here.
    /// </summary>
    void AutoCheck(BlockGrid from = null)
    {
        if (from != null)
        {
            if (CheckSameBlock(from))
            {
                return;
            }
        }
        else
        {
            for (int i = 0; i < blockGrids.Count; i++)
            {
                BlockGrid grid = blockGrids[i];
                if(CheckSameBlock(grid, false))
                {
                    return;
                }
            }
        }

        // After a chain with at least one merge, preBlockBuffer.PushBlocks(true) runs and play
        // resumes. With no merges, a full board ends the game; otherwise play resumes.
        if (comboNum > 0)
        {
            preBlockBuffer.PushBlocks(true);

            SetClickEnable(true);
        }
        else
        {
            if (GetGridsFree().Count < 1)//No node avaliable, game over.
            {
                preBlockBuffer.PushBlocks(true);
                DoGameOver();
            }
            else
            {
                SetClickEnable(true);
            }
        }
    }

    /// <summary>
    /// Updates the record score and the record block separately; each one that improves is shown
    /// and written through WriteBestScoreInfo. The record block takes the colour of the first
    /// highest block found in grid order.
    /// </summary>
    void UpdateBestScore()
    {
        int maxBkVal=0;
        Color32 maxBkColor = new Color32(255, 255, 255, 255);
        blockGrids.ForEach(itme => {
            if (itme.block != null) {
                if (itme.block.blockValue > maxBkVal) {
                    maxBkVal = itme.block.blockValue;
                    maxBkColor = itme.block.blockColor;
                }
            }
        });

        if (score > bestScore)
        {
            bestScore = score;
            bestScoreText.text = bestScore.ToString();
            isNewBestScore = true;

            WriteBestScoreInfo();
        }


        if (maxBkVal > bestBlockValue)
        {
            bestBlockValue = maxBkVal;
            bestScoreBlk.color = maxBkColor;
            bestScoreBlkVal.sprite = numSprites[bestBlockValue];
            isNewBestScore = true;

            WriteBestScoreInfo();
        }
    }
	
	/// <summary>
	/// Loads the existing save, or starts an empty one when Load returns null. It changes only the
	/// two record keys and writes the file back, so the saved board stays as it was.
	/// </summary>
	void WriteBestScoreInfo()
    {
        SaveData sd = SaveData.Load(Application.persistentDataPath + "/" + nameOfSaveData + ".uml") ?? new SaveData();
        sd["bestScore"] = bestScore;
        sd["bestBlockValue"] = bestBlockValue;
        sd.Save(Application.persistentDataPath + "/" + nameOfSaveData + ".uml");
    }

    /// <summary>
    /// Writes a fresh snapshot instead of editing the old file, so every key must be set here. Each
    /// cell is stored as BlksData_&lt;gridIdx&gt;, with 0 for empty. The preview buffer is stored
    /// as BlkBuffer_0 onward, with blkBufferCount saying how many to read back.
    /// </summary>
    public void SaveGameData()
    {
        SaveData sd = new SaveData();

        sd["bestScore"] = bestScore;
        sd["bestBlockValue"] = bestBlockValue;
        sd["score"] = score;
        sd["gemsNum"] = GameController.instance.gemsNum;
        sd["isNewBestScore"] = isNewBestScore;
        sd["isGameing"] = isGameing;
        sd["sndEnable"] = isSoundPlay;
        sd["curSkyColorIdx"] = curSkyColorIdx;
        sd["blkBufferCount"] = preBlockBuffer.blocks.Count;

        sd["enegyNum"] = enegyBar.enegyNum;

        sd["delCounts"] = btnRandDel.delCounts;
        sd["delCurSec"] = btnRandDel.delCurSec;

        sd["curPolesSec"] = curPolesSec;

        sd["GMode"] = GMode;

        sd["lastADViewTime"] = lastADViewTime;

        blockGrids.ForEach(item=> {
            if (item.block != null) {
                sd["BlksData_" + item.gridIdx] = item.block.blockValue;
            }
            else
            {
                sd["BlksData_" + item.gridIdx] = 0;
            }
        });

        for (int i = 0; i < preBlockBuffer.blocks.Count; i++)
        {
            sd["BlkBuffer_" + i] = preBlockBuffer.blocks[i].blockValue;
        }

        sd.Save(Application.persistentDataPath + "/" + nameOfSaveData + ".uml");
    }

    /// <summary>
    /// Sets defaults, then reads the named save if it exists, or otherwise a save under a second
    /// fixed file name that holds fewer keys. When the save shows a game in progress, the board and
    /// buffer are rebuilt and ReNew(true) resumes it; otherwise ReNew starts a fresh game. When no
    /// save can be read, the player starts with 15 gems.
    /// </summary>
    void LoadGameData()
    {
        string path = Application.persistentDataPath + "/" + nameOfSaveData + ".uml";

        bestScore = 0;
        // These defaults stay in place whenever no save is read; the record block starts at 4.
        bestBlockValue = 4;
        score = 0;
        GameController.instance.gemsNum = 0;
        isNewBestScore = false;
        isGameing = false;
        isSoundPlay = true;
        curSkyColorIdx = 0;
        int bkbufferNum = 0;

        enegyBar.enegyNum = 0;
        btnRandDel.delCounts = 0;
        btnRandDel.delCurSec = 0;
        curPolesSec = 0;

        if (File.Exists(path))
        {
            SaveData sd = SaveData.Load(path);
            if (sd != null)
            {
                sd.TryGetValue("bestScore", out bestScore);
                sd.TryGetValue("bestBlockValue", out bestBlockValue);
                sd.TryGetValue("score", out score);
                sd.TryGetValue("gemsNum", out GameController.instance.gemsNum);
                sd.TryGetValue("isNewBestScore", out isNewBestScore);
                sd.TryGetValue("isGameing", out isGameing);
                sd.TryGetValue("sndEnable", out isSoundPlay);
                sd.TryGetValue("curSkyColorIdx", out curSkyColorIdx);
                sd.TryGetValue("blkBufferCount", out bkbufferNum);
                sd.TryGetValue("enegyNum", out enegyBar.enegyNum);
                sd.TryGetValue("delCounts", out btnRandDel.delCounts);
                sd.TryGetValue("delCurSec", out btnRandDel.delCurSec);
                sd.TryGetValue("curPolesSec", out curPolesSec);

                sd.TryGetValue("GMode", out GMode);

                sd.TryGetValue("lastADViewTime", out lastADViewTime);

                // ChangeSkyColor also saves, rewriting the file from the fields loaded so far; the
                // board below is still rebuilt from the values held in sd.
                ChangeSkyColor(curSkyColorIdx);
                GameController.instance.UpdateGemNum();

                if (isGameing)
                {
                    clsBadgeExchg.Init(score);

                    SetScore(score);

                    enegyBar.UpdateEnegy();

                    btnRandDel.Init(btnRandDel.delCounts, btnRandDel.delCurSec);

                    GameObject item = null;

                    foreach (BlockGrid grid in blockGrids)
                    {
                        if (grid.block != null)
                        {
                            Destroy(grid.block.gameObject);
                        }

                        grid.block = null;
                    }

                    int gridIdx;
                    int blkVal;

                    // A stored 0 leaves the cell empty; any other value creates a block at full
                    // scale without the pop-in animation.
                    for (gridIdx = 0; gridIdx < (hNum * vNum); gridIdx++)
                    {
                        blkVal = 0;

                        sd.TryGetValue("BlksData_" + gridIdx, out blkVal);

                        if (blkVal != 0)
                        {
                            item = Instantiate(blockPreb, blockGrids[gridIdx].transform);
                            item.transform.localPosition = Vector3.zero;
                            blockGrids[gridIdx].block = item.GetComponent<Block>();
                            blockGrids[gridIdx].block.Init(blkVal, true);
                            blockGrids[gridIdx].block.transform.localScale = Vector3.one;
                        }
                    }

                    List<int> bufferVal = new List<int>();
                    int buffv;

                    // Buffer slots holding 0 are skipped, so the restored buffer can be shorter
                    // than blkBufferCount.
                    for (int i = 0; i < bkbufferNum; i++)
                    {
                        buffv = 0;

                        sd.TryGetValue("BlkBuffer_" + i, out buffv);

                        if (buffv != 0)
                        {
                            bufferVal.Add(buffv);
                        }
                    }

                    preBlockBuffer.RestoreBlocks(bufferVal);
                    // The blocks are already placed, so ReNew(true) skips the reset and only
                    // resumes play.
                    ReNew(true);
                }
                else
                {
                    ReNew();
                }
            }
            else
            {
                GameController.instance.gemsNum = 15;
                GameController.instance.UpdateGemNum();
                ReNew();
            }
        }
        else//轉換舊的存檔資料
        {
            // The fallback file is read without gem, delete-count, pole or mode keys; those keep
            // their defaults, gems are set to 15, and the delete button is not re-initialised on
            // restore.
            if (File.Exists(Application.persistentDataPath + "/u6066SaveData.uml"))
            {
                SaveData sd = SaveData.Load(Application.persistentDataPath + "/u6066SaveData.uml");
                if (sd != null)
                {
                    sd.TryGetValue("bestScore", out bestScore);
                    sd.TryGetValue("bestBlockValue", out bestBlockValue);
                    sd.TryGetValue("score", out score);
                    sd.TryGetValue("isNewBestScore", out isNewBestScore);
                    sd.TryGetValue("isGameing", out isGameing);
                    sd.TryGetValue("sndEnable", out isSoundPlay);
                    sd.TryGetValue("curSkyColorIdx", out curSkyColorIdx);
                    sd.TryGetValue("blkBufferCount", out bkbufferNum);
                    sd.TryGetValue("enegyNum", out enegyBar.enegyNum);

                    GameController.instance.gemsNum = 15;

                    ChangeSkyColor(curSkyColorIdx);
                    GameController.instance.UpdateGemNum();

                    if (isGameing)
                    {
                        clsBadgeExchg.Init(score);

                        SetScore(score);

                        enegyBar.UpdateEnegy();

                        GameObject item = null;

                        foreach (BlockGrid grid in blockGrids)
                        {
                            if (grid.block != null)
                            {
                                Destroy(grid.block.gameObject);
                            }

                            grid.block = null;
                        }

                        int gridIdx;
                        int blkVal;

                        for (gridIdx = 0; gridIdx < (hNum * vNum); gridIdx++)
                        {
                            blkVal = 0;

                            sd.TryGetValue("BlksData_" + gridIdx, out blkVal);

                            if (blkVal != 0)
                            {
                                item = Instantiate(blockPreb, blockGrids[gridIdx].transform);
                                item.transform.localPosition = Vector3.zero;
                                blockGrids[gridIdx].block = item.GetComponent<Block>();
                                blockGrids[gridIdx].block.Init(blkVal, true);
                                blockGrids[gridIdx].block.transform.localScale = Vector3.one;
                            }
                        }

                        List<int> bufferVal = new List<int>();
                        int buffv;

                        for (int i = 0; i < bkbufferNum; i++)
                        {
                            buffv = 0;

                            sd.TryGetValue("BlkBuffer_" + i, out buffv);

                            if (buffv != 0)
                            {
                                bufferVal.Add(buffv);
                            }
                        }

                        preBlockBuffer.RestoreBlocks(bufferVal);
                        ReNew(true);
                    }
                    else
                    {
                        ReNew();
                    }
                }
                else
                {
                    GameController.instance.gemsNum = 15;
                    GameController.instance.UpdateGemNum();
                    ReNew();
                }
            }
            else
            {
                GameController.instance.gemsNum = 15;
                GameController.instance.UpdateGemNum();
                ReNew();
            }
        }
    }

    /// <summary>
    /// Draws the loaded record. The colour cycles through blockColors by value, so with 6 colours a
    /// record of 8 uses colour 2; the number sprite is indexed by the value itself.
    /// </summary>
    void RefreshBestScore()
    {
        bestScoreText.text = bestScore.ToString();
        bestScoreBlk.color = blockColors[(bestBlockValue % blockColors.Count)];
        bestScoreBlkVal.sprite = numSprites[bestBlockValue];
    }

    /// <summary>
    /// Adds ten times the power of two closest to v: v = 5 gives 40 and v = 7 gives 80. Outside
    /// Default mode, half of that (truncated) is added on top and shown as a popup, so 40 becomes
    /// 60 and +20 is shown. Zero and negative values add nothing.
    /// </summary>
    void ScoreUp(int v)
    {
        if (v > 0)
        {
            int addScore = Mathf.ClosestPowerOfTwo(v) * 10;

            if (GMode != GameMode.Default)
            {
                int extraScore = (int)(addScore * 0.5f);
                addScore += extraScore;
                ScoreAddSpawner.SpawnDNSPrefab("+" + extraScore + "|(1.0,1.0,1.0,1.0)");
            }

            score += addScore;

            SetScore(score);
        }
    }

    /// <summary>
    /// Called without an argument, it resets the score to 0; either way the label and the badge
    /// progress follow the new score.
    /// </summary>
    void SetScore(int? v = null)
    {
        if (v == null)
        {
            score = 0;
        }
        else
        {
            score = (int)v;
        }

        curScore.text = score.ToString();

        clsBadgeExchg.UpdateBadge(score);
    }

    void DoGameOver()
    {
        DoGameOverEnd();
    }


    /// <summary>
    /// Records any new best, marks the game finished and saves, so the next start begins a fresh
    /// game instead of restoring this board.
    /// </summary>
    void DoGameOverEnd()
    {
        UpdateBestScore();

        isGameing = false;

        SaveGameData();

        ShowGameOverGirl(true);
    }

    /// <summary>
    /// Clears focus and scale on every grid, then focuses the given grid; with no argument it only
    /// clears.
    /// </summary>
    public void SetFocusOnGrid(BlockGrid grid = null)
    {
        blockGrids.ForEach(item => 
        {
            item.SetFocusOnGrid(false);
            item.transform.localScale = Vector3.one;
        });

        if (grid != null)
        {
            grid.SetFocusOnGrid(true);
        }
    }

    /// <summary>
    /// Changes ownership only: the block becomes the grid's child but keeps its world position, so
    /// callers tween it into place. The previous grid's reference is left as it is.
    /// </summary>
    public void SetGridBlock(BlockGrid grid, Block blk)
    {
        grid.block = blk;
        blk.transform.parent = grid.transform;       
    }    
    
	#endregion

	#region PlaySound
	/// <summary>
	/// Each sound spawns its own SoundPlayer under this object at pos; nothing is spawned while
	/// sound is off.
	/// </summary>
	private void PlaySnd(AudioClip src, Vector3 pos, float delay, float volum) {
        if (isSoundPlay)
        {
            GameObject player = Instantiate(SoundPlayer, pos, Quaternion.identity, transform);
            player.GetComponent<SoundPlayer>().PlaySound(src, volum, delay);
        }
	}

    /// <summary>
    /// Like the overload above, but also sets how long the player lives, for example 4 s for the
    /// progress sound.
    /// </summary>
    private void PlaySnd(AudioClip src, Vector3 pos, float delay, float volum, float time)
    {
        if (isSoundPlay)
        {
            GameObject player = Instantiate(SoundPlayer, pos, Quaternion.identity, transform);
            player.GetComponent<SoundPlayer>().lifeTime = time;
            player.GetComponent<SoundPlayer>().PlaySound(src, volum, delay);
        }
    }

    public void OnAddStarPlaySnd()
    {
        PlaySnd(addStar, transform.position, 0f, sndVolume);
    }

    public void OnBadgeExchgBtnPlaySndIn()
    {
        PlaySnd(badgeExchgBtnSndIn, transform.position, 0f, sndVolume);
    }

    public void OnBadgeExchgBtnPlaySndOut()
    {
        PlaySnd(badgeExchgBtnSndOut, transform.position, 0f, sndVolume);
    }

    public void OnPlayElectricArcSnd()
    {
        PlaySnd(electricArc, transform.position, 0f, sndVolume);
    }

    /// <summary>
    /// Counts one more merge in the chain. From the second merge on it adds a combo clip chosen by
    /// chain length and clamped to the last clip: the second merge plays blockCombo[1], and with 3
    /// clips every merge from the third on plays blockCombo[2].
    /// </summary>
    void ComboUp()
    {
        comboNum ++;

        PlaySnd(blockValUp, transform.position, 0, sndVolume);

        if (comboNum > 1)
        {
            int tempComboNum = comboNum - 1;
            if (tempComboNum >= blockCombo.Count)
            {
                tempComboNum = blockCombo.Count - 1;
            }

            if (tempComboNum >= 0)
            {
                PlaySnd(blockCombo[tempComboNum], transform.position, 0.1f, sndVolume);
            }
        }
    }

    #endregion

    #region 遊戲進行與遊戲暫停
    /// <summary>
    /// Enabling also pays out the chain: with comboNum 3 it calls ProgressShow(-2, true), which
    /// adds 2 energy. It then asks the energy bar to release a skill and saves when none is
    /// released. The version label turns white or red to show the state, and comboNum is reset in
    /// both cases.
    /// </summary>
    public void SetClickEnable(bool can = true)
    {
        canClick = can;
        if (can)
        {
            if (comboNum > 1)
            {
                ProgressShow(1-comboNum, true);
            }

            if (!enegyBar.EnegySkillRelease())
            {
                SaveGameData();
            }
            appVersion.color = Color.white;
        }
        else
        {
            appVersion.color = Color.red;
        }

        comboNum = 0;
    }

    public bool GetClickEnable()
    {
        return canClick;
    }

    /// <summary>
    /// Opens the pause view: hides the help button, mutes the music, shows the sound toggle that
    /// matches the current setting, and slides the camera and the delete button aside.
    /// </summary>
    public void OnGamePause()
    {
        btnPause.SetActive(false);
        btnResume.SetActive(true);

        ShowHelpBtn(false);

        backgroundMusic.mute = true;

        if (isSoundPlay)
        {
            btnSoundOff.SetActive(true);
            btnSoundOn.SetActive(false);
        }
        else
        {
            btnSoundOff.SetActive(false);
            btnSoundOn.SetActive(true);
        }

        TableMoveRight();

        DelRandomBtnMoveRight();

        PanelPauseShow();
    }

    /// <summary>
    /// Reverses OnGamePause; with renew true, the camera return also starts a new game. Music is
    /// unmuted only when sound is on.
    /// </summary>
    public void OnGameResume(bool renew = false)
    {
        btnPause.SetActive(true);
        btnResume.SetActive(false);

        PanelPauseHide();

        if (isSoundPlay)
        {
            backgroundMusic.mute = false;
        }

        TableReturnToSrcPos(renew);

        DelRandomMoveReturn();

        ShowHelpBtn(true);
    }
    #region 桌面移動
    void TableMoveUp()//遊戲資訊與教學畫面出現之移動鏡頭
    {
        // Moves the camera to y -22 over half a second; OnTableMoveUpEnd shows the help button
        // again when it arrives.
        Hashtable h = new Hashtable();
        h.Add("y", -22f);
        h.Add("time", 0.5f);
        h.Add("easetype", iTween.EaseType.easeOutQuad);
        h.Add("oncomplete", "OnTableMoveUpEnd");
        h.Add("oncompletetarget", gameObject);

        iTween.MoveTo(Camera.main.gameObject, h);

        PlaySnd(dlgAppear, Camera.main.transform.position, 0f, sndVolume);
    }

    void OnTableMoveUpEnd()
    {
        ShowHelpBtn(true);
    }

    /// <summary>
    /// Returns the camera to y 0; its end callback finishes closing help.
    /// </summary>
    void TableMoveDown()
    {
        Hashtable h = new Hashtable();
        h.Add("y", 0f);
        h.Add("time", 0.5f);
        h.Add("easetype", iTween.EaseType.easeOutQuad);
        h.Add("oncomplete", "OnTableMoveDownEnd");
        h.Add("oncompletetarget", gameObject);

        iTween.MoveTo(Camera.main.gameObject, h);

        PlaySnd(dlgAppear, Camera.main.transform.position, 0f, sndVolume);
    }

    /// <summary>
    /// Finishes closing help: restores the pause button panel, hides the help board, shows the
    /// game-over panel again if no game is running, and clears gamePauseImm so that Update takes
    /// input again.
    /// </summary>
    void OnTableMoveDownEnd()
    {
        panelPauseBtn.SetActive(true);

        gameHelpBoard.SetActive(false);

        if (!isGameing)
        {
            ShowGameOverGirl(true);
        }

        gamePauseImm = false;

        ShowHelpBtn(true);
    }

    /// <summary>
    /// Slides the camera to x -1.7 for the pause view.
    /// </summary>
    void TableMoveRight()
    {
        Hashtable h = new Hashtable();   
        h.Add("x", -1.7f);
        h.Add("speed", 2f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "OnTableMoveRightEnd");
        h.Add("oncompletetarget", gameObject);       

        iTween.MoveTo(Camera.main.gameObject, h);

        PlaySnd(dlgAppear, Camera.main.transform.position, 0f, sndVolume);
    }

    void OnTableMoveRightEnd()
    {

    }

    /// <summary>
    /// Moves the camera back to x 0 and y 0, keeping its z. With renew, the new game starts at once
    /// rather than when the move ends.
    /// </summary>
    void TableReturnToSrcPos(bool renew= false)
    {
        Hashtable h = new Hashtable();
        h.Add("position", new Vector3(0, 0, Camera.main.transform.position.z));
        h.Add("speed", 2f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "OnTableReturnToSrcPosEnd");
        h.Add("oncompleteparams", renew);
        h.Add("oncompletetarget", gameObject);

        iTween.MoveTo(Camera.main.gameObject, h);

        PlaySnd(dlgDisappear, Camera.main.transform.position, 0f, sndVolume);

        if (renew)
        {
            ReNew();
        }
    }

    void OnTableReturnToSrcPosEnd(bool renew)
    {
    }

    /// <summary>
    /// Slides the camera to x 1.7.
    /// </summary>
    void TableMoveLeft()
    {
        Hashtable h = new Hashtable();
        h.Add("x", 1.7f);
        h.Add("speed", 2f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "OnTableMoveLeftEnd");
        h.Add("oncompletetarget", gameObject);

        iTween.MoveTo(Camera.main.gameObject, h);

        PlaySnd(dlgAppear, Camera.main.transform.position, 0f, sndVolume);
    }

    void OnTableMoveLeftEnd()
    {

    }
    #endregion

    #region 下層面板
    /// <summary>
    /// Tweens only the panel's x, from its current position to the panelPauseShow marker, through
    /// OnPanelPauseMoveUpdate; starting from the current x lets a show follow a half-finished hide
    /// smoothly.
    /// </summary>
    void PanelPauseShow()
    {
        Hashtable h = new Hashtable();
        h.Add("from", panelPause.position.x);
        h.Add("to", panelPauseShow.position.x);
        h.Add("time", 1f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("onupdate", "OnPanelPauseMoveUpdate");
        h.Add("onupdatetarget", gameObject);

        iTween.ValueTo(gameObject, h);
    }

    /// <summary>
    /// Tweens the panel's x back to the panelPauseHide marker in the same way.
    /// </summary>
    void PanelPauseHide()
    {
        Hashtable h = new Hashtable();
        h.Add("from", panelPause.position.x);
        h.Add("to", panelPauseHide.position.x);
        h.Add("time", 1f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("onupdate", "OnPanelPauseMoveUpdate");
        h.Add("onupdatetarget", gameObject);

        iTween.ValueTo(gameObject, h);
    }

    /// <summary>
    /// Applies the tweened x and keeps y and z.
    /// </summary>
    void OnPanelPauseMoveUpdate(float x)
    {
        panelPause.position = new Vector3(x, panelPause.position.y, panelPause.position.z);
    }

    /// <summary>
    /// Moves the random-delete button to the x of the btnDelHide marker; DelRandomMoveReturn brings
    /// it back to btnDelShow.
    /// </summary>
    void DelRandomBtnMoveRight()
    {
        Hashtable h = new Hashtable();
        h.Add("from", btnDelRandom.position.x);
        h.Add("to", btnDelHide.position.x);
        h.Add("time", 1f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("onupdate", "OnDelRandomMoveUpdate");
        h.Add("onupdatetarget", gameObject);

        iTween.ValueTo(gameObject, h);
    }

    void DelRandomMoveReturn()
    {
        Hashtable h = new Hashtable();
        h.Add("from", btnDelRandom.position.x);
        h.Add("to", btnDelShow.position.x);
        h.Add("time", 1f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("onupdate", "OnDelRandomMoveUpdate");
        h.Add("onupdatetarget", gameObject);

        iTween.ValueTo(gameObject, h);
    }

    void OnDelRandomMoveUpdate(float x)
    {
        btnDelRandom.position = new Vector3(x, btnDelRandom.position.y, btnDelRandom.position.z);
    }

    /// <summary>
    /// Stores the setting, shows the matching toggle button, saves, and plays a click; the click is
    /// silent when sound was just turned off, because PlaySnd checks isSoundPlay.
    /// </summary>
    public void OnSwitchSoundPlay(bool isp)
    {
        isSoundPlay = isp;
        if (isp)
        {
            btnSoundOff.SetActive(true);
            btnSoundOn.SetActive(false);
        }
        else
        {
            btnSoundOff.SetActive(false);
            btnSoundOn.SetActive(true);
        }

        SaveGameData();

        PlaySnd(blockClick, btnSoundOff.transform.position, 0, sndVolume);
    }

    public void OnPlayFocusOnGridSnd(Vector3 pos, float volum)
    {
        PlaySnd(sndFocusOnGrid, pos, 0, volum);
    }

    /// <summary>
    /// Slides btnGameOver to local x 3.23 to show it or to 8.35 to hide it; showing it also
    /// disables clicks.
    /// </summary>
    void ShowGameOverGirl(bool show)
    {
        Hashtable h = new Hashtable();
        if (show)
        {
            h.Add("x", 3.23f);
            SetClickEnable(false);
            PlaySnd(btnGameOverGirl, btnGameOver.transform.position, 0, sndVolume);
        }
        else
        {
            h.Add("x", 8.35f);
            PlaySnd(dlgDisappear, btnGameOver.transform.position, 0, sndVolume);
        }
        h.Add("speed", 2f);
        h.Add("islocal", true);
        h.Add("easetype", iTween.EaseType.easeOutElastic);

        iTween.MoveTo(btnGameOver, h);
    }
    #endregion

    #endregion

    /// <summary>
    /// Removes the block from grid, scores its value and spawns a BlockGo effect in the cell with
    /// the removed value and colour. grid must hold a block.
    /// </summary>
    public void DelBlock(BlockGrid grid)
    {
        int blkVal = grid.block.blockValue;
        ScoreUp(blkVal);
        Color32 c = grid.block.blockColor;
        Destroy(grid.block.gameObject);
        grid.block = null;
        GameObject item = Instantiate(preBlockGo, grid.transform);
        item.transform.localPosition = Vector3.zero;
        item.GetComponent<BlockGo>().PlayFX(blkVal, c);
    }

    /// <summary>
    /// Deletes one block with sound, then starts a new game if no blocks are left on the board.
    /// </summary>
    public void DelBlockWithSnd(BlockGrid grid)
    {
        PlayBlockGoSnd(transform.position);

        DelBlock(grid);

        // nullK ends as the number of cells that still hold a block.
        int nullK = 0;

        blockGrids.ForEach(item => {
            if (item.block != null)
            {
                nullK++;
            }
        });

        if (nullK < 1)
        {
            ReNew();
        }
    }

    /// <summary>
    /// 獲取除最大數值外的格子
    /// </summary>
    /// <returns></returns>
    public List<BlockGrid> GetGridsExceptMaxVal()
    {
        // Values up to 4 are always returned. Among values above 4, every block holding the
        // highest value is held back in maxg, and when a higher value appears the earlier holders
        // move into the result. Example: values 2, 6, 9, 9, 5 return the cells holding 2, 6 and 5.
        // An empty board returns an empty list.
        List<BlockGrid> grids = new List<BlockGrid>();
        List<BlockGrid> maxg = new List<BlockGrid>();
        blockGrids.ForEach(item => {
            if (item.block != null)
            {
                if (item.block.blockValue > 4)
                {
                    if (maxg.Count == 0)
                    {
                        maxg.Add(item);
                    }
                    else if (item.block.blockValue > maxg[0].block.blockValue)
                    {
                        grids.AddRange(maxg);
                        maxg.Clear();
                        maxg.Add(item);
                    }
                    else if (item.block.blockValue == maxg[0].block.blockValue)
                    {
                        maxg.Add(item);
                    }
                    else
                    {
                        grids.Add(item);
                    }
                }
                else
                {
                    grids.Add(item);
                }
            }
        });

        return grids;
    }

    /// <summary>
    /// 隨機消除
    /// </summary>
    public void RandRemove(int gemnum)
    {
        // Runs only while clicks are allowed and the delete button still has a use (CanSub);
        // otherwise nothing happens.
        if (!canClick)
        {
            return;
        }

        bool isfree = false;
        
        if (btnRandDel.CanSub())
        {
            isfree = true;
        }
        else
        {
            return;
        }
        
        List<BlockGrid> grids = new List<BlockGrid>();
        int nilblk = 0;

        // Candidates are blocks valued 1 to 4; nilblk counts every other occupied cell.
        blockGrids.ForEach(item => {
            if (item.block != null)
            {
                if (item.block.blockValue > 0 && item.block.blockValue <5)
                {
                    grids.Add(item);
                }
                else
                {
                    nilblk++;
                }
            }
        });

        if (grids.Count == 0)
        {
            return;
        }

        // Random.Range with int bounds excludes the maximum, so 3, 4 or 5 blocks are chosen.
        int delnum = UnityEngine.Random.Range(3, 6);

        // A board holding only low blocks, fewer than six of them, is restarted instead of
        // cleared.
        if (grids.Count < 6 && nilblk < 1)//No node avaliable, game over.
        {
            ReNew();
            return;
        }
        else if(grids.Count>3 && grids.Count < 6 && nilblk < 1)
        {
            delnum = 3;
        }

        bool isdel = false;

        // Deletes up to delnum distinct random candidates, or fewer if the list runs out.
        for (int i = 0; i < delnum; i++)
        {
            if (grids.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, grids.Count);
                DelBlock(grids[idx]);
                grids.RemoveAt(idx);
                isdel = true;
            }
        }

        // A use is spent and the game saved only when something was deleted.
        if (isdel)
        {
            PlayBlockGoSnd(transform.position);

            if (!isfree)
            {
                GameController.instance.SubGem(gemnum);
            }
            else
            {
                btnRandDel.SubDelCount();
            }
            SaveGameData();
        }
    }

    /// <summary>
    /// 消除整塊同色方塊
    /// </summary>
    public void DelBlockByColor()
    {
        if (!canClick)
        {
            return;
        }

        // Groups blocks valued 1 to 4 by value into four lists; blocks with other values are
        // ignored.
        List<List<BlockGrid>> bgrids = new List<List<BlockGrid>>();

        for (int i = 0; i < 4; i++)
        {
            bgrids.Add(new List<BlockGrid>());
        }

        blockGrids.ForEach(item => {
            if (item.block != null && item.block.blockValue > 0 && item.block.blockValue<5)
            {
                bgrids[(item.block.blockValue - 1)].Add(item);
            }
        });

        List<List<BlockGrid>> tgrids = new List<List<BlockGrid>>();
        int max = 0;

        // Keeps every list tied for the largest count. Example: counts 3, 5, 5, 1 keep both lists
        // of 5, and one of them is picked at random. When all four are empty, all four tie at 0
        // and the chosen list deletes nothing.
        bgrids.ForEach(item => {
            if (item.Count > max)
            {
                max = item.Count;
                tgrids.Clear();
                tgrids.Add(item);
            }
            else if(item.Count == max)
            {
                tgrids.Add(item);
            }
        });

        if (tgrids.Count > 0)
        {
            List<BlockGrid> rgrids = tgrids[UnityEngine.Random.Range(0, tgrids.Count)];
            rgrids.ForEach(item => {
                DelBlock(item);
            });

            PlayBlockGoSnd(transform.position);

            // Energy is cleared only when blocks were actually deleted; the game is saved either
            // way.
            if (max > 0)
            {
                enegyBar.Clear();
            }
            SaveGameData();
        }
    }

    /// <summary>
    /// Only logs n; no state changes.
    /// </summary>
    public void EnegyAddNum(int n)
    {
        Debug.Log("EnegyAddNum" + n);
    }

    /// <summary>
    /// Plays a random clip from blockGos together with blockGo.
    /// </summary>
    void PlayBlockGoSnd(Vector3 pos)
    {
        PlaySnd(blockGos[UnityEngine.Random.Range(0, blockGos.Count)], pos, 0f, sndVolume);
        PlaySnd(blockGo, pos, 0f, sndVolume);
    }

    public void PlayEnegyUpSnd()
    {
        PlaySnd(enegyUp, enegyBar.transform.position, 0f, sndVolume);
    }

    /// <summary>
    /// Sends two particle spawners along the progress path and its mirror. With isfull, the whole
    /// path runs and n energy is paid at the end: a negative num gives its absolute value, so -2
    /// gives 2, and a non-negative num gives num + 1. Otherwise num must be at least 1 and is
    /// capped to the last point; only the first num + 1 points run, and n stays 0, so no energy is
    /// added.
    /// </summary>
    void ProgressShow(int num, bool isfull=false)
    {
        objProgressLeftSpawner.transform.position = ProgressLeft[0];
        objProgressRightSpawner.transform.position = ProgressRight[0];

        Vector3[] pgl,pgr;
        int n = 0;

        if (isfull)
        {
            if (num < 0)
            {
                n = Mathf.Abs(num);
            }
            else
            {
                n = num + 1;
            }

            pgl = ProgressLeft.ToArray();
            pgr = ProgressRight.ToArray();
        }
        else
        {
            if (num < 1)
            {
                return;
            }

            if (num>= ProgressLeft.Count)
            {
                num = ProgressLeft.Count -1;
            }
            pgl = ProgressLeft.GetRange(0, num + 1).ToArray();
            pgr = ProgressRight.GetRange(0, num + 1).ToArray();            
        }

        // One table drives both moves; the completion callback that carries n is added only for
        // the right spawner.
        Hashtable h = new Hashtable();

        h.Add("path", pgl);
        h.Add("speed", 30f);
        h.Add("easetype", iTween.EaseType.linear);

        iTween.MoveTo(objProgressLeftSpawner.gameObject, h);

        h["path"] = pgr;
        h.Add("oncomplete", "OnProgressMoveEnd");
        h.Add("oncompletetarget", gameObject);
        h.Add("oncompleteparams", n);

        iTween.MoveTo(objProgressRightSpawner.gameObject, h);

        StartPlayProgressParticles();

        PlaySnd(progressGo, transform.position, 0f, sndVolume, 4f);
    }

    /// <summary>
    /// Pays n energy and lets the particles loop for one more second; with n at 0, looping stops at
    /// once. Stopping only clears loop, so both systems finish their current cycle.
    /// </summary>
    void OnProgressMoveEnd(int n)
    {
        if (n > 0)
        {
            enegyBar.AddEnegy(n);

            Invoke("StopPlayProgressParticles", 1f);
        }
        else
        {
            StopPlayProgressParticles();
        }
    }

    void StopPlayProgressParticles()
    {
        var particleSystemMain = objProgressLeftSpawner.main;

        particleSystemMain.loop = false;

        particleSystemMain = objProgressRightSpawner.main;

        particleSystemMain.loop = false;
    }

    /// <summary>
    /// Sets both systems to loop and plays them; StopPlayProgressParticles undoes only the looping.
    /// </summary>
    void StartPlayProgressParticles()
    {
        var particleSystemMain = objProgressLeftSpawner.main;

        particleSystemMain.loop = true;

        particleSystemMain = objProgressRightSpawner.main;

        particleSystemMain.loop = true;

        objProgressLeftSpawner.Play();
        objProgressRightSpawner.Play();
    }

    /// <summary>
    /// Toggles help. The first call blocks input through gamePauseImm, hides the game-over panel
    /// and the pause button panel, moves the camera up and starts the help board; a call while help
    /// is open closes it.
    /// </summary>
    public void OnGamePauseFromHelp()
    {
        if (!gamePauseImm)
        {
            gamePauseImm = true;

            DelRandomBtnMoveRight();

            if (!isGameing)
            {
                ShowGameOverGirl(false);
            }

            panelPauseBtn.SetActive(false);

            ShowHelpBtn(false);

            TableMoveUp();

            gameHelpBoard.SetActive(true);
            gameHelpBoard.GetComponent<HelpBoard>().HelpStart();
        }
        else
        {
            OnGameResumeFromHelp();
        }
    }

    /// <summary>
    /// Starts closing help; OnTableMoveDownEnd completes the close when the camera is back.
    /// </summary>
    public void OnGameResumeFromHelp()
    {
        DelRandomMoveReturn();

        ShowHelpBtn(false);

        TableMoveDown();
    }

    /// <summary>
    /// Scales the help panel from full size to zero or back. The panel is activated first so the
    /// grow animation can be seen, and ShowHelpBtnEnd deactivates it only after a shrink.
    /// </summary>
    void ShowHelpBtn(bool isshow)
    {
        helpBtnPanel.SetActive(true);

        Vector3 fromSize, toSzie;

        if (isshow)
        {
            fromSize = Vector3.zero;
            toSzie = Vector3.one;
        }
        else
        {
            fromSize = Vector3.one;
            toSzie = Vector3.zero;
        }

        helpBtnPanel.transform.localScale = fromSize;

        Hashtable h = new Hashtable();
        h.Add("scale", toSzie);
        h.Add("time", 0.5f);
        h.Add("easetype", iTween.EaseType.easeOutElastic);
        h.Add("oncomplete", "ShowHelpBtnEnd");
        h.Add("oncompletetarget", gameObject);
        h.Add("oncompleteparams", isshow);

        iTween.ScaleTo(helpBtnPanel.gameObject, h);
    }

    void ShowHelpBtnEnd(bool isshow)
    {
        if (!isshow)
        {
            helpBtnPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Fires a bullet from pos at the nearest block returned by gameAid.GetBadBlk. The bullet
    /// tweens there over 2 s and passes that block to AttackBlkEnd. Nothing happens when no blocks
    /// are returned.
    /// </summary>
    public void AttackBlk(Vector3 pos)
    {
        targetBlks = gameAid.GetBadBlk();
        if (targetBlks != null && targetBlks.Length > 0)
        {
            GameObject bullet = Instantiate(preBullet, transform);
            bullet.transform.position = pos;

            int targetidx = 0;
            float distance = 0;
            float samller = float.MaxValue;

            // Linear scan for the smallest distance; on a tie, the earlier block is kept.
            for (int i =0; i<targetBlks.Length; i++)
            {
                distance = Vector3.Distance(pos, targetBlks[i].transform.position);

                if (distance < samller)
                {
                    targetidx = i;
                    samller = distance;
                }
            }

            Hashtable h = new Hashtable();
            h.Add("position", targetBlks[targetidx].transform.position);
            h.Add("time", 2f);
            h.Add("easetype", iTween.EaseType.easeInOutExpo);
            h.Add("oncomplete", "AttackBlkEnd");
            h.Add("oncompletetarget", gameObject);
            h.Add("oncompleteparams", targetBlks[targetidx]);

            iTween.MoveTo(bullet, h);
        }
    }

    void AttackBlkEnd(Block blk)
    {

    }

    /// <summary>
    /// Cycles Default, OnlyColor, OnlyNumber and back to Default, then redraws everything and saves
    /// the choice.
    /// </summary>
    public void ChangeGameMode()
    {
        if (GMode == GameMode.Default)
        {
            GMode = GameMode.OnlyColor;
        }
        else if (GMode == GameMode.OnlyColor)
        {
            GMode = GameMode.OnlyNumber;
        }
        else
        {
            GMode = GameMode.Default;
        }

        UpdateGameMode();

        SaveGameData();
    }

    /// <summary>
    /// Refreshes every grid, every block on the board and every block waiting in the preview buffer
    /// for the current mode.
    /// </summary>
    void UpdateGameMode()
    {
        foreach (BlockGrid grid in blockGrids)
        {
            if (grid.block!=null)
            {
                grid.block.UpdateBlock();
            }
            grid.UpdateGrid();
        }

        foreach (Block blk in preBlockBuffer.blocks)
        {
            blk.UpdateBlock();
        }
    }
}
