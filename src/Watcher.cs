/*
 * Drives the watcher character through named Animator triggers and shrinks or grows the objects in
 * elementsForHide, its toy, over several frames. The per-frame work runs through the updater
 * delegate, which Update invokes; Start seeds the delegate with Empty and the toy animation adds
 * and removes itself on it. Start and stop watching animate the toy, while reset, distraction and
 * level initialisation set its scale at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Plugins.Ads;
using TabTale;
using System.Collections.Generic;

public class Watcher : GameView {

	public WatcherBeam watcherBeam;
	public Animator animator;

	/// <summary>
	/// Invoked every frame from Update. Seeding it with Empty in Start keeps it non-null after the
	/// toy animation removes itself.
	/// </summary>
	delegate void Updater();
	Updater updater;

	[Inject]
    public LevelInitialized levelInitialized{ get; set;}

    [Inject]
    public ReviveSuccess reviveSuccess{ get; set;}

	private float scaleFactor;
	/// <summary>
	/// True once the toy has finished shrinking. It flips only when an animation completes or when
	/// EnableWatcherToy or ResetVisibilityOfWatcherToy set it, so it selects the direction of the
	/// next toggle.
	/// </summary>
	private bool hidden;
	/// <summary>
	/// Compared against shortNameHash on layer 0, so these must match the bare Animator state
	/// names.
	/// </summary>
	int idleState = Animator.StringToHash("Idle");
	int watchingState = Animator.StringToHash("Watching");
	int idleToWatchingState = Animator.StringToHash("IdleToWatching");
	public List<GameObject> elementsForHide = new List<GameObject>();
	Vector3 newLocalScale = new Vector3(0, 0, 0);
	float hideSpeed = 10.0f;
	float showSpeed = 2.0f;

	// Use this for initialization
	protected override void Start () {
		base.Start();
		updater += Empty;
        levelInitialized.AddListener(OnLevelInitialized);
        reviveSuccess.AddListener(OnReviveSuccess);
	}
    protected override void OnDestroy()
	{
		base.OnDestroy();
        levelInitialized.RemoveListener(OnLevelInitialized);
        reviveSuccess.RemoveListener(OnReviveSuccess);
    }
    void Empty()
	{
	}

	/// <summary>
	/// Hiding shrinks every element by hideSpeed*deltaTime each frame. At 60 fps that is about
	/// 0.167 a frame, so scale 1 reaches 0 in about 6 frames, after which all elements snap to 0,
	/// deactivate and hidden is set. Showing grows by showSpeed, about 0.033 a frame, taking about
	/// 30 frames, then snaps to 1. In every branch the method removes itself from updater when
	/// finished or when there is nothing to do. A toggle requested mid-animation keeps the current
	/// direction, because hidden changes only at the end.
	/// </summary>
	void ToggleVisibilityElementsForHide()
	{
		if (!hidden && elementsForHide[0].activeSelf)
		{
			for (int i = 0; i < elementsForHide.Count; i++)
			{
				newLocalScale = elementsForHide[i].transform.localScale;
				newLocalScale.x -= hideSpeed * Time.deltaTime;
				newLocalScale.y -= hideSpeed * Time.deltaTime;
				elementsForHide[i].transform.localScale = newLocalScale;
				if (i == (elementsForHide.Count - 1))
				{
					if (elementsForHide[i].transform.localScale.x <= 0)
					{
						hidden = true;
						for (int j = 0; j < elementsForHide.Count; j++)
						{
							newLocalScale = elementsForHide[j].transform.localScale;
							newLocalScale.x = 0;
							newLocalScale.y = 0;
							elementsForHide[j].transform.localScale = newLocalScale;
							elementsForHide[j].SetActive(false);
						}
						updater -= ToggleVisibilityElementsForHide;
					}
				}
			}
		}
		else if (hidden)
		{
			if (elementsForHide[0].transform.localScale.x < 1)
			{
				for (int i = 0; i < elementsForHide.Count; i++)
				{
					if (!elementsForHide[i].activeSelf)
					{
						elementsForHide[i].SetActive(true);
					}
					newLocalScale = elementsForHide[i].transform.localScale;
					newLocalScale.x += showSpeed * Time.deltaTime;
					newLocalScale.y += showSpeed * Time.deltaTime;
					elementsForHide[i].transform.localScale = newLocalScale;
					if (i == (elementsForHide.Count - 1))
					{
						if (elementsForHide[i].transform.localScale.x >= 1)
						{
							hidden = false;
							for (int j = 0; j < elementsForHide.Count; j++)
							{
								newLocalScale = elementsForHide[j].transform.localScale;
								newLocalScale.x = 1;
								newLocalScale.y = 1;
								elementsForHide[j].transform.localScale = newLocalScale;
							}
							updater -= ToggleVisibilityElementsForHide;
						}
					}
				}
			}
			else
			{
				updater -= ToggleVisibilityElementsForHide;
			}
		}
		else
		{
			updater -= ToggleVisibilityElementsForHide;
		}
	}

	public void StartWarning()
	{
		animator.SetTrigger("warn");
	}

	public void EndWarning()
	{
		animator.SetTrigger("watch");
	}

	/// <summary>
	/// Triggers "watch" and starts the toy animation only when the animator is not already in
	/// Watching or IdleToWatching. Repeated calls therefore don't retrigger the animator or restart
	/// the toy animation.
	/// </summary>
	public void StartWatching()
	{
		AnimatorStateInfo nowState = animator.GetCurrentAnimatorStateInfo(0);
		DevDebug.Log(nowState.ToString());
		if ((nowState.shortNameHash != watchingState)&&(nowState.shortNameHash != idleToWatchingState))
		{
			animator.SetTrigger("watch");
			ToggleVisibilityOfWatcherToy();
		}
	}

	public bool isWatching()
	{
		AnimatorStateInfo nowState = animator.GetCurrentAnimatorStateInfo(0);
		return ((nowState.shortNameHash == watchingState)||(nowState.shortNameHash == idleToWatchingState));
	}

	/// <summary>
	/// Unlike StartWatching there is no state check here, so each call triggers "stop watching" and
	/// restarts the toy animation.
	/// </summary>
	public void StopWatching()
	{
		ToggleVisibilityOfWatcherToy();
		DevDebug.Log(animator.GetCurrentAnimatorStateInfo(0).ToString());
		animator.SetTrigger("stop watching");
	}

	/// <summary>
	/// Triggers "reset" only when the animator is not already Idle, then restores the toy at once,
	/// cancelling any running scale animation.
	/// </summary>
	public void ResetWatcher()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != idleState)
		{
			animator.SetTrigger("reset");
		}
		ResetVisibilityOfWatcherToy();
	}

	/// <summary>
	/// The toy vanishes instantly here rather than shrinking, and EnableWatcherToy keeps hidden
	/// consistent for later toggles.
	/// </summary>
	public void Distract()
	{
		EnableWatcherToy(false);
		animator.SetTrigger("distract");
	}

	public void EndDistraction()
	{
		animator.SetTrigger("end distraction");
		EnableWatcherToy(true);
	}

	public void StartDancing()
	{
		animator.SetTrigger("dance start");
	}

	public void EndDancing()
	{
		animator.SetTrigger("dance end");
	}

	public void StartWinAnimation()
	{
		animator.SetTrigger("win");
	}

	public void StartFailAnimation()
	{
		animator.SetTrigger("caught");
	}

	public void OnLevelInitialized(LevelData levelData)
	{
		ResetWatcher();
	}

	private void OnReviveSuccess(int additionalTimeRevive)
	{
	}

	/// <summary>
	/// Removing before adding keeps the toggle in the delegate at most once. The Count check
	/// protects the [0] lookups inside it from an empty list.
	/// </summary>
	private void ToggleVisibilityOfWatcherToy()
	{
		if (elementsForHide.Count > 0)
		{
			updater -= ToggleVisibilityElementsForHide;
			updater += ToggleVisibilityElementsForHide;
		}
	}

	private void ResetVisibilityOfWatcherToy()
	{
		updater -= ToggleVisibilityElementsForHide;
		hidden = false;
		for (int i = 0; i < elementsForHide.Count; i++)
		{
			elementsForHide[i].SetActive(true);
			elementsForHide[i].transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Sets scale and active state directly, with hidden = !status so the next toggle runs in the
	/// right direction.
	/// </summary>
	private void EnableWatcherToy(bool status)
	{
		hidden = !status;
		for (int i = 0; i < elementsForHide.Count; i++)
		{
			elementsForHide[i].transform.localScale = status ? Vector3.one : Vector3.zero;
			elementsForHide[i].SetActive(status);
		}
	}

	void Update () {
		updater();
	}
}
