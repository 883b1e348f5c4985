/*
 * Sizes a tutorial balloon and its text height from the text's character count.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class TutorialBaloon : MonoBehaviour
{
    public Text baloonText;

    private float verticalOffset = 120;
    private float minHeight = 210;

    public void CalculateAndSetHeight()
    {
        int textSize = baloonText.text.Length;

        RectTransform thisRect = gameObject.GetComponent<RectTransform>();
        float h = thisRect.rect.height;

        // Integer division steps the height by 120 per full 19 characters, with a 210 floor: 45
        // characters give 2 × 120 = 240, while 30 give 120, which is raised to 210.
        float height = (textSize / 19) * verticalOffset;

        if (height < minHeight)
        {
            height = minHeight;
        }

        thisRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        baloonText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
