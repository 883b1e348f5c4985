using UnityEngine;
using UnityEngine.UI;

namespace TabTale
{
    /// <summary>
    /// Lends item images to the holders that show them, and takes them back.
    /// </summary>
    public class ImagesHolder
    {
        public void ReturnImageFromHolderToReturnPoint(GameObject holder)
        {
            holder.GetComponent<Image>().sprite = null;
        }
    }
}
