/*
 * Drives an energy meter drawn as a LineRenderer whose second point moves along x to
 * segPos[enegyNum]. AddEnegy raises the level, plays feedback, saves through Board, and animates
 * the line with the LineMove coroutine. When the bar is full and Board allows clicks, the callback
 * triggers Board.DelBlockByColor and refills the bar with any overflow. EnegySkillRelease fires
 * the same effect later if the bar stayed full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnegyBar : MonoBehaviour {
    /// <summary>
    /// Indexed by enegyNum from 0 to enegyMax, so it needs at least enegyMax + 1 entries.
    /// </summary>
    public List<float> segPos;
    [HideInInspector]
    public int enegyNum = 0;
    public int enegyMax = 4;
    public LineRenderer line;
    Animator ani;
    void Awake() {
        enegyNum = 0;
        ani = GetComponent<Animator>();
    }
    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

    }

    public void UpdateEnegy() {
        line.SetPosition(1, new Vector3(segPos[enegyNum], 0, 0));
    }

    public void Clear() {
        enegyNum = 0;
        line.SetPosition(1, Vector3.zero);
    }

    /// <summary>
    /// Example: at 3 of 4, AddEnegy(3) gives 6, so mm = 2 and the level is held at 4. After the
    /// animation, a full bar triggers DelBlockByColor and AddEnegyLate(2) sets the level to 2.
    /// </summary>
    public void AddEnegy(int n) {
        if (n>enegyMax) {
            n = enegyMax;
        }
        enegyNum += n;
        int mm = 0;
        if (enegyNum > enegyMax) {
            mm = enegyNum - enegyMax;
            enegyNum = enegyMax;
        }
        ani.SetTrigger("OnAdd");
        Board.instance.PlayEnegyUpSnd();
        Board.instance.SaveGameData();            
        // Cancels any running LineMove, so an interrupted animation's callback, including its
        // EnegyAddNum report, never runs.
        StopAllCoroutines();
        StartCoroutine(LineMove(segPos[enegyNum], 0.2f, () => {
            if (enegyNum == enegyMax && Board.instance.GetClickEnable()) {
                Board.instance.DelBlockByColor();
                if (mm > 0) {
                    AddEnegyLate(mm);
                }
            } else {
                UpdateEnegy();
            }
            Board.instance.EnegyAddNum(n);
        }));
    }

    /// <summary>
    /// Sets the level outright to the carried-over amount rather than adding to it.
    /// </summary>
    void AddEnegyLate(int n) {
        if (n > enegyMax) {
            n = enegyMax;
        }
        enegyNum = n;
        ani.SetTrigger("OnAdd");
        Board.instance.PlayEnegyUpSnd();
        Board.instance.SaveGameData();
        StopAllCoroutines();
        StartCoroutine(LineMove(segPos[enegyNum], 0.2f, () => {
            UpdateEnegy();
        }));
    }

    public bool EnegySkillRelease() {
        if (enegyNum<enegyMax) {
            return false;
        }
        Board.instance.DelBlockByColor();
        return true;
    }

    /// <summary>
    /// Each frame lerps from the current x toward tx by dur/time, so the motion eases. The loop can
    /// stop short of tx, which is why callbacks snap the line with UpdateEnegy.
    /// </summary>
    IEnumerator LineMove(float tx,float time,Action callback) {
        float dur = 0;
        float curPos = 0;
        while (dur< time) {
            curPos = line.GetPosition(1).x;
            
            curPos = Mathf.Lerp(curPos, tx, dur / time);
            line.SetPosition(1, new Vector3(curPos, 0, 0));
            dur += Time.deltaTime;
            yield return null;
        }
        callback();
    }
}
