using UnityEngine;
using TabTale;

/// <summary>
/// Opens the social prompt when the level reported by ShowPromptPanel matches one of five
/// configured levels, and keeps the level last reported to it.
/// </summary>
public class PromptManager : GameView
{
    [Inject]
    public ShowPromptPanel showPromptPanel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }

    public static int GetPromptLevelIndex { get; set; }

    protected override void OnDisable()
    {
        base.OnDisable();
        showPromptPanel.RemoveListener(OpenPromptPanel);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        showPromptPanel.AddListener(OpenPromptPanel);
    }

    /// <summary>
    /// Only while social features are allowed; the prompt shows the rewards as received once the
    /// FbConnect item is owned.
    /// </summary>
    private void OpenPromptPanel(int value)
    {
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
        {
            GetPromptLevelIndex = value;

            for (int i = 1; i <= 5; i++)
            {
                if (value == generalParametersConfigModel.GetInt("FBPanelSpawnPoint_" + i))
                {
                    modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
                    promptModalStarted.Dispatch(true, inventoryStateModel.HasItem("FbConnect"));
                    return;
                }
            }
        }
    }
}
