/*
 * Holds Inspector-assigned UI references for a reward display: currency amounts, token image and
 * count, and unlock item image and text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotConnectedPart : MonoBehaviour {
    public Text rewardSoftCurrencyNumberText;
    public Text rewardHardCurrencyNumberText;
    public GameObject rewardTokenImgHolder;
    public Text rewardTokenNumberText;
    public GameObject rewardUnlockItemImageHolder;
    public Text rewardUnlockItemText;
}
