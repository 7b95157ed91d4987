/*
 * Holds the gem count and the dlgIAP dialog for the scene. It registers itself as a static
 * instance, and only the first one to wake is kept. AddGems and SubGem change the count, refresh
 * the gem panel's width and save through Board.instance.SaveGameData. A failed SubGem opens the
 * dialog instead.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameController : MonoBehaviour {
    public static GameController instance = null;
    public GameObject dlgIAP;
    public Text gemsNumText;
    public RectTransform gemPanel;
    public int gemsNum = 5;

    void Awake() {
        if (instance == null) {
            instance = this;
        }
    }

    void Start() {
        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void ShowIAPDlg() {
        dlgIAP.SetActive(true);
    }

    public void HideIAPDlg() {
        // The dialog is turned off after 0.3 seconds rather than at once.
        Invoke("OnHideIAPDlg",0.3f);
    }

    void OnHideIAPDlg() {
        dlgIAP.SetActive(false);
    }

    public void RequestGem(string kind) {
        
    }

    public void UpdateGemNum() {
        gemsNumText.text = gemsNum + "";
        int cLen = gemsNumText.text.Length;
        // The panel widens 30 units per digit; for example, 1234 gems gives 208 + 4 * 30 = 328.
        gemPanel.sizeDelta = new Vector2((208 + cLen * 30), 0);
    }

    public void AddGems(int v) {
        gemsNum += v;
        // The total is capped at 500,000,000.
        if (gemsNum > 500000000) {
            gemsNum = 500000000;
        }
        UpdateGemNum();
        Board.instance.SaveGameData();
    }

    public bool SubGem(int v = 1) {
        // Example: with 5 gems, SubGem(1) leaves 4 and returns true; with 0 gems it shows the
        // dialog and returns false without changing the count.
        if (gemsNum - v >= 0) {
            gemsNum -= v;
            UpdateGemNum();
            Board.instance.SaveGameData();
            return true;
        } else {
            ShowIAPDlg();
        }
        return false;
    }
}
