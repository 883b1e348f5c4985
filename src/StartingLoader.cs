using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Runtime.InteropServices;

public class StartingLoader : MonoBehaviour
{
	#if UNITY_IOS
	#if UNITY_HAS_GOOGLEPLAY
	#else
	[DllImport ("__Internal")]
	private static extern void hideStatusBar();
	#endif
	#endif

	private string[] tips;
	public Text loadingTip;
	public GameObject loadingBar;
	public Image loadingFill;
	public GameObject fbButton;

	public GameObject soundButton;

	private float loadingCounter = 0;
	private float changeTipsAccumulate = 0;

	private RectTransform fillAmountRectTransform;
	
	private bool showProgressBarAndTips = true;
	
	private float speedTipsFactor = 0.07f;
	private float progressBarSpeedFactor = 10f;

	public Button tapToPlayButton;
	public GameObject underAgeScreen;

	
	void Start()
	{
		#if UNITY_IOS
		#if UNITY_HAS_GOOGLEPLAY
		#else
		hideStatusBar();
		#endif
		#endif

		fillAmountRectTransform = loadingFill.gameObject.GetComponent<RectTransform>();
		tips = LevelLoader.Tips;
		DontDestroyOnLoad(gameObject);
	}

	float maxFillAmount = 672;

	float CalculateFillWidth(float loadingCounter)
	{
		return maxFillAmount * loadingCounter;
	}

	void Update()
	{
		if (showProgressBarAndTips && loadingCounter > 0f) {
			this.loadingTip.text = GetRandomTip();
			this.loadingTip.gameObject.SetActive (true);
			this.loadingBar.SetActive (true);
			showProgressBarAndTips = false;
		}

		if ((progressBarSpeedFactor == 10f) && (Application.loadedLevelName == "TapToPlay")) {
			progressBarSpeedFactor = 1f;
		}
		
		loadingCounter = loadingCounter + Time.deltaTime/progressBarSpeedFactor;

		if (loadingCounter < 1) {
			changeTipsAccumulate = changeTipsAccumulate + Time.deltaTime;
			loadingFill.gameObject.GetComponent<RectTransform>().SetWidth( CalculateFillWidth(loadingCounter) );
		} else {
			loadingFill.gameObject.GetComponent<RectTransform>().SetWidth( maxFillAmount ); 

			//If we are in the tap to play scene..
			if(Application.loadedLevelName == "TapToPlay" && !tapToPlayButton.gameObject.activeSelf)
			{
				this.loadingTip.gameObject.SetActive (false);
				this.loadingBar.SetActive (false);
				underAgeScreen.SetActive(true);
                tapToPlayButton.gameObject.SetActive (true);
				LevelLoader.Loader.analytics.TapToPlayStartEvent();
			}

            fbButton.SetActive(false);
		}
		
		if (loadingFill.gameObject.GetComponent<RectTransform>().GetWidth() < maxFillAmount && changeTipsAccumulate > 3f) {
			this.loadingTip.text = GetRandomTip();
			changeTipsAccumulate = 0f;
		}
	}
	
	private string GetRandomTip(){
		int index = UnityEngine.Random.Range(0, this.tips.Length);
		return this.tips[index];
	}

	public void OnClickHandlerLoadLevel(string sceneName)
	{
		if(!PlayerPrefs.HasKey("isAgePromptAnswered") || !PlayerPrefs.HasKey("isSocialNetworkAllowed"))
		{
			return;
		}

		//Analytics when players tap the play button
		LevelLoader.Loader.analytics.TapToPlayCompleteEvent();
		
		if(LevelLoader.Loader.ShouldPlayIntroVideo())
        {
            LevelLoader.Loader.PlayIntroVideo();
        }

        LevelLoader.LoadCorridor();

        GameObject.Destroy(gameObject, 1 * 0.01f);
	}
}
