using UnityEngine;
using UnityEngine.UI;

namespace TabTale
{
    /// <summary>
    /// Lends item images to the holders that show them, and takes them back.
    /// </summary>
    public class ImagesHolder
    {
        public Sprite softCurrencyImage = Resources.Load<Sprite>("softCurrency");
        public Sprite hardCurrencyImage = Resources.Load<Sprite>("hardCurrency");

        public void ReturnImageFromHolderToReturnPoint(GameObject holder)
        {
            holder.GetComponent<Image>().sprite = null;
        }
    }
}
