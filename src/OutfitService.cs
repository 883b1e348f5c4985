/*
 * Finds the outfit the player has equipped and applies its model and modifiers. GetActiveOutfit
 * scans the inventory's in-use items for one whose item config has an isOutfit property, then
 * caches the outfit config with the same item config id in activeOutfit. WearOutfit and the
 * GetModed methods read only that cached field, so GetActiveOutfit must run first; until then, or
 * when nothing is equipped, they do nothing or return zero or false. WearOutfit swaps a prefab
 * loaded from Resources in for the hero's default model, and the duration getters total matching
 * effect values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

public class OutfitService
{
    /// <summary>
    /// Cached result of the last GetActiveOutfit call; null when no outfit item is in use or no
    /// outfit config matches it.
    /// </summary>
    private OutfitConfigData activeOutfit;

    //---------------------------------------------------------------------
    // INJECT
    //---------------------------------------------------------------------

    [Inject] public OutfitConfigModel       outfitConfigModel { get; set; }
    [Inject] public InventoryStateModel     inventoryStateModel { get; set; }
    [Inject] public ItemConfigModel         itemConfigModel { get; set; }


    public OutfitConfigData GetActiveOutfit()
    {
        // Cleared first, so a failed lookup leaves no stale outfit behind for WearOutfit and the
        // modifier getters.
        activeOutfit = null;
        string outfitItemId = null;

        List<ItemData> itemsInUse = inventoryStateModel.GetItemsInUse();

        // The loop does not stop at a match, so if several in-use items are flagged as outfits,
        // the last one in the list wins.
        foreach (ItemData item in itemsInUse)
        {
            if (itemConfigModel.GetProperties(item.itemConfigId).FirstOrDefault(x => x.id == "isOutfit") != null)
            {
                outfitItemId = item.itemConfigId;
            }
        }

        // No in-use outfit item means no outfit, and activeOutfit stays null from the reset above.
        if (outfitItemId == null)
        {
            return null;
        }


        var outfitConfigs = outfitConfigModel.GetAllOutfitConfigs();

        // Matches on item config id and takes the first config if several share it.
        activeOutfit = outfitConfigs.FirstOrDefault(x => x.itemConfigId == outfitItemId);

        if (activeOutfit == null)
        {
            Debug.LogError("THERE SOULD BE AN OUTFIT BECAUSE ITEM-OUTFIT IS FOUND inUse IN THE INVENTORY [[ ItemConfigId : " + outfitItemId + "]]");
        }
        else
        {
            Debug.Log("<color=aqua>" + activeOutfit.id + " on Hero</color>");
        }

        return activeOutfit;
    }

    //---------------------------------------------------------------------
    // ACTIVATE OUTFIT WHEN HERO INSTANTIATE
    //---------------------------------------------------------------------
    public void WearOutfit(Hero hero)
    {


        // Relies on GetActiveOutfit having set the cache earlier; otherwise nothing is worn.
        if (activeOutfit == null)
        {
            return;
        }

        AssetData assetData = itemConfigModel.GetAsset(activeOutfit.itemConfigId, "outfit");

        if (assetData != null)
        {
            // The outfit asset's value is a path under a prefabs folder in Resources; for example,
            // value X loads prefabs/X.
            string assetPath = "prefabs/" + assetData.value;
            UnityEngine.Object outfitPrefab = Resources.Load(assetPath);

            if (outfitPrefab != null)
            {
                // Recorded only once the prefab has loaded, so a missing asset leaves
                // Game.game.chosenOutfit as it was.
                Game.game.chosenOutfit = activeOutfit.itemConfigId;

                GameObject outfitObject = UnityEngine.Object.Instantiate(outfitPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                Animator outfitAnimator = outfitObject.transform.GetComponent<Animator>();
                Transform visual = hero.gameObject.transform.Find("visual");
                // Expects the hero to have a child named visual that contains a child named
                // Outfit. The new object sits at that parent's origin, turned half a turn about y.
                outfitObject.transform.parent = visual.Find("Outfit");
                outfitObject.transform.localPosition = Vector3.zero;
                outfitObject.transform.Rotate(0f, 180f, 0f);

                // Both animator references point at the outfit's Animator, so code driving
                // heroAnimator now animates the outfit. The default model is hidden rather than
                // destroyed.
                hero.outfitAnimator = outfitAnimator;
                hero.heroAnimator = outfitAnimator;

                hero.defaultHero.SetActive(false);
            }
            else
            {
                Debug.LogError("There is no asset for outfit => " + activeOutfit.id + " in Prefabs");
            }
        }
        else
        {
            Debug.LogWarning("There is no asset for outfit => " + activeOutfit.id);
        }
    }




    //---------------------------------------------------------------------
    // POWERS
    //---------------------------------------------------------------------

    public int GetModedPowerDuration(PowerupConfigData.Type powerType)
    {
        // Sums every effect whose power matches, truncating each value to whole seconds: effects
        // of 2.5 and 3 for the same power give 2 + 3 = 5.
        int extraDurationSec = 0;


        if (activeOutfit == null)
        {
            return extraDurationSec;
        }

        foreach (var effect in activeOutfit.effects)
        {
            if (effect.power == powerType)
            {
                extraDurationSec += (int)effect.value;
            }
        }

        return extraDurationSec;
    }


    //---------------------------------------------------------------------
    // GAME MODE
    //---------------------------------------------------------------------

    //---------------------------------------------------------------------
    public int GetModedGameTime()
    {
        int extraGameTime = 0;

        if (activeOutfit == null)
        {
            return extraGameTime;
        }

        // Each GAME_TIME effect adds its truncated value, so with no outfit or no such effect the
        // extra time is 0.
        foreach (var effect in activeOutfit.effects)
        {
            if (effect.type == OutfitEffect.Effect.GAME_TIME)
            {
                extraGameTime += (int)effect.value;
            }
        }

        return extraGameTime;
    }
    //---------------------------------------------------------------------
    public int GetModedHungerTime()
    {
        int hungerAdded= 0;

        if (activeOutfit == null)
        {
            return hungerAdded;
        }

        // Uses the same pattern for HUNGER_TIME effects, casting each value to int before adding
        // it.
        foreach (var effect in activeOutfit.effects)
        {
            if (effect.type == OutfitEffect.Effect.HUNGER_TIME)
            {
                hungerAdded += (int)effect.value;
            }
        }

        return hungerAdded;
    }
    //---------------------------------------------------------------------
    public bool GetModedRevive()
    {
        bool isRevive = false;

        if (activeOutfit == null)
        {
            return isRevive;
        }

        return isRevive;
    }
    //---------------------------------------------------------------------
    public bool GetModedDoubleGold()
    {
        bool isDouble = false;

        if (activeOutfit == null)
        {
            return isDouble;
        }

        return isDouble;
    }


}
