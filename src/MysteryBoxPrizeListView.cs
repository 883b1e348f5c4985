/*
 * Fills the popup's text when the prize-list signal arrives. The listener is added in Awake and
 * removed in OnDestroy, so only a dispatch made while this view exists shows. The signal's string
 * is the id looked up in the reward config.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine.UI;

/// <summary>
/// The prizes a mystery box may give: one line for each reward of its prize list; close closes.
/// </summary>
public class MysteryBoxPrizeListView : BaseModalView
{
    [Inject]
    public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }

    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }

    public Text prizes;

    protected override void Awake()
    {
        base.Awake();
        modalMysteryBoxPrizeListStarted.AddListener(OnPrizeListStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        modalMysteryBoxPrizeListStarted.RemoveListener(OnPrizeListStarted);
    }

    private void OnPrizeListStarted(string prizeListId)
    {
        // Each reward becomes one line of key, " x" and value, joined by newlines; rewards (coins,
        // 50) and (gem, 2) read "coins x50" above "gem x2".
        List<string> lines = rewardItemConfigModel.GetItemById(prizeListId).rewards.ConvertAll(reward => reward.key + " x" + reward.value);
        prizes.text = string.Join("\n", lines);
    }

    public void OnClickHandlerClose()
    {
        GetComponent<AppModalView>().Close();
    }
}
