/*
 * On execution, this command logs the attempt and adds a modal to the modality manager. The modal
 * is built from the MysteryBoxRewardView prefab path and the injected mystery box data.
 */
using UnityEngine;
using strange.extensions.command.impl;
using TabTale;

public class ShowMysteryBoxModalCommand : GameCommand
{

	[Inject]
	public MysteryBoxData mbData { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	public override void Execute()
	{
		logger.Log (Tag, "Attempting to display mystery box modal");
		modalityManager.Add(new AppModalHandle<MysteryBoxData>("Prefabs/MysteryBox/MysteryBoxRewardView", mbData), true, true);
	}
}
