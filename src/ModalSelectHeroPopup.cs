/*
 * Lets the player pick one of two characters. The pick is stored in
 * GameDefinitions.selectedCheater and mapStateModel, the matching costume is granted if not owned
 * and put in use, and the other costume is set unused. The started signal fetches the animator,
 * logs a start event and triggers "AnimationIn". Picks and the back button play the close sound
 * and trigger "AnimationOut", and the anim-out-finished signal then closes the modal view. The
 * handlers use the animator fetched in the started handler, so that signal must come first.
 */
using UnityEngine;
using TabTale;

public class ModalSelectHeroPopup : BaseModalView, IBackButtonListener
{
	private Animator animator;

	#region Signals
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public MapStateModel mapStateModel { get; set; }
	[Inject]
	public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }
	[Inject]
	public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
	#endregion

	public void SubscribeToBackButtonEvent()
	{
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{	
	}
	
	public bool HandleBackButtonPress()
    {
		Close();

		return true;
	}

	protected override void Awake()
	{
		base.Awake ();
		modalSelectHeroPopupStarted.AddListener (OnModalSelectHeroPopupStarted);

	}

	protected override void Start ()
	{
		base.Start ();
		modalSelectHeroPopupAnimationOutFinished.AddListener (OnModalSelectHeroPopupAnimationOutFinished);

	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		modalSelectHeroPopupStarted.RemoveListener (OnModalSelectHeroPopupStarted);
		modalSelectHeroPopupAnimationOutFinished.RemoveListener (OnModalSelectHeroPopupAnimationOutFinished);
	}
   
	public void OnClickHandlerTom()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
		mapStateModel.SetSelectedChar(GameDefinitions.selectedCheater);
        // The other costume is set unused first, so only the chosen one ends up in use.
        inventoryStateModel.SetItemUnUsed("CostumeTaffyClassic");
		// The HasItem check grants a single copy, so picking the same character again does not
		// raise the quantity.
		if (!inventoryStateModel.HasItem("CostumeClassicTom")) {
			inventoryStateModel.IncreaseQuantity ("CostumeClassicTom", 1);
		}
		inventoryStateModel.SetItemInUse ("CostumeClassicTom");
		animator.SetTrigger ("AnimationOut");
        analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TOM.ToString());
        Close();

	}

	public void OnClickHandlerTammy()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TAMMY;
		mapStateModel.SetSelectedChar(GameDefinitions.selectedCheater);
        inventoryStateModel.SetItemUnUsed("CostumeClassicTom");
		if (!inventoryStateModel.HasItem("CostumeTaffyClassic")) {
			inventoryStateModel.IncreaseQuantity ("CostumeTaffyClassic", 1);
		}
		inventoryStateModel.SetItemInUse ("CostumeTaffyClassic");
        analytics.CharacterGenderSelectCompleteEvent(GameDefinitions.Cheaters.TAMMY.ToString());
        Close();

	}

	private void OnModalSelectHeroPopupStarted()
	{
		if (animator == null)
		{
			// Fetched once, on the first opening, and reused afterwards.
			animator = gameObject.GetComponent<Animator>();
		}
        analytics.CharacterGenderSelectStartEvent();
        animator.SetTrigger ("AnimationIn");

		
	}
	/// <summary>
	/// The modal view is closed only after the out animation has finished.
	/// </summary>
	private void OnModalSelectHeroPopupAnimationOutFinished()
	{

        gameObject.GetComponent<AppModalView>().Close();
	}

	private void Close()
    {
		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

		animator.SetTrigger ("AnimationOut");
    }

}
