/*
 * Tracks a stock of removal charges that refill over time, shown on a button as a count, a gems
 * icon or a countdown. While the stock is below delCountMax, a once-per-second repeating invoke of
 * UpdateAdInfo advances delCurSec and adds a charge each time it reaches delSecMax. Init restores
 * saved values and starts or stops that timer, SubDelCount spends a charge and restarts it, and
 * AddDelCount and DoAddDelCount add a charge and stop it at the cap. Changes to the stock are
 * persisted through Board.instance.SaveGameData.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnRandDel : MonoBehaviour {
    public GameObject gemsIcon;
    public Text curCount;
    public Text btnText;
    public int delCurSec;
    /// <summary>
    /// Number of one-second ticks per recharge: the default 1800 gives a 30:00 countdown.
    /// </summary>
    public int delSecMax = 1800;

    public int delCounts;
    public int delCountMax = 5;
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Runs once a second while the timer is active. Below the cap, curCount is shown only when
    /// charges exist and the gems icon only when none do.
    /// </summary>
    void UpdateAdInfo() {
        delCurSec++;
        if (delCurSec>=delSecMax) {
            delCurSec = 0;
            AddDelCount();
        }
        if (delCounts<delCountMax) {
            curCount.text = delCounts.ToString();
            curCount.gameObject.SetActive(delCounts > 0);
            gemsIcon.SetActive(delCounts == 0);
            // Remaining time, e.g. delCurSec 1750 gives tSec 50 and the button reads "00:50"; at
            // delCurSec 0 it reads "30:00".
            int tSec = delSecMax - delCurSec;
            System.TimeSpan curTime = new System.TimeSpan(0, tSec / 60, tSec % 60);
            btnText.text = string.Format("{0:D2}:{1:D2}", curTime.Minutes, curTime.Seconds);
        } else {
            curCount.text = delCounts.ToString();
            btnText.text = "Remove 3-5";
            curCount.gameObject.SetActive(true);
            gemsIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Restores a saved count and elapsed seconds. The two lower branches leave curCount.text and
    /// the countdown to the first UpdateAdInfo tick, which runs with no delay and itself advances
    /// delCurSec by one.
    /// </summary>
    public void Init(int count,int sec) {
        delCounts = count;
        delCurSec = sec;
        if (delCounts==0) {
            curCount.gameObject.SetActive(false);
            gemsIcon.SetActive(true);
            // Without this check a second InvokeRepeating would add another schedule and the
            // countdown would tick twice per second.
            if (!IsInvoking("UpdateAdInfo")) {
                InvokeRepeating("UpdateAdInfo",0.0f,1.0f);
            }
        } else if (delCounts<delCountMax) {
            curCount.gameObject.SetActive(true);
            gemsIcon.SetActive(false);
            if (!IsInvoking("UpdateAdInfo")) {
                InvokeRepeating("UpdateAdInfo", 0.0f, 1.0f);
            }
        } else {
            curCount.text = delCounts.ToString();
            btnText.text = "Remove 3-5";
            curCount.gameObject.SetActive(true);
            gemsIcon.SetActive(false);
            if (IsInvoking("UpdateAdInfo")) {
                CancelInvoke("UpdateAdInfo");
            }
        }
    }

    /// <summary>
    /// Reached only from the timer. Clamps at delCountMax and stops the timer there, so no charges
    /// pile up beyond the cap.
    /// </summary>
    void AddDelCount() {
        delCounts++;
        if (delCounts>=delCountMax) {
            delCounts = delCountMax;
            if (IsInvoking("UpdateAdInfo")) {
                CancelInvoke("UpdateAdInfo");
            }
        }
        Board.instance.SaveGameData();
    }

    /// <summary>
    /// delCurSec is not reset, so a countdown already in progress carries on.
    /// </summary>
    public void SubDelCount() {
        if(delCounts > 0) {
            delCounts--;
            if (!IsInvoking("UpdateAdInfo")) {
                InvokeRepeating("UpdateAdInfo", 0.0f, 1.0f);
            }
        }
    }

    public bool CanSub() {
        if (delCounts>0) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Grants a charge directly and restarts the countdown from the full delSecMax, refreshing the
    /// display at once instead of waiting for a tick.
    /// </summary>
    public void DoAddDelCount() {
        delCurSec = 0;
        delCounts++;
        Board.instance.SaveGameData();
        if (delCounts < delCountMax) {
            curCount.text = delCounts.ToString();
            curCount.gameObject.SetActive(true);
            gemsIcon.SetActive(false);
            int tSec = delSecMax - delCurSec;
            System.TimeSpan curTime = new System.TimeSpan(0, tSec / 60, tSec % 60);
            btnText.text = string.Format("{0:D2}:{1:D2}", curTime.Minutes, curTime.Seconds);
        } else {
            curCount.text = delCounts.ToString();
            btnText.text = "Remove 3-5";
            curCount.gameObject.SetActive(true);
            gemsIcon.SetActive(false);
        }
        if (delCounts >= delCountMax) {
            if (IsInvoking("UpdateAdInfo")) {
                CancelInvoke("UpdateAdInfo");
            }
        }
    }
}
