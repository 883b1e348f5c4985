/*
 * Handles the two character buttons on the start screen. Each handler plays a tap sound and stores
 * the chosen character both in the static GameDefinitions field and in the map state. It then
 * equips that character's classic costume and hides the screen.
 */
using UnityEngine;

public class StartingSelectScreen : TabTale.GameView 
{
    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
    
    [Inject]
    public TabTale.MapStateModel mapStateModel { get; set; }

    public GameObject selectScreen;

    public void OnClickHandlerTom()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main, false);

        GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
        mapStateModel.SetSelectedChar(GameDefinitions.selectedCheater);

        // The other character's costume is released first, so after a switch only the chosen one
        // is in use. The chosen costume is granted once if it is not yet owned.
        inventoryStateModel.SetItemUnUsed("CostumeTaffyClassic");
        if(!inventoryStateModel.HasItem("CostumeClassicTom"))
            inventoryStateModel.IncreaseQuantity("CostumeClassicTom", 1);
        inventoryStateModel.SetItemInUse("CostumeClassicTom");

        selectScreen.SetActive(false);
    }

    public void OnClickHandlerTammy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main, false);
        
        GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;
        mapStateModel.SetSelectedChar(GameDefinitions.selectedCheater);

        inventoryStateModel.SetItemUnUsed("CostumeClassicTom");
        if(!inventoryStateModel.HasItem("CostumeTaffyClassic"))
            inventoryStateModel.IncreaseQuantity("CostumeTaffyClassic", 1);
        inventoryStateModel.SetItemInUse("CostumeTaffyClassic");

        selectScreen.SetActive(false);
    }
}
