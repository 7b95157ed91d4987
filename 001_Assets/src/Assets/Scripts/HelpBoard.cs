/*
 * Runs a scripted tutorial on a hexagonal board. Init lays out hNum by vNum cells and links each
 * cell to its neighbours. HelpStart places the preset blocks and points the finger at the first
 * scripted cell. Taps reach OnBlockHit, which accepts only the cell that moveStepPos names at
 * curStepIdx. A selected block moves along the shortest empty route found by CheckPath.
 * OnDoMoveEnd then either merges equal connected blocks found by TryDel or calls
 * preBlockBuffer.PopBlocks, and AutoCheck chains further merges as combos before clicks return or
 * the end mask fades in.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class HelpBoard : MonoBehaviour {
	[HideInInspector]
	public bool canClick = false;
	/// <summary>
	/// Column count. Cells are stored row by row, so the cell in row i and column j sits at index j
	/// + hNum * i.
	/// </summary>
	public int hNum;
	public int vNum;
	public GameObject gridPreb;
	public Transform GridsTrans;
	public float gridSpace;
	public float moveTime = 0.2f;
	public float shakeTime = 1f;
	public float touchGridInterval = 0.5f;
	public List<BlockGrid> blockGrids;
	public BlockBuffer preBlockBuffer;
	public GameObject blockPreb;
	public GameObject SoundPlayer;
	private BlockGrid fromGrid;
	/// <summary>
	/// Last cell touched while dragging, so a held finger does not repeat one cell's touch effect
	/// every frame.
	/// </summary>
	private GameObject touchLastGrid;
	/// <summary>
	/// Merge animations still running; the DoDel callback that brings it below 1 finishes the
	/// merge.
	/// </summary>
	private int numNeedToMove;
	/// <summary>
	/// Merges chained since the last player move; ComboUp raises it and AutoCheck reads it once
	/// nothing more merges.
	/// </summary>
	private int comboNum;
	/// <summary>
	/// Values of the starting blocks, paired by index with startBlockPos, so it needs at least as
	/// many entries.
	/// </summary>
	public List<int> startBlockVal;
	public List<int> startBlockPos;
	/// <summary>
	/// Grid indices the player must tap in this order; curStepIdx marks the current one.
	/// </summary>
	public List<int> moveStepPos;
	private int curStepIdx;
	private bool isReady;
	public GameObject areaMask;
	public GameObject helpFinger;
	public GameObject btnHelpPanel;
	public GameObject btnToPlay;
	void Awake(){
		isReady = false;
		curStepIdx = 0;
	}
	void Start () {
	}

	void Update () {
		// While the end mask is showing, all touch input is ignored.
		if (areaMask.activeSelf) {
			return;
		}
		if (Input.GetMouseButtonUp (0) && canClick) {
			Vector2 touchPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Collider2D col = Physics2D.OverlapPoint (touchPos);
			if (col && col.gameObject.tag == "Grid") {
				col.gameObject.GetComponent<BlockGrid> ().OnHit (OnBlockHit);
			}
		} else if (Input.GetMouseButton (0)) {
			Vector2 touchPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Collider2D col = Physics2D.OverlapPoint (touchPos);
			if (col && col.gameObject.tag == "Grid" && touchLastGrid != col.gameObject) {
				touchLastGrid = col.gameObject;
				col.gameObject.GetComponent<BlockGrid> ().OnClick ();
				PlaySnd(Board.instance.gridTouch,col.transform.position, 0f, Board.instance.sndVolume);
				// Restarting the timer keeps the last cell locked while the finger keeps moving,
				// and frees it touchGridInterval seconds after the last new touch.
				CancelInvoke ("ReleaseGridTouch");
				Invoke ("ReleaseGridTouch", touchGridInterval);	
			}
		}
	}

	void ReleaseGridTouch ()
	{
		touchLastGrid = null;
	}

	public void Init ()
	{
		blockGrids.Clear ();
		float blockAreaW = gridPreb.GetComponent<SpriteRenderer> ().bounds.size.x;
		float blockAreaH = gridPreb.GetComponent<SpriteRenderer> ().bounds.size.y;
		// Hex spacing example: with a sprite 1 unit wide and gridSpace 0, cutH_Spr = 0.433 and
		// scaleSpace = 0.866, so columns step 0.75 apart and odd columns rise by 0.433.
		float cutH_Spr = (blockAreaW / 2) * Mathf.Cos (30 * Mathf.Deg2Rad);
		float scaleSpace = cutH_Spr * 2 + gridSpace;
		float px2Horizontal = scaleSpace * Mathf.Cos (30 * Mathf.Deg2Rad);
		float py2Vertical = scaleSpace * Mathf.Sin (30 * Mathf.Deg2Rad);
		float mw = 0;
		float mh = 0;
		//width
		float bw = px2Horizontal * (hNum - 1);
		//height
		float bh = (py2Vertical * (vNum - 1)) * 2;
		for (int i = 0; i < vNum; i++) {
			for (int j = 0; j < hNum; j++) {
				if (j == 0) {
					mw = 0;
					// Rows stack by sprite height plus gridSpace, and odd columns are lifted by
					// py2Vertical so the hexagons interlock.
					mh = GridsTrans.position.y + (blockAreaH + gridSpace) * i;
				} else {
					mw += px2Horizontal;
					if (j % 2 == 1) {
						mh = (blockAreaH + gridSpace) * i + py2Vertical;
					} else {
						mh = (blockAreaH + gridSpace) * i;				
					}
					mh += GridsTrans.position.y;
				}
				// Subtracting half of bw centres the columns on x; for example, five columns 0.75
				// apart run from -1.5 to 1.5.
				Vector3 pos = new Vector3 (mw - bw / 2, mh - bh / 2, 0f);
				GameObject gridGameObject = Instantiate (gridPreb, pos, gridPreb.transform.rotation, GridsTrans);
				blockGrids.Add(gridGameObject.GetComponent<BlockGrid> ());
				// gridIdx equals the list index, which is what moveStepPos and startBlockPos refer
				// to.
				blockGrids[blockGrids.Count - 1].gridIdx = blockGrids.Count - 1;
			}
		}
		// Each cell is linked to up to six neighbours: the cells above and below in its column,
		// plus two on each side. An odd column links sideways to rows i and i+1, and an even
		// column to rows i-1 and i, which matches the lift of odd columns. Cells on an edge get
		// fewer links.
		for (int i = 0; i < vNum; i++) {
			for (int j = 0; j < hNum; j++) {
				if (j % 2 == 1) {
					if (i > 0) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + hNum * (i - 1)]);
					}
					if (j > 0) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j - 1 + hNum * i]);
						if (i + 1 < vNum) {
							blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j - 1 + hNum * (i + 1)]);
						}
					}
					if (i + 1 < vNum) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + hNum * (i + 1)]);
					}
					if (j + 1 < hNum) {
						if (i + 1 < vNum) {
							blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + 1 + hNum * (i + 1)]);
						}
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + 1 + hNum * i]);
					}
				} else {
					if (i > 0) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + hNum * (i - 1)]);
					}
					if (j > 0) {
						if (i > 0) {
							blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j - 1 + hNum * (i - 1)]);
						}
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j - 1 + hNum * i]);
					}
					if (i + 1 < vNum) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + hNum * (i + 1)]);
					}
					if (j + 1 < hNum) {
						blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + 1 + hNum * i]);
						if (i > 0) {
							blockGrids [j + hNum * i].adjoinBlocks.Add (blockGrids [j + 1 + hNum * (i - 1)]);
						}
					}
				}
			}
		}
		isReady = true;
	}

	public void HelpStart ()
	{
		if (!isReady) {
			Init ();
		}
		curStepIdx = 0;
		areaMask.SetActive (false);
		fromGrid = null;
		preBlockBuffer.Clear ();
		GameObject blkgameObj = null;
		foreach (BlockGrid grid in blockGrids) {
			if (grid.block != null) {
				Destroy (grid.block.gameObject);
				grid.block = null;
			}
		}
		for (int i = 0; i < startBlockPos.Count; i++) {
			// Each preset block grows in from scale 0, staggered by 0.1 * i seconds, so with three
			// blocks the last starts 0.2 s after the first.
			blkgameObj = Instantiate (blockPreb, blockGrids [startBlockPos [i]].transform);
			blkgameObj.transform.localPosition = Vector3.zero;
			blockGrids [startBlockPos [i]].block = blkgameObj.GetComponent<Block> ();
			blockGrids [startBlockPos [i]].block.Init (startBlockVal [i], true);
			blockGrids [startBlockPos [i]].block.transform.localScale = Vector3.zero;
			PlaySnd (Board.instance.blockAppear,blockGrids [startBlockPos [i]].block.transform.position,0.1f * i, Board.instance.sndVolume);
			blockGrids [startBlockPos [i]].block.ElasticToScale (1, 1f, 1.5f, 0.1f * i);
		}
		SetFocusOnGrid ();
		SetClickEnable (true);
		ShowHelpFinger (moveStepPos[curStepIdx]);
	}

	private void SetFocusOnGrid (BlockGrid grid = null)
	{
		blockGrids.ForEach (item => {
			item.SetFocusOnGrid (false);
			item.transform.localScale = Vector3.one;
		});
		if (grid != null) {
			grid.SetFocusOnGrid (true);
		}
	}

	private void SetClickEnable (bool can = true)
	{
		canClick = can;
	}

	public void OnBlockHit (BlockGrid grid)
	{
		if (!canClick) {
			return;
		}
		// Taps on any cell other than the scripted one are ignored. The finger advances before the
		// tap is carried out, so after the final step the mask disables clicks while this tap
		// still completes below.
		if (grid.gridIdx != moveStepPos[curStepIdx]) {
			return;
		}
		MoveToNextFingerPos ();
		if (grid.block != null) {

			PlaySnd(Board.instance.blockClick,grid.transform.position, 0f, Board.instance.sndVolume);
			// Tapping the selected block again deselects it, and tapping another block moves the
			// selection there.
			if (fromGrid == grid) {
				fromGrid = null;
				SetFocusOnGrid ();
			} else {
				fromGrid = grid;
				SetFocusOnGrid (grid);
			}
		} else {
			if (fromGrid != null) {
				// pathdeep starts at blockGrids.Count, which is deeper than any real route, so
				// CheckPath treats every cell as unvisited.
				blockGrids.ForEach(item=>{
					item.pathGrid.Clear();
					item.pathdeep = blockGrids.Count;
				});
				CheckPath (fromGrid, grid);
				// pathGrid holds the route from the selected cell to this one inclusive, so more
				// than one entry means the cell is reachable.
				if (grid.pathGrid.Count > 1) {
					grid.GridClickEffect (true);
					grid.OnClick ();
					PlaySnd (Board.instance.pathCango, grid.transform.position, 0f, Board.instance.sndVolume);
					SetFocusOnGrid ();
					Block blk = fromGrid.block;
					// The source cell is emptied before the move. Clicks stay off until AutoCheck
					// turns them back on.
					fromGrid.block = null;
					SetClickEnable (false);
					blk.GetComponent<SuperSpriteTrail> ().enableTrail = true;
					Hashtable ps = new Hashtable ();
					ps.Add ("grid", grid);
					ps.Add ("blk", blk);
					// Two entries means the cells are neighbours, so only OnMoveEnd's bounce moves
					// the block.
					if (grid.pathGrid.Count == 2) {
						OnMoveEnd (ps);
					} else {
						List<Vector3> path = new List<Vector3>();
						grid.pathGrid.ForEach(item=>{
							path.Add(item.transform.position);
						});
						Hashtable args = new Hashtable();
						// The last point is dropped because OnMoveEnd makes the final elastic move
						// onto the target.
						path.RemoveAt(path.Count -1);
						args.Add("path",path.ToArray());
						args.Add("speed",30f);
						args.Add("easetype",iTween.EaseType.linear);
						args.Add ("oncomplete", "OnMoveEnd");
						args.Add ("oncompletetarget", this.gameObject);
						args.Add ("oncompleteparams", ps);
						blk.transform.localScale = Vector3.one;
						blk.blockCollider.enabled = true;
						iTween.MoveTo (blk.gameObject, args);
						PlaySnd (Board.instance.blockMove, blk.transform.position, 0f, Board.instance.sndVolume);
					}
				} else {
					grid.GridClickEffect (false);
					PlaySnd (Board.instance.pathDeny, grid.transform.position, 0f, Board.instance.sndVolume);
				}
			} else {
				PlaySnd (Board.instance.pathCango, grid.transform.position, 0f, Board.instance.sndVolume);
				grid.OnClick ();
			}
		}	
	}

	/// <summary>
	/// The block is attached to its new cell and bounces onto it. The merge check starts from that
	/// cell at once, while the bounce is still playing.
	/// </summary>
	private void OnMoveEnd (object ps)
	{
		Hashtable sdata = ps as Hashtable;
		BlockGrid grid = sdata ["grid"] as BlockGrid;
		Block blk = sdata ["blk"] as Block;
		SetGridBlock (grid, blk);
		fromGrid = grid;
		Hashtable args = new Hashtable ();
		args.Add ("position", grid.transform.position);
		args.Add ("speed", 1.3f);
		args.Add ("easetype", iTween.EaseType.easeOutElastic);
		args.Add ("oncomplete", "OnElasticEnd");
		args.Add ("oncompletetarget", this.gameObject);
		args.Add ("oncompleteparams", ps);
		iTween.MoveTo (blk.gameObject, args);
		comboNum = 0;
		OnDoMoveEnd (grid);
	}

	private void OnElasticEnd (object ps)
	{
		Hashtable sdata = ps as Hashtable;
		Block blk = sdata ["blk"] as Block;
		blk.blockCollider.enabled = false;
		blk.transform.localScale = Vector3.one;
		blk.GetComponent<SuperSpriteTrail> ().Clear ();
	}

	/// <summary>
	/// Depth-first search through empty cells that keeps the shortest route found so far in each
	/// cell. A cell is taken again only when reached at a smaller depth; its pathGrid then becomes
	/// the caller's route plus itself. For example, a cell first reached at depth 4 and later at
	/// depth 2 keeps the depth-2 route and has its neighbours searched again. The search stops at
	/// the target.
	/// </summary>
	private void CheckPath (BlockGrid fgrid, BlockGrid tgrid, List<BlockGrid> fgrids = null, int deep = 0)
	{
		if (deep < fgrid.pathdeep) {
			fgrid.pathGrid.Clear ();
			if (fgrids != null) {
				fgrid.pathGrid.AddRange (fgrids);
			}
			fgrid.pathGrid.Add (fgrid);
			fgrid.pathdeep = deep;
		} else {
			return;
		}
		if (fgrid == tgrid) {
			return;
		}
		fgrid.adjoinBlocks.ForEach (item => {
			if (item.block == null) {
				CheckPath (item, tgrid, fgrid.pathGrid, deep + 1);
			}
		});
	}

	/// <summary>
	/// movePath is cleared first because TryDel treats an empty movePath as "not yet visited".
	/// </summary>
	private void OnDoMoveEnd (BlockGrid grid){
		blockGrids.ForEach (item => {
			if (item.block != null)
				item.block.movePath.Clear ();
		});
		List<BlockGrid> samebs = new List<BlockGrid> ();
		TryDel (grid, grid, samebs);
		// samebs excludes the moved block, so more than 2 means at least four equal blocks are
		// connected.
		if (samebs.Count > 2) {
			grid.block.RenderLayerUp ();
			numNeedToMove = samebs.Count;
			foreach (BlockGrid bgrid in samebs) {
				// Every matched block animates toward the core. The last callback raises the core
				// with BlockValUp(2), counts a combo and checks the core for a follow-up merge.
				bgrid.block.DoDel (grid, bgrid, (core, fgrid) => {
					numNeedToMove--;
					Destroy (fgrid.block.gameObject);
					fgrid.block = null;
					PlaySnd (Board.instance.blockDel, fgrid.transform.position, 0f, Board.instance.sndVolume);
					if (numNeedToMove < 1) {
						core.block.BlockValUp (2);
						core.block.RenderLayerDown ();
						ComboUp ();
						blockGrids.ForEach (it => {
							if (it.block != null)
								it.block.movePath.Clear ();
						});
						core.block.PlayEffect (40);
						AutoCheck (core);
					} else {
						core.block.PlayEffect (10);
					}
				});
			}
		} else {
			// no same blocks
			preBlockBuffer.PopBlocks( ()=>{
				blockGrids.ForEach (item => {
					if (item.block != null)
						item.block.movePath.Clear ();
				});
				comboNum = 0;
				AutoCheck ();
			});
		}
		// fromGrid is cleared at once, before any merge callback or PopBlocks callback runs.
		fromGrid = null;
	}

	/// <summary>
	/// Flood fill from core that collects connected blocks of equal value into samebs. movePath
	/// marks a block as visited and also records the cell positions from core to that block: each
	/// block copies its parent's list and adds its own position, so a block two steps away holds
	/// three positions. The core itself is marked but never added.
	/// </summary>
	private void TryDel (BlockGrid core, BlockGrid grid, List<BlockGrid> samebs, List<Vector3> poslist = null)
	{
		if (
			core.block != null
			&& grid.block != null
			&& core.block.blockValue == grid.block.blockValue
			&& grid.block.movePath.Count == 0) {
			if (poslist != null) {
				grid.block.movePath.AddRange (poslist);
			}
			grid.block.movePath.Add (grid.transform.position);
			if (core != grid) {
				samebs.Add (grid);
			}
		} else {
			return;
		}
		grid.adjoinBlocks.ForEach (item => {
			if (item.block != null) {
				TryDel (core, item, samebs, grid.block.movePath);
			}
		});
	}

	/// <summary>
	/// Swaps two cells' blocks: both cells are reassigned first, then each block bounces to its new
	/// cell. PopBlocks is requested in the same step, and its callback rescans the whole board.
	/// </summary>
	private void AdjoinBlockExchage (BlockGrid fromgrid, BlockGrid togrid)
	{
		SetClickEnable (false);
		Block fblk = fromgrid.block;
		Block tblk = togrid.block;
		SetGridBlock (fromgrid, tblk);
		SetGridBlock (togrid, fblk);
		Hashtable fPs = new Hashtable ();
		fPs.Add ("grid", togrid);
		fPs.Add ("blk", fblk);
		Hashtable fArgs = new Hashtable ();
		fArgs.Add ("position", togrid.transform.position);
		fArgs.Add ("speed", 1.3f);
		fArgs.Add ("easetype", iTween.EaseType.easeOutElastic);
		fArgs.Add ("oncomplete", "OnAdjoinBlockExchageEnd");
		fArgs.Add ("oncompletetarget", this.gameObject);
		fArgs.Add ("oncompleteparams", fPs);
		fblk.transform.localScale = Vector3.one;
		fblk.blockCollider.enabled = true;
		iTween.MoveTo (fblk.gameObject, fArgs);
		PlaySnd(Board.instance.blockMove,fblk.transform.position,0f, Board.instance.sndVolume);
		Hashtable tPs = new Hashtable ();
		tPs.Add ("grid", fromgrid);
		tPs.Add ("blk", tblk);
		Hashtable tArgs = new Hashtable ();
		tArgs.Add ("position", fromgrid.transform.position);
		tArgs.Add ("speed", 1.3f);
		tArgs.Add ("easetype", iTween.EaseType.easeOutElastic);
		tArgs.Add ("oncomplete", "OnAdjoinBlockExchageEnd");
		tArgs.Add ("oncompletetarget", this.gameObject);
		tArgs.Add ("oncompleteparams", tPs);
		tblk.transform.localScale = Vector3.one;
		tblk.blockCollider.enabled = true;
		iTween.MoveTo (tblk.gameObject, tArgs);
		comboNum = 0;
		fromGrid = null;
		SetFocusOnGrid ();
		preBlockBuffer.PopBlocks( ()=> {
			blockGrids.ForEach (item => {
				if (item.block != null)
					item.block.movePath.Clear ();
			});
			comboNum = 0;
			AutoCheck ();
		});
	}

	private void OnAdjoinBlockExchageEnd (object ps)
	{
		Hashtable sdata = ps as Hashtable;
		Block blk = sdata ["blk"] as Block;
		blk.blockCollider.enabled = false;
		blk.transform.localScale = Vector3.one;
		blk.GetComponent<SuperSpriteTrail> ().Clear ();
	}

	/// <summary>
	/// Cells without a block, in index order; AutoCheck treats an empty result as a full board.
	/// </summary>
	public List<BlockGrid> GetGridsFree ()
	{
		List<BlockGrid> gfree = new List<BlockGrid> ();
		blockGrids.ForEach (item => {
			if (item.block == null) {
				gfree.Add (item);
			}
		});
		return gfree;
	}

	/// <summary>
	/// Same merge as OnDoMoveEnd, but it checks that the core block still exists inside the
	/// callback. It returns true once a merge starts, so callers stop scanning. The follow-up check
	/// targets the core only when isCore is set and the cell still holds the same block; otherwise
	/// the whole board is rescanned.
	/// </summary>
	private bool CheckSameBlock (BlockGrid grid,bool isCore = true)
	{
		List<BlockGrid> samebs = new List<BlockGrid> ();
		TryDel (grid, grid, samebs);
		if (samebs.Count > 2) {
			grid.block.RenderLayerUp ();
			numNeedToMove = samebs.Count;
			foreach (BlockGrid bgrid in samebs) {
				bgrid.block.DoDel (grid, bgrid, (core, fgrid) => {
					numNeedToMove--;
					Destroy (fgrid.block.gameObject);
					fgrid.block = null;
					PlaySnd (Board.instance.blockDel, fgrid.transform.position, 0f, Board.instance.sndVolume);
					if (numNeedToMove < 1) {
						if (core.block != null) {
							core.block.BlockValUp (2);
						}
						if (core.block != null) {
							core.block.RenderLayerDown ();
						}
						ComboUp ();
						blockGrids.ForEach (it => {
							if (it.block != null)
								it.block.movePath.Clear ();
						});
						if (core.block != null) {
							core.block.PlayEffect (40);
						}
						if (isCore && grid.block == core.block) {
							AutoCheck (core);
						} else {
							AutoCheck ();
						}
					} else {
						if (core.block != null) {
							core.block.PlayEffect (10);
						}
					}
				});
			}
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// With a cell, only that cell is checked. Without one, cells are tried in index order and the
	/// first merge ends the scan, since its callback continues the chain. If nothing merges, a
	/// combo or a full board leads to PushBlocks(true); a full board also shows the end mask, and
	/// every other case re-enables clicks.
	/// </summary>
	private void AutoCheck (BlockGrid from = null)
	{
		if (from != null) {
			if(CheckSameBlock(from)){
				return;
			}
		} else {
			for(int i = 0; i < blockGrids.Count; i ++){
				BlockGrid grid = blockGrids [i];
				if(CheckSameBlock(grid,false)){
					return;
				}
			}
		}
		//no block can be del
		if (comboNum > 0) {
            preBlockBuffer.PushBlocks (true);
			SetClickEnable (true);
		} else if (GetGridsFree ().Count < 1) {
			preBlockBuffer.PushBlocks (true);
			showMaskPanel();
		} else {
			SetClickEnable (true);
		}
	}

	/// <summary>
	/// Each sound spawns its own SoundPlayer at pos, parented to the board; nothing is spawned
	/// while Board sound is off.
	/// </summary>
	private void PlaySnd (AudioClip src, Vector3 pos, float delay, float volum)
	{
        if (Board.instance.isSoundPlay) {
            GameObject soundPlayer = Instantiate (this.SoundPlayer, pos, Quaternion.identity, this.transform);
            soundPlayer.GetComponent<SoundPlayer> ().PlaySound (src, volum, delay);
        }
	}
	/// <summary>
	/// Same as above, but it also sets the player's lifeTime before playing.
	/// </summary>
	private void PlaySnd (AudioClip src, Vector3 pos, float delay, float volum,float time)
	{
        if (Board.instance.isSoundPlay) {
            GameObject soundPlayer = Instantiate (this.SoundPlayer, pos, Quaternion.identity, this.transform);
            soundPlayer.GetComponent<SoundPlayer> ().lifeTime = time;
            soundPlayer.GetComponent<SoundPlayer> ().PlaySound (src, volum, delay);
        }
	}
	/// <summary>
	/// Reparenting keeps the block's world position, so the caller's tween brings it onto the cell.
	/// </summary>
	public void SetGridBlock (BlockGrid grid, Block blk)
	{
		grid.block = blk;
		blk.transform.parent = grid.transform;
	}
	/// <summary>
	/// The first merge of a chain plays only the value-up sound. Later merges add the combo clip at
	/// comboNum - 1, clamped to the last clip, so a fifth merge with three clips uses index 2, and
	/// an empty list plays nothing.
	/// </summary>
	void ComboUp(){
		comboNum ++;
		PlaySnd(Board.instance.blockValUp,this.transform.position,0f, Board.instance.sndVolume);
		if (comboNum > 1) {
			int idx = comboNum - 1;
			if (idx >= Board.instance.blockCombo.Count) {
				idx = Board.instance.blockCombo.Count - 1;
			}
			if (idx >= 0) {
				PlaySnd (Board.instance.blockCombo [idx], this.transform.position, 0.1f, Board.instance.sndVolume);
			}
		}
	}

	private void DoHelpOver(){

	}
	void ShowHelpFinger(int gidx){
		helpFinger.transform.position = blockGrids [gidx].transform.position + new Vector3(0.25f,-0.36f,0f);
		helpFinger.SetActive (true);
	}
	void HideHelpFinger(){
		helpFinger.SetActive (false);
	}
	/// <summary>
	/// Past the last scripted step, the end mask replaces the finger.
	/// </summary>
	void MoveToNextFingerPos(){
		curStepIdx ++;
		if (curStepIdx >= moveStepPos.Count) {
			showMaskPanel ();
		} else {
			ShowHelpFinger (moveStepPos[curStepIdx]);
		}
	}
	void showMaskPanel(){
		SetClickEnable (false);
		btnHelpPanel.SetActive (false);
		HideHelpFinger ();
		StartCoroutine (AreaMaskFadeIn (1f));
	}

	/// <summary>
	/// Fades the mask from clear to 80% black while btnToPlay grows from zero to its own scale. The
	/// final values are set after the loop because the last frame's fraction stays below 1.
	/// </summary>
	IEnumerator AreaMaskFadeIn(float time){
		float dt = 0f;
		areaMask.SetActive (true);
		SpriteRenderer sr = areaMask.GetComponent<SpriteRenderer> ();
		Color cf = new Color (0f, 0f, 0f, 0f);
		Color ct = new Color (0f, 0f, 0f, 0.8f);
		Vector3 st = btnToPlay.transform.localScale;
		Vector3 sf = Vector3.zero;
		float v = 0f;
		while (dt < time) {
			v = dt / time;
			sr.color = Color.Lerp (cf, ct, v);
			btnToPlay.transform.localScale = Vector3.Lerp (sf, st, v);
			dt += Time.deltaTime;
			yield return null;
		}
		sr.color = ct;
		btnToPlay.transform.localScale = st;
	}
}
