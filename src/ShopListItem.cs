/*
 * Holds the references for one shop entry: the item and group configs it shows, plus
 * Inspector-assigned UI for texts, price, buy, connect and claimed buttons, pack contents,
 * markers, upgrade stars and a shake animator. It contains no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections.Generic;

public class ShopListItem : MonoBehaviour
{
    /// <summary>
    /// Public but hidden from the Inspector; this class never assigns it, so other code must.
    /// </summary>
    [HideInInspector]
    public ItemConfigData itemConfigData;

    [HideInInspector]
    public ItemGroupConfigData itemGroupConfigData;

    public GameObject callToActionMark;
    public Text title;
    public Text description;
    public GameObject imageHolder;
    public Text  priceLabel;    
    public Text priceLabelAdditional;
    public Image priceIconHolder;
    public Button  buyButton;
    public Button  FbConnectButton;
    public Button  claimedButton;
    public Text  quantityLabel;
    public Text statusLabel;
    public GameObject onCheckmark;
    public Text freeText;    
    public GameObject packPart;
    public List<GameObject> packImageHolders;
    public List<Text> packQuantityTexts;    
    
    [HideInInspector]
    public List<int> packQuantity;
    public Image marker;
    public Text markerText;
    public Image markerPopular;
    public Image markerBest;
    public Text priceLabelPrefix;
    public Text notAvailableLabel;
    public Image buyButtonImage;
    public Image doubleMark;
    public GameObject[] emptyUpgradeStars;
    public GameObject[] fullUpgradeStars;
    public Animator shakeAnimator;
    public Button showPrizesButton;
}
