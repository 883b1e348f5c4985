using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// A costume's tile in the character selection's list; tapping it brings it to the centre.
/// </summary>
public class ItemCharacter : View
{
    public ItemConfigData itemData;
    public string groupID;
    public GameObject silhouetteHolder;
    public GameObject imageHolder;
    public Button charachterButton;
    public GameObject spotLight;
    public GameObject checkmark;

    [Inject]
    public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set; }

    public void OnClickHandlerCharacter()
    {
        characterSelectionNewElementInCenter.Dispatch(groupID);
    }
}
