/*
 * Shows a progress dialog while the model sync runs and reloads the current area when the sync
 * finishes. Init, called after injection, subscribes OnSyncStart and OnSyncComplete to the two
 * sync signals. The dialog instance is kept in dialogObject between those two calls. Both handlers
 * mark the shop for reload.
 */
using TabTale;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class SaveGameChecker
{
	[Inject]
	public ModelSyncStartSignal startModelSyncSignal{ get; set;}
	
	[Inject]
	public ModelSyncCompletedSignal completeModelSyncSignal{ get; set;}

	[Inject]
	public ModelSyncService modelSyncService{ get; set;}

	private GameObject dialogObject;

	[PostConstruct]
	public void Init()
	{
		startModelSyncSignal.AddListener(OnSyncStart);
		completeModelSyncSignal.AddListener(OnSyncComplete);
	}
	
	private void OnSyncStart()
	{
		Debug.LogWarning(">>>> Progress updater: UPDATE STARTED");
		ModalPopupShop.reloadShop = true;
		Scene scene = SceneManager.GetActiveScene();

        if (scene.name == "Map" || scene.name == "Game" || scene.name == "Corridor" || scene.name == "MapUI")
        {
			// The null check stops repeated start signals from stacking dialogs. DontDestroyOnLoad
			// lets the dialog survive scene loads during the sync.
			if(dialogObject == null)
			{
				GameObject prefab = Resources.Load("UpdatingGameProgress") as GameObject;
				dialogObject = GameObject.Instantiate(prefab);
				dialogObject.SetActive(true);
				GameObject.DontDestroyOnLoad (dialogObject);
			}
		}
	}

	private void OnSyncComplete()
	{
		if(dialogObject != null)
			dialogObject.SetActive(false);
        Debug.LogWarning(">>>> Progress updater: UPDATE COMPLETED");
		ModalPopupShop.reloadShop = true;
		Scene scene = SceneManager.GetActiveScene();
        Debug.LogWarning(">>>> Progress updater, scene: " + scene.name);
		
		Debug.Log("+++ sound mute state Main: "  + PlayerPrefs.GetInt("soundMute/" + SoundLayer.Main));
		Debug.Log("+++ sound mute state Music: " + PlayerPrefs.GetInt("soundMute/" + SoundLayer.Music));
		foreach (KeyValuePair<SoundLayer, bool> chanelState in SoundManager.channelMute) {
			Debug.Log("+++ chanelState: " + chanelState.Key + " value: " + chanelState.Value);
		}
		
		// Clearing the field lets the next sync create a fresh dialog.
		if(dialogObject != null)
		{
			GameObject.Destroy(dialogObject);
			dialogObject = null;
		}
		
		// The scene name was read before any reload. Map and Game go back to the map, and Corridor
		// and MapUI go to the corridor. Nothing reloads when the service reports a timeout, or for
		// any other scene.
		if (scene.name == "Map" || scene.name == "Game")
		{
			if(!modelSyncService.IsTimeOut())
			{
                Debug.LogWarning(">>>> Progress updater: not time out, load map");
                LevelLoader.LoadMap();
			}
		}
        else if (scene.name == "Corridor" || scene.name == "MapUI")
        {
            if(!modelSyncService.IsTimeOut())
            {
                Debug.LogWarning(">>>> Progress updater (Corridor) : not time out, load map");

                LevelLoader.LoadCorridor();
            }
        }
	}
}
