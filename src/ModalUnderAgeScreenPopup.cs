/*
 * Shows the age prompt until both PlayerPrefs keys exist. The OK button reads the picker's number
 * as an age, allows the social network from 13 up, stores the answer and hides the prompt.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalUnderAgeScreenPopup : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        if (!PlayerPrefs.HasKey("isAgePromptAnswered") || !PlayerPrefs.HasKey("isSocialNetworkAllowed"))
        {
            gameObject.SetActive(true);
            LevelLoader.Loader.analytics.ParentalGateStartEvent();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Also records a birth year as the current year minus the age, whatever the result. For
    /// example, 20 gives the current year minus 20.
    /// </summary>
    private bool IsPlayerOldEnough(int numOfYears)
    {
        bool isPlayerOldEnough = false;
        if (numOfYears >= 13)
        {
            isPlayerOldEnough = true;
        }
        LevelLoader.Loader.audience.SetBirthYear(DateTime.Now.Year - numOfYears);
        return isPlayerOldEnough;
    }



    public void OnClickAgeOkButton()
    {
        int selectedYear = ModalUnderAgeScrollControl._control.SelectedYear();
        // 0 means the centre label is "--", unparsable or missing. The prompt then stays open and
        // nothing is stored.
        if (selectedYear == 0) return;

        if (IsPlayerOldEnough(selectedYear))
        {
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            LevelLoader.Loader.RunSocialService();
        }
        else
        {
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 0);
        }
        PlayerPrefs.SetInt("isAgePromptAnswered", 1);
        LevelLoader.Loader.analytics.ParentalGateCompleteEvent(selectedYear);
        gameObject.SetActive(false);
    }
}
