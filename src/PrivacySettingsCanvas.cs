/*
 * Shows or hides a privacy settings button depending on whether the PSDK consent service says the
 * option should be offered. It rechecks once when the PSDK reports ready and opens the privacy
 * settings on click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TabTale.Plugins.PSDK;

using UnityEngine.UI;

public class PrivacySettingsCanvas : MonoBehaviour
{
    Button _privacySettingsButton;

    void Start()
    {
        Debug.Log("PrivacySettingsCanvas:: Start");
        
        // GetComponentsInChildren skips inactive objects by default, so the button must be active
        // at Start to be found; if several buttons share the name, the last one wins.
        Button [] children = GetComponentsInChildren< Button >();
        foreach (Button btn in children)
        {
            if (btn.name == "PrivacySettingsButton")
            {
                _privacySettingsButton = btn;
            }
        }

        // The button is hidden while the PSDK manager or its consent service is unavailable; the
        // ready event below can show it later.
        if (PSDKMgr.Instance != null && PSDKMgr.Instance.GetConsentService() != null)
        {
            if (!PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption())
            {
                HidePrivacySettingsButton();
            }
        }
        else
        {
            HidePrivacySettingsButton();
        }
        
        PsdkSingleton< PsdkEventSystem >.Instance.onPsdkReady += OnPsdkReady;
    }
	
    void OnDestroy()
    {
        PsdkSingleton< PsdkEventSystem >.Instance.onPsdkReady -= OnPsdkReady;
    }

    void ShowPrivacySettingsButton()
    {
        Debug.Log("PrivacySettingsCanvas: ShowPrivacySettingsButton");

        // Checks the consent service again and only logs an error if it now says the option should
        // not be offered.
        if (PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption())
        {
            _privacySettingsButton.gameObject.SetActive(true);
            _privacySettingsButton.interactable = true;
        }
        else
        {
            Debug.LogError("PrivacySettingsCanvas: ShowPrivacySettingsButton: ShouldShowPrivacyPolicyOption is false");
        }
    }
    
    void HidePrivacySettingsButton()
    {
        Debug.Log("PrivacySettingsCanvas: HidePrivacySettingsButton");

        _privacySettingsButton.interactable = false;
        _privacySettingsButton.gameObject.SetActive(false);
    }

    void OnPsdkReady()
    {
        Debug.Log("PrivacySettingsCanvas:: OnPsdkReady");

        // Unsubscribes on the first call, so the ready check runs only once.
        PsdkSingleton< PsdkEventSystem >.Instance.onPsdkReady -= OnPsdkReady;
        if (!PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption())
        {
            Debug.Log("PrivacySettingsCanvas:: OnPsdkReady: Removing button");
            HidePrivacySettingsButton();
        }
        else
        {
            Debug.Log("PrivacySettingsCanvas:: OnPsdkReady: Adding button");
            ShowPrivacySettingsButton();
        }
    }
    
    /// <summary>
    /// Public click handler; it opens the consent service's privacy settings.
    /// </summary>
    public void OnClickPrivacySettings()
    {

        Debug.Log("PrivacySettingsCanvas:: OnClickPrivacySettings");
        
        PSDKMgr.Instance.GetConsentService().ShowPrivacySettings();

    }
}
