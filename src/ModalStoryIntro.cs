/*
 * Plays a sprite slideshow through two alternating image holders, with even frame indexes in
 * holder 0 and odd ones in holder 1. The started signal loads frame nextFrame and triggers
 * "AnimationIn", and the animation-in-finished signal adds WaitForNextScreen to updater, which
 * Update calls every frame. After waitTime the holder fades out. Half a second later its
 * "AnimationOut" is triggered, nextFrame advances, and either the started signal is dispatched
 * again or the story finishes. Finishing by running out of frames, skip, back button or disabling
 * dispatches the anim-out-finished signal once with isFinishStory set, which fades the black
 * screen, closes the modal view and resets the fields for a replay.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using System.Collections.Generic;

public class ModalStoryIntro : BaseModalView, IBackButtonListener
{

    public List<Sprite> frames;
    public List<Image> frameHolder;
    public List<Animator> animateHolder;


    private int numberOfFrames;
    private int nextFrame;
    private bool isFinishStory;
    private bool isStartedStory;
    /// <summary>
    /// Guards the finishing dispatch so it happens only once per run. ResetParameters clears it.
    /// </summary>
    private bool skipIsClicked;
    private Updater updater;
    private float frameTimer;
    /// <summary>
    /// Seconds each frame stays fully shown before it starts fading.
    /// </summary>
    private float waitTime = 2.25f;
    /// <summary>
    /// Passed to every CrossFadeAlpha so the fades run on unscaled time.
    /// </summary>
    private bool ignoreTimeScale = true;

    #region Signals
    [Inject]
    public StoryIntroModalStarted storyIntroModalStarted { get; set; }
    [Inject]
    public StoryIntroAnimationInFinished storyIntroAnimationInFinished { get; set; }
    [Inject]
    public StoryIntroAnimationOutFinished storyIntroAnimationOutFinished { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    #endregion


    protected override void Awake()
    {
        base.Awake();
        storyIntroModalStarted.AddListener(OnStartStoryIntro);
        storyIntroAnimationInFinished.AddListener(OnAnimationInStoryIntro);
        storyIntroAnimationOutFinished.AddListener(OnAnimationOutStoryIntro);
        numberOfFrames = frames.Count;
    }
    protected override void Start()
    {
        base.Start();
        // Keeps a handler in updater, so the call in Update has a target both before
        // WaitForNextScreen is added and after it is removed.
        updater += IdleFun;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        storyIntroModalStarted.RemoveListener(OnStartStoryIntro);
        storyIntroAnimationInFinished.RemoveListener(OnAnimationInStoryIntro);
        storyIntroAnimationOutFinished.RemoveListener(OnAnimationOutStoryIntro);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Only a story that has actually started is finished here.
        if (isStartedStory) SkipAndFinishStory();

    }
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// This sets the same flags as SkipAndFinishStory, with the same skipIsClicked guard, so a
    /// second press dispatches nothing more.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        // Removed before the guard, so the frame timer stops even when the story was already
        // finishing.
        updater -= WaitForNextScreen;
        if (!skipIsClicked)
        {
            skipIsClicked = true;
            isFinishStory = true;
            storyIntroAnimationOutFinished.Dispatch();
        }
        return true;
    }

    public void OnSkipButtonClick()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        SkipAndFinishStory();
    }

    public void BLAblaOPET()
    {
        storyIntroModalStarted.Dispatch();
    }

    void Update()
    {
        updater();
    }

    private void OnStartStoryIntro()
    {
        PlayFrame(GetAnimateHolder(nextFrame));
    }

    private void OnAnimationInStoryIntro()
    {
        if (isNextFrame())
        {
            isStartedStory = true;
            updater += WaitForNextScreen;
        }
    }

    private void OnAnimationOutStoryIntro()
    {

        if (isFinishStory)
        {
            updater -= WaitForNextScreen;
            FadeOutBlackScreen();

        }
        else
        {
            // GetOutImage has already advanced nextFrame, so this restores full alpha on the
            // holder for the coming frame, which was faded to 0 when it last finished one.
            // Example: frame 2 ends, nextFrame is 3, and holder 1 returns to alpha 1.
            if (nextFrame % 2 == 0)
            {
                frameHolder[0].CrossFadeAlpha(1f, 0.1f, ignoreTimeScale);
            }
            else
            {
                frameHolder[1].CrossFadeAlpha(1f, 0.1f, ignoreTimeScale);
            }
        }
    }

    private void PlayFrame(Animator panel)
    {
        if (isNextFrame() && panel != null)
        {
            panel.SetTrigger("AnimationIn");
        }
    }

    /// <summary>
    /// Also loads frames[index] into the chosen holder, so index 3 puts frames[3] into holder 1.
    /// The animator is looked up only when its slot is null.
    /// </summary>
    private Animator GetAnimateHolder(int index)
    {
        Animator anim = null;
        if (index % 2 == 0)
        {
            if (animateHolder[0] == null) animateHolder[0] = frameHolder[0].GetComponent<Animator>();
            frameHolder[0].sprite = frames[index];
            anim = animateHolder[0];
        }
        else
        {
            if (animateHolder[1] == null) animateHolder[1] = frameHolder[1].GetComponent<Animator>();
            frameHolder[1].sprite = frames[index];
            anim = animateHolder[1];
        }
        return anim;
    }


    /// <summary>
    /// The increment runs after the reset, so the next wait starts from that frame's deltaTime
    /// rather than 0.
    /// </summary>
    private void WaitForNextScreen()
    {
        if (frameTimer >= waitTime)
        {
            updater -= WaitForNextScreen;
            frameTimer = 0f;
            if (isNextFrame())
            {
                FadeOutFrameImageScreen();
            }
        }
        frameTimer += Time.deltaTime;
    }

    /// <summary>
    /// With no frames, numberOfFrames - 1 is -1, so this is false from the start and nothing plays.
    /// </summary>
    private bool isNextFrame()
    {
        bool hasNextFrame = true;
        if (nextFrame > numberOfFrames - 1)
        {
            hasNextFrame = false;
        }

        return hasNextFrame;
    }

    private void FadeOutFrameImageScreen(int indexLoc = 0)
    {
        indexLoc = nextFrame;
        if (indexLoc % 2 == 0)
        {
            frameHolder[0].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
            // Started by name so ResetParameters can stop it by the same name.
            StartCoroutine("waitToFadeOut1");
        }
        else
        {
            frameHolder[1].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale);
            StartCoroutine("waitToFadeOut2");
        }
    }
    IEnumerator waitToFadeOut1()
    {
        yield return new WaitForSeconds(0.5f);
        GetOutImage();
    }
    IEnumerator waitToFadeOut2()
    {
        yield return new WaitForSeconds(0.5f);
        GetOutImage();
    }
    private void GetOutImage()
    {
        GetAnimateHolder(nextFrame).SetTrigger("AnimationOut");
        nextFrame++;
        if (isNextFrame())
        {
            storyIntroModalStarted.Dispatch();

        }
        else
        {
            SkipAndFinishStory();
        }
    }

    private void FadeOutBlackScreen()
    {
        Image blackScreen = gameObject.GetComponent<Image>();
        // The fade runs over 2.5 seconds, but waitToFadeBlackOut closes the view after 1 second.
        blackScreen.CrossFadeAlpha(0f, 2.5f, ignoreTimeScale);
        StartCoroutine("waitToFadeBlackOut");
    }
    IEnumerator waitToFadeBlackOut()
    {
        yield return new WaitForSeconds(1f);
        gameObject.GetComponent<AppModalView>().Close();
        ResetParameters();

    }
    private void SkipAndFinishStory()
    {
        if (!skipIsClicked)
        {
            skipIsClicked = true;
            isFinishStory = true;
            storyIntroAnimationOutFinished.Dispatch();
        }
    }

    /// <summary>
    /// Puts holder 0 at the start of "AnimationIn" and holder 1 at the start of "AnimationOut", and
    /// sets every image back to full alpha.
    /// </summary>
    private void ResetParameters()
    {
        skipIsClicked = false;
        StopCoroutine("waitToFadeOut1");
        StopCoroutine("waitToFadeOut2");
        StopCoroutine("waitToFadeBlackOut");

        numberOfFrames = frames.Count;
        nextFrame = 0;
        frameTimer = 0f;
        updater -= WaitForNextScreen;
        isStartedStory = false;
        isFinishStory = false;
        animateHolder[0].Play("AnimationIn", -1, 0f);
        animateHolder[1].Play("AnimationOut", -1, 0f);
        frameHolder[0].CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);
        frameHolder[1].CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);
        Image blackScreen = gameObject.GetComponent<Image>();
        blackScreen.CrossFadeAlpha(1f, 0.01f, ignoreTimeScale);

    }

    private void IdleFun()
    {
    }
    private delegate void Updater();
}
