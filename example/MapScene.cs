using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The map's scene as far as its back key, the popups about lives (out of lives and asking
    /// friends for lives), and the dialog shown while the saved game syncs.
    /// </summary>
    public static class MapScene
    {
        public static void Register()
        {
            Engine.RegisterScene("Map", BuildMap);
            Engine.RegisterPrefab("Prefabs/Popup/Level/OutOfLivesPopup", BuildOutOfLives);
            Engine.RegisterPrefab("Prefabs/Popup/Map/AskForLivesPopup", BuildAskForLives);
            Engine.RegisterPrefab("UpdatingGameProgress", BuildUpdatingGameProgress);
        }

        private static void BuildMap()
        {
            new GameObject("MapNativeBackHandler").AddComponent<MapNativeBackHandler>();
        }

        private static Button AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Scenes.AddUI<Button>(name, parent);
            button.onClick.AddListener(onClick);
            return button;
        }

        private static void BuildOutOfLives(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupOutOfLives popup = root.AddComponent<ModalPopupOutOfLives>();
            popup.timerCounter = Scenes.AddUI<Text>("TimerCounter", root.transform);
            Button refill = AddButton("RefillButton", root.transform, popup.OnClickHandlerRefillEnergyForHardCurrency);
            popup.refillHardCurrencyText = Scenes.AddUI<Text>("Cost", refill.transform);
            popup.fbButton = AddButton("AskForLivesButton", root.transform, popup.OnClickHandlerAskForLives);
            AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildUpdatingGameProgress(GameObject root)
        {
            Scenes.AddUI<Text>("Text", root.transform).text = "Updating game progress...";
        }

        private static void BuildAskForLives(GameObject root)
        {
            ModalPopupAskForLives popup = root.AddComponent<ModalPopupAskForLives>();
            AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }
    }
}
