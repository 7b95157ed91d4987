/*
 * Toggles the badge when the score crosses the board's exchange threshold. Init sets the badge
 * silently, and UpdateBadge plays an in or out sound on each change.
 */
using UnityEngine;

public class BadgeExchg : MonoBehaviour {
    public GameObject badge;
    bool isShow;

    public void Init(int score) {
        isShow = score >= Board.instance.AdjoinBlkExchgScore;
        badge.SetActive(isShow);
    }

    public void UpdateBadge(int score) {
        bool show = score >= Board.instance.AdjoinBlkExchgScore;
        // An unchanged state returns early, so the sound never repeats.
        if (show == isShow) {
            return;
        }
        isShow = show;
        badge.SetActive(show);
        if (show) {
            Board.instance.OnBadgeExchgBtnPlaySndIn();
        } else {
            Board.instance.OnBadgeExchgBtnPlaySndOut();
        }
    }
}
