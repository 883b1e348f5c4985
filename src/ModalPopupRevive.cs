using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// The revive screen, offered after a catch, a time-out or an unmet objective. It counts down the
/// seconds to decide: watching the ad revives with more time, declining or the countdown's end
/// fails the level. Either way it closes.
/// </summary>
public class ModalPopupRevive : GameView
{
    public enum ReasonForRevive
    {
        CAUGHT,
        LEVEL_TIME_OUT,
        OBJECTIVE_FAILED,
        UNDEFINED
    }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }

    [Inject]
    public ReviveFailed reviveFailed { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

    public Text reasonText;
    public Text countdownText;

    private ReasonForRevive reason;
    private float timeLeft;

    /// <summary>
    /// Shows why the level ended and starts the countdown.
    /// </summary>
    public void Show(ReasonForRevive reason, float seconds)
    {
        this.reason = reason;
        timeLeft = seconds;
        switch (reason)
        {
            case ReasonForRevive.CAUGHT:
                reasonText.text = "Busted!";
                break;
            case ReasonForRevive.LEVEL_TIME_OUT:
                reasonText.text = "Time out!";
                break;
            default:
                reasonText.text = "Level Failed!";
                break;
        }
        countdownText.text = Mathf.CeilToInt(timeLeft).ToString();
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        countdownText.text = Mathf.CeilToInt(Mathf.Max(timeLeft, 0f)).ToString();
        if (timeLeft <= 0f)
        {
            OnClickHandlerDecline();
        }
    }

    /// <summary>
    /// The countdown waits while the rewarded ad is shown; only an ad watched to its end revives.
    /// </summary>
    public void OnClickHandlerWatchAd()
    {
        enabled = false;
        rewardedAdResultSignal.AddOnce(OnRewardedAdResult);
        requestRewardedAdsSignal.Dispatch(null);
    }

    private void OnRewardedAdResult(bool watched, GameElementData reward)
    {
        enabled = true;
        if (watched)
        {
            reviveSuccess.Dispatch(generalParameterConfigModel.GetInt("additionalTimeRevive", 0));
            GetComponent<AppModalView>().Close();
        }
    }

    public void OnClickHandlerDecline()
    {
        reviveFailed.Dispatch(reason);
        GetComponent<AppModalView>().Close();
    }
}
