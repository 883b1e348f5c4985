/*
 * Runs the tap-to-play screen: it starts looping menu music, wires the sound button from the
 * StartingLoader on CanvasTapToPlay to a mute toggle, and quits the app on Escape. Awake publishes
 * the instance through the static ttpControl field.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class TapToPlayController : GameView {

	[Inject]
	public SoundManager soundManager{ get; set; }

    [Inject]
    public MatchStateModel matchStateModel{ get; set;}

    [Inject]
    public MapConfigModel mapConfigModel {get ;set;}

    [Inject]
	public LevelStateModel levelStateModel{ get; set; }

	[Inject]
	public MapStateModel mapStateModel{ get; set; }

	[Inject]
	public RequestInterstitialSignal requestInterstitialSignal{ get; set; }

	[Inject]
	public InterstitialChecker interstitialChecker{ get; set; }

	[Inject]
	public InterstitialDoneSignal interstitialDoneSignal{ get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	protected override void Awake()
	{
		base.Awake ();
		// The last instance to run Awake overwrites the static reference.
		ttpControl = this;
	}

	protected override void Start()
	{
		base.Start ();



		soundManager.PlaySound(CustomSoundMapping.Map.MusicStartScreen, SoundLayer.Music, true);

		GameObject GoCanvas = GameObject.Find ("CanvasTapToPlay");
		if (GoCanvas != null)
		{
			StartingLoader loadScript = GoCanvas.GetComponent<StartingLoader> ();
			// The button comes from the loader's sound object. If the canvas is absent,
			// soundButton stays null and neither the listener nor the icon update happens.
			soundButton = loadScript.soundButton.GetComponent<Button> ();
		}
		if(soundButton != null)
		{
			soundButton.onClick.AddListener(() =>
				{
					ToggleSound();
				}
			);
			UpdateSoundButtons();
		}
	}

	public static TapToPlayController ttpControl = null;

	void Update()
	{
		if ((Input.GetKeyDown(KeyCode.Escape)))
		{
			Debug.LogError ( " EXIT  ");
			Application.Quit();
		}
	}

	private void OnSoundReady()
	{
	}

	public Sprite musicOn;
	public Sprite musicOff;
	private Button soundButton;

	private void ToggleSound()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		// Main and Music are flipped independently, so if only one of them was muted they stay out
		// of step after the toggle.
		if (soundManager.IsLayerMuted (SoundLayer.Main))
			soundManager.UnMuteSoundLayer (SoundLayer.Main);
		else
			soundManager.MuteSoundLayer (SoundLayer.Main);
		if (soundManager.IsLayerMuted (SoundLayer.Music))
			soundManager.UnMuteSoundLayer (SoundLayer.Music);
		else
			soundManager.MuteSoundLayer (SoundLayer.Music);
		
		UpdateSoundButtons();
	}

	void UpdateSoundButtons()
    {
        // The icon is the Image on the button's first child, and it follows the Main layer only.
        Image soundIcon = soundButton.gameObject.transform.GetChild(0).GetComponent<Image>();
        if (soundManager.IsLayerMuted (SoundLayer.Main))
            soundIcon.sprite = musicOff;
		else
			soundIcon.sprite = musicOn;
	}
}
