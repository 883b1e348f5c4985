/*
 * Animates the companion who is not the selected hero. On the run signal it slides in from x 10 to
 * a spot beside the watcher, and on arrival it dispatches the dance-started signal. On the
 * dance-end signal it walks off to a farther seat and sits. OnRunStart and OnDanceEnd each set a
 * target and a direction, and Update moves toward that target at runSpeed until it lands exactly
 * on it. The music layer switches to the power-up track on entry and back to game music on
 * leaving.
 */
using UnityEngine;

public class DistractingFriend : TabTale.GameView {

	public Animator tomAnimator;
	public Animator tammyAnimator;
	private Animator animator;
	public Transform tomVisuals;
	public Transform tammyVisuals;
	public Transform tomRun;
	public Transform tammyRun;
	/// <summary>
	/// World units per second. The entry path from (10, 11.7, 90) to (2.1, 11.7, 90) is 7.9 units,
	/// about 7.9 s at the default of 1.
	/// </summary>
	public float runSpeed = 1f;
	private Transform tomDance;


    private float step;
    /// <summary>
    /// 1 while arriving, -1 while leaving, 0 when idle. It starts at 0, so Update does nothing
    /// until OnRunStart.
    /// </summary>
    private float direction;

	private Vector3 startPosition = new Vector3(10f, 11.7f,90f);
	private Vector3 watcherPosition = new Vector3(-2.4f, 11.7f,90f);
	private Vector3 endPosition = new Vector3(10f, 11.7f,95.08f);
	private Vector3 offsetOnStart;
	private Vector3 desiredPosition;
	private Vector3 leftFlip;
	private Vector3 rightFlip;

	private string selectedDanceTrigger = string.Empty;

	private string danceTrigger;



	[Inject]
    public PowerUpStarted powerUpStarted { get; set; }
	[Inject]
    public PowerUpFinished powerUpFinished { get; set; }
	[Inject]
    public TomRunStarted tomRunStarted { get; set; }
	[Inject]
    public TomDanceStarted tomDanceStarted { get; set; }
	[Inject]
    public TomDanceEnded tomDanceEnded { get; set; }
	[Inject]
    public TabTale.SoundManager soundManager { get; set; }
    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public TabTale.ItemConfigModel itemConfigModel { get; set; }

    #region Lifecycle

	protected override void Start ()
	{
		base.Start();

		offsetOnStart = new Vector3(4.5f, 0f, 0f);

		leftFlip = new Vector3(-1f, 1f, 1f);
		rightFlip = new Vector3(1f, 1f, 1f);



		// Shows the character that was not selected; with none selected the hero is Tom, as in
		// Game.
		if(GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TAMMY)
		{
			tomVisuals.gameObject.SetActive(false);
			tammyVisuals.gameObject.SetActive(true);
			// The animator chosen here receives every later trigger.
			animator = tammyAnimator;
		}
		else if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
		{
			tomVisuals.gameObject.SetActive(true);
			tammyVisuals.gameObject.SetActive(false);
			animator = tomAnimator;
		}

		// Listeners are added only after the animator is chosen, so the handlers never run with it
		// unset.
		tomRunStarted.AddListener(OnRunStart);

		tomDanceEnded.AddListener(OnDanceEnd);
	}

	/// <summary>
	/// Parses case-insensitively; Enum.Parse throws for a name that is not a member of T.
	/// </summary>
	public static T ParseEnum<T>(string value)
	{
		return (T) System.Enum.Parse(typeof(T), value, true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		tomRunStarted.RemoveListener(OnRunStart);

		tomDanceEnded.RemoveListener(OnDanceEnd);
	}

	#endregion

	private void OnRunStart()
	{
		transform.position = startPosition;
		transform.localScale = leftFlip;
		// The target is watcherPosition shifted 4.5 on x, i.e. (2.1, 11.7, 90).
		desiredPosition = watcherPosition+offsetOnStart;

		animator.SetTrigger("slide_start");

		direction = 1;

		//sounds
		soundManager.PlaySound (CustomSoundMapping.Map.TomAppear, TabTale.SoundLayer.Main, false);
		soundManager.StopSoundLayer (TabTale.SoundLayer.Music);
		soundManager.PlaySound (CustomSoundMapping.Map.MusicPowerupTom, TabTale.SoundLayer.Music, true);
	}

	private void OnDanceEnd()
	{
		desiredPosition = endPosition;
		// Leaving first snaps to the arrival spot, then heads for endPosition (10, 11.7, 95.08)
		// facing the other way.
		transform.position = watcherPosition+offsetOnStart;
        transform.localScale = rightFlip;
		animator.SetTrigger("run");
		direction = -1;

		//sounds
		soundManager.PlaySound (CustomSoundMapping.Map.TomLeave, TabTale.SoundLayer.Main, false);
		soundManager.StopSoundLayer (TabTale.SoundLayer.Music);
		soundManager.PlaySound (CustomSoundMapping.Map.GameMusic, TabTale.SoundLayer.Music, true);
	}

	#region Update

	private void Update()
	{
        if(direction != 0)
        {
            step = runSpeed * Time.deltaTime;
			// MoveTowards does not overshoot and returns the target exactly on the last step, so
			// the exact zero-distance test below is reached.
			transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

			if(Vector3.Distance(transform.position, desiredPosition) == 0)
			{
				if(direction == 1)
				{
					tomDanceStarted.Dispatch();
					animator.SetTrigger("slide_stop");
                }
				if(direction == -1)
				{
					animator.SetTrigger("sit");
				}
				// Resetting to 0 makes each arrival fire its trigger once.
				direction = 0;
			}
		}
	}
	#endregion
}
