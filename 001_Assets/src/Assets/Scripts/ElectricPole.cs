/*
 * Runs a four-stage charge that lights one pole per secPerPole seconds and then lets the player
 * drag from the pole to pick a board grid. The charge count lives in Board.instance.curPolesSec,
 * so OnTimeAdd, SetActivePole and the Update input handler all read and reset that shared value.
 * Once all four poles are lit, isActive lets Update accept input. A press on a collider tagged
 * ElectricPole shows pooled SelBlock markers. Releasing over one of them calls its DelLinkBlk,
 * restarts the charge from zero and resets every EmitToTarget beam.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElectricPole : MonoBehaviour {
    public GameObject SelBoard;
    public GameObject Focus;
    public GameObject PreSelBlock;
    /// <summary>
    /// True from a press on the pole until HideMe runs 0.1 s after the release; while true, Focus
    /// follows the pointer.
    /// </summary>
    private bool isPress;
    /// <summary>
    /// Pool of markers reused across presses; it only grows, and hidden markers are re-shown rather
    /// than recreated.
    /// </summary>
    List<SelBlock> selBlks;
    public List<GameObject> souls;

    public GameObject EventSystem;
    public GameObject ObjSoundPlayer;
    public AudioSource PlasmaLines;

    [Tooltip("4个电极充电所需的时间 秒")]
    public int SecForPoles = 800;
    public List<GameObject> Poles;
    /// <summary>
    /// Gates Update; only set when the charge reaches four poles, and cleared whenever it drops
    /// below.
    /// </summary>
    private bool isActive;
    private int secPerPole;
    public List<EmitToTarget> emitToTargets;
    public List<Text> TextPoles;
    void Awake() {
        isPress = false;
        isActive = false;
        // With the default 800 this gives 200 seconds per pole; integer division drops any
        // remainder.
        secPerPole = SecForPoles / 4;
        selBlks = new List<SelBlock>();
    }
    // Use this for initialization
    void Start () {
        SelBoard.SetActive(false);
        Focus.SetActive(false);
        souls.ForEach((GameObject item) => {
            item.SetActive(false);
        });
    }
	
	// Update is called once per frame
	void Update () {
        if (!isActive) {
            return;
        }
        // The press is only accepted while the board takes clicks and the pause button is showing;
        // the release check below is not gated, so a drag already started always finishes.
        if (Board.instance.canClick && !Board.instance.gamePauseImm && Board.instance.btnPause.activeSelf) {
            if (Input.GetMouseButtonDown(0)) {//按下
                Vector2 clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Collider2D[] cls = new Collider2D[3];
                // Up to three colliders under the pointer are checked, and any of them may carry
                // the tag.
                Physics2D.OverlapPointNonAlloc(clickPos, cls);
                for (int i = 0; i < cls.Length; i++) {
                    if (cls[i] != null) {
                        if (cls[i].gameObject.tag == "ElectricPole") {
                            SelBoard.SetActive(true);
                            ShowBlkCanAtt(true);
                            isPress = true;
                            break;
                        }
                    }
                }
            }
        }
        
        if (isPress && Input.GetMouseButtonUp(0)) {
            Vector2 clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D[] cls = new Collider2D[3];
            Physics2D.OverlapPointNonAlloc(clickPos, cls);
            for (int i = 0; i < cls.Length; i++) {
                if (cls[i] != null) {
                    if (cls[i].gameObject.tag == "SelBlock") {
                        // The shared counter is reset before SetActivePole, which turns every pole
                        // off, clears isActive and starts the one-second charge again.
                        Board.instance.curPolesSec = 0;
                        SetActivePole(Board.instance.curPolesSec);
                        cls[i].gameObject.GetComponent<SelBlock>().DelLinkBlk();
                        emitToTargets.ForEach((EmitToTarget item)=> {
                            item.Init();
                        });
                        break;
                    }
                }
            }
            // Runs on every release after a press, whether or not a SelBlock was hit.
            Invoke("HideMe", 0.1f);
        }


        if (isPress) {
            Vector2 clickPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Focus.transform.position = new Vector3(clickPos.x, clickPos.y, Focus.transform.position.z);
        }
    }

    void HideMe() {
        SelBoard.SetActive(false);
        ShowBlkCanAtt(false);
        Focus.transform.localPosition = Vector3.zero;
        isPress = false;
    }

    void ShowBlkCanAtt(bool isshow) {
        if (isshow) {
            // Turning off the EventSystem keeps UI elements from taking the drag while targets are
            // shown.
            EventSystem.SetActive(false);
            Focus.SetActive(true);
            if (Board.instance.isSoundPlay) {
                PlasmaLines.enabled = true;
            }
            souls.ForEach((GameObject item) => {
                item.SetActive(true);
            });
            Board.instance.SetFocusOnGrid(null);
            List<BlockGrid> grids = Board.instance.GetGridsExceptMaxVal();
            // Pool slots are reused by index; for example, five grids with three pooled markers
            // reuse three and instantiate two. Only new markers take PreSelBlock's z.
            for (int i = 0; i < grids.Count; i++) {
                if (i < selBlks.Count) {
                    selBlks[i].gameObject.SetActive(true);
                    selBlks[i].Init(grids[i].transform.position, grids[i]);
                } else {
                    GameObject obj = Instantiate(PreSelBlock, this.transform);
                    SelBlock seltemp = obj.GetComponent<SelBlock>();
                    seltemp.Init(new Vector3(grids[i].transform.position.x, grids[i].transform.position.y, PreSelBlock.transform.position.z), grids[i]);
                    selBlks.Add(seltemp);
                }
            }
        } else {
            EventSystem.SetActive(true);
            Focus.SetActive(false);
            PlasmaLines.enabled = false;
            souls.ForEach((GameObject item) => {
                item.SetActive(false);
            });
            foreach (var item in selBlks) {
                item.HideMe();
            }
        }
    }

    private void PlaySnd(AudioClip src,Vector3 pos,float delay) {
        if (Board.instance.isSoundPlay) {
            GameObject obj = Instantiate(ObjSoundPlayer, pos, Quaternion.identity, this.transform);
            obj.GetComponent<SoundPlayer>().PlaySound(src, Board.instance.sndVolume, delay);
        }
    }

    public void SetActivePole(int sec) {
        // Example: sec 450 with secPerPole 200 gives lel 2, so poles 0 and 1 are lit, and the
        // label at index 2 shows 200 - 450 % 200 = 150 seconds left.
        int lel = sec / secPerPole;
        for (int i = 0; i < Poles.Count; i++) {
            if (i < lel) {
                Poles[i].SetActive(true);
            } else {
                Poles[i].SetActive(false);
            }
        }
        // Cancelled first so repeated calls never stack more than one one-second timer.
        CancelInvoke("OnTimeAdd");
        if (lel >= 4) {
            isActive = true;
        } else {
            isActive = false;
            InvokeRepeating("OnTimeAdd", 0.0f, 1.0f);
        }

        for (int i = 0; i < TextPoles.Count; i++) {
            TextPoles[i].gameObject.SetActive(false);
        }
        // At four poles lel is 4, and no label is shown unless TextPoles holds more than four
        // entries.
        if (lel < TextPoles.Count) {
            TextPoles[lel].gameObject.SetActive(true);
            TextPoles[lel].text = (secPerPole - sec % secPerPole).ToString();
        }        
    }

    public void StartPoleTime() {
        // Resumes charging from the stored count and does nothing more once the count reaches
        // SecForPoles.
        if (Board.instance.curPolesSec < SecForPoles) {
            InvokeRepeating("OnTimeAdd", 0.0f, 1.0f);
        } else {
            CancelInvoke("OnTimeAdd");
        }
    }

    void OnTimeAdd() {
        Board.instance.curPolesSec++;
        // Example: when the count goes from 799 to 800 with secPerPole 200, lel becomes 4, all
        // four poles light and the timer stops itself.
        int lel = Board.instance.curPolesSec / secPerPole;
        for (int i = 0; i < Poles.Count; i++) {
            if (i < lel) {
                if (!Poles[i].activeSelf) {
                    Poles[i].SetActive(true);
                }
            } else {
                Poles[i].SetActive(false);
            }
        }
        
        if (lel >= 4) {
            isActive = true;
            CancelInvoke("OnTimeAdd");
        } else {
            isActive = false;
        }

        for (int i = 0; i < TextPoles.Count; i++) {
            TextPoles[i].gameObject.SetActive(false);
        }
        if (lel < TextPoles.Count) {
            TextPoles[lel].gameObject.SetActive(true);
            TextPoles[lel].text = (secPerPole - Board.instance.curPolesSec % secPerPole).ToString();
        }
    }

    public void StopPoleTime() {
        // SetActivePole(0) starts the timer, so it is cancelled right after. The shared counter on
        // Board is left unchanged.
        SetActivePole(0);
        CancelInvoke("OnTimeAdd");
    }

    public void FullPoleTime() {
        // With the default values this lights all four poles and sets isActive; the timer is then
        // stopped.
        SetActivePole(SecForPoles);
        CancelInvoke("OnTimeAdd");
    }
}
