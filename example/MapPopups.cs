using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The rate-us popup of the map.
    /// </summary>
    public static class MapPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/Map/RateUsPopUp", BuildRateUs);
        }

        private static Button AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Scenes.AddUI<Button>(name, parent);
            button.onClick.AddListener(onClick);
            return button;
        }

        private static void BuildRateUs(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupRateUs popup = root.AddComponent<ModalPopupRateUs>();
            popup.NeverShowToggle = Scenes.AddUI<Toggle>("NeverShowToggle", root.transform);
            AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
            AddButton("LaterButton", root.transform, popup.OnLaterClicked);
            AddButton("RateButton", root.transform, popup.OnRateUsClicked);
        }
    }
}
