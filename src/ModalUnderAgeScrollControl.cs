/*
 * A drag-and-snap picker whose 201 entries are clones of a template under ParentAnch, labelled
 * with ages. centarElement is set only through the static setters, and SelectedYear parses its
 * "YearNumberText"; other code reaches it through the static _control, which each instance sets to
 * itself in Awake. Once a drag slows, SnapElementOnCenter is added to the updater delegate that
 * Update calls, and it moves ParentAnch until the centre entry sits level with CentarAnch. The
 * arrow buttons instead move ParentAnch in fixed steps over several frames and then start the same
 * snapping.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModalUnderAgeScrollControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private delegate void Updater();
    private Updater updater;

    public ScrollRect scrollView;
    public GameObject ItemTamplateYear;
    public RectTransform ParentAnch;
    public RectTransform UpAnch;
    public RectTransform CentarAnch;
    public RectTransform DownAnch;
    public GameObject ArrowUpButton;
    public GameObject ArrowDownButton;

    private static GameObject upElement;
    private static GameObject centarElement;
    private static GameObject downElement;

    private Vector3 newPosSnap = Vector3.zero;
    private float topSnapAreaLimit;
    private float bottomSnapAreaLimit;
    /// <summary>
    /// Half-height of the world-space band around CentarAnch in which the centre entry counts as
    /// snapped. Start turns it into the two limits.
    /// </summary>
    private float snapAreaWidth = 0.05f;
    private float posDiffSnap;
    private float centarOffset = 1f;

    private int indexElement;
    private bool scrollMoving;
    private bool moveUP;
    private bool moveDOWN;
    private int numOfPoint;
    private bool subscribeOnSnapMethod = false;
    private float accumulateToUnsubscribeUpdater = 0;
    public static ModalUnderAgeScrollControl _control = null;
    string ageNum = string.Empty;
    Vector3 newAgeNumPos;
    Vector3 newAgeNumScale;
    public static GameObject SetUPElement
    {
        set { upElement = value; }
    }
    public static GameObject SetCENTARElement
    {
        set { centarElement = value; }
    }

    public static GameObject SetDOWNElement
    {
        set { downElement = value; }
    }
    /// <summary>
    /// Returns 0 when no centre entry is set or its text does not parse, as with "--".
    /// </summary>
    public int SelectedYear()
    {
        int year = 0;
        string yearText = "0";
        if (centarElement != null) yearText = centarElement.gameObject.transform.Find("YearNumberText").gameObject.GetComponent<Text>().text;

        bool isSuccessful = Int32.TryParse(yearText, out year);
        if (!isSuccessful)
        {
            year = 0;
        }

        return year;
    }

    private void Empty()
    {

    }
    void Awake()
    {
        _control = this;
    }

    // Use this for initialization
    void Start()
    {
        scrollView.verticalNormalizedPosition = 0.5F;
        MakeMoreYears();
        // The template is needed only for cloning in MakeMoreYears.
        Destroy(ItemTamplateYear);
        updater += Empty;
        // Taken once here in world space, so the limits keep their Start values.
        bottomSnapAreaLimit = CentarAnch.gameObject.transform.position.y - snapAreaWidth;
        topSnapAreaLimit = CentarAnch.gameObject.transform.position.y + snapAreaWidth;

    }

    void SnapElementOnCenter()
    {
        if (centarElement != null)
        {
            posDiffSnap = CentarAnch.gameObject.transform.position.y - centarElement.transform.position.y;
            newPosSnap = ParentAnch.gameObject.transform.position;
            // Moves by five times the remaining gap per second, so the step shrinks as the entry
            // nears the anchor.
            newPosSnap.y += posDiffSnap * 5f * Time.deltaTime;
            ParentAnch.gameObject.transform.position = newPosSnap;
            if (centarElement.transform.position.y < topSnapAreaLimit)
            {
                if (centarElement.transform.position.y > bottomSnapAreaLimit)
                {
                    // Time inside the band adds up and is not reset when the entry leaves it.
                    // After 0.3 seconds in total, the snapping removes itself.
                    accumulateToUnsubscribeUpdater += Time.deltaTime;
                    if (accumulateToUnsubscribeUpdater >= 0.3f)
                    {
                        accumulateToUnsubscribeUpdater = 0;
                        updater -= SnapElementOnCenter;
                    }
                }
            }
        }
    }


    void Update()
    {
        updater();

        if (subscribeOnSnapMethod)
        {
            // Snapping begins once a drag has slowed to 20 or less vertical speed, either way.
            if (Mathf.Abs(scrollView.velocity.y) <= 20)
            {
                // Removing before adding keeps exactly one SnapElementOnCenter in updater.
                updater -= SnapElementOnCenter;
                updater += SnapElementOnCenter;
                subscribeOnSnapMethod = false;
            }
        }
        // Arrow visibility follows the list's local y. At 180 or below only the down arrow shows,
        // at 20100 or above only the up arrow shows, and in between both show.
        if (ParentAnch.transform.localPosition.y <= 180)
        {
            ArrowUpButton.SetActive(false);
            ArrowDownButton.SetActive(true);
        }
        if (ParentAnch.transform.localPosition.y >= 20100)
        {
            ArrowUpButton.SetActive(true);
            ArrowDownButton.SetActive(false);
        }
        if (ParentAnch.transform.localPosition.y < 20100 && ParentAnch.transform.localPosition.y > 180)
        {
            ArrowUpButton.SetActive(true);
            ArrowDownButton.SetActive(true);
        }
        if (moveUP)
        {
            // Steps run for numOfPoint 0 through 10, eleven in all: up moves -12 each for -132 in
            // total, and down moves +13 each for +143. The last step clears the flag and starts
            // snapping before it moves.
            if (numOfPoint <= 10)
            {
                if (numOfPoint == 10)
                {
                    moveUP = false;
                    updater -= SnapElementOnCenter;
                    updater += SnapElementOnCenter;
                    subscribeOnSnapMethod = false;
                }
                ParentAnch.transform.localPosition -= new Vector3(0f, 12, 0f);
                numOfPoint += 1;
            }
        }
        if (moveDOWN)
        {
            if (numOfPoint <= 10)
            {
                if (numOfPoint == 10)
                {
                    moveDOWN = false;
                    updater -= SnapElementOnCenter;
                    updater += SnapElementOnCenter;
                    subscribeOnSnapMethod = false;
                }
                ParentAnch.transform.localPosition += new Vector3(0f, 13f, 0f);
                numOfPoint += 1;
            }

        }
    }

    public void OnClickArrowUP()
    {
        moveUP = true;
        numOfPoint = 0;
    }
    public void OnClickArrowDOWN()
    {
        moveDOWN = true;
        numOfPoint = 0;
    }


    private void MakeMoreYears()
    {

        ItemTamplateYear.transform.Find("YearNumberText").GetComponent<Text>().text = "--";
        // Labels: i of 0 and -100 show "--", negative i shows 100 + i, and positive i shows
        // itself. Example: i = -87 shows "13", i = -1 shows "99", and i = 100 shows "100".
        for (int i = -100; i <= 100; i++)
        {
            GameObject itemTemplateYearTemp = Instantiate(ItemTamplateYear);
            itemTemplateYearTemp.name = "item_" + i;
            itemTemplateYearTemp.transform.parent = ParentAnch.transform;
            newAgeNumPos = itemTemplateYearTemp.transform.position;
            newAgeNumScale = new Vector3(0.75f, 0.75f, 0.75f);
            if (i == 0 || i == -100)
            {
                ageNum = "--";
            }
            else if (i < 0)
            {
                ageNum = (100 + i).ToString();
            }
            else
            {
                ageNum = i.ToString();
            }
            itemTemplateYearTemp.transform.Find("YearNumberText").GetComponent<Text>().text = ageNum;
            itemTemplateYearTemp.transform.localScale = newAgeNumScale;
            itemTemplateYearTemp.transform.localPosition = newAgeNumPos;
        }

    }

    /// <summary>
    /// Stops any snapping in progress and sets the flag that Update checks to start it again. The
    /// stored up and down entries are cleared.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {

        subscribeOnSnapMethod = true;
        updater -= SnapElementOnCenter;
        upElement = null;
        downElement = null;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }


    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
