/*
 * Runs the start screen. Start hands the canvases to the popup manager, shows the GDPR text,
 * starts ads, and then shows either the VIP popup or the mage. Each button checks _sp.gameState,
 * moves it to SettingsScreen and hides the main UI. It then uses Invoke to open its screen, or
 * switch scene, after downUIBlock's ObjectAppear.timeToMove, so the new view arrives once the UI
 * has moved away. SpecialScreenClosed puts the state back to WaitingTurn and shows the UI again.
 * _playFinishedAnimating and _waitingForFBConnect gate the buttons as well.
 */
using System.Collections;
using UnityEngine;
using HM;
using TMPro;
using DG.Tweening;

public class StartSceneButtonsManager : MonoBehaviour {
	[SerializeField] private GameObject _shopPrefab;
	[SerializeField] private GameObject _settingsPrefab;
	
	[Space]
	public GameObject missionsCanvasPortraitPrefab;
	public GameObject missionsCanvasLandscapePrefab;
	
	[Space]
	[SerializeField] private GameObject _inboxSwapPrefab;
	
	
	[Space]
	public GameObject portraitMainCanvas;
	public GameObject landscapeMainCanvas;
	public Canvas mainCanvas;
	
	[Space]
	[SerializeField] private GameObject _mage;
	
	[Space]
	public GameObject downUIBlock;
	[SerializeField] private GameObject settingsButton;
	[SerializeField] private GameObject rouletteButton;
	
	[SerializeField] private GameObject _gdprTextBlock;
	
	[Header("Buttons")]
	public GameObject playButton;
	
	[Header("Options")]
	public string sceneToPlay;
	
	
	private GameObject _specialCanvL;
	private GameObject _specialCanvP;
	
	private GameObject _inboxCanvas;
	
	private GameObject _shopCanvas;
	
	private GameObject _settingsCanvas;

	/// <summary>
	/// Only PlayFinishedAnimating sets this. Until then the settings, shop, roulette and missions
	/// buttons do nothing.
	/// </summary>
	private bool _playFinishedAnimating;
	/// <summary>
	/// FbConnectButtonPressed sets this, and OnSyncCompleted, OnFBLoginError or OnFBLoginCanceled
	/// clear it. While it is true, Play and further connect presses are ignored.
	/// </summary>
	private bool _waitingForFBConnect;
	
	private StatePersister _sp;
	
	
	private void Awake() {
		// Start and every handler read _sp, so it is cached in Awake, before OnEnable subscribes
		// those handlers.
		_sp = Toolbox.Instance.statePersister;
	}
	
	void Start () {
		// Entering the scene resets the state, so Play is accepted whatever state an earlier
		// screen left behind.
		_sp.gameState = WWConstants.GameState.WaitingTurn;

		PopupManager pm = Toolbox.Instance.popupManager;
		
		pm.mainCanvas = mainCanvas.GetComponent<RectTransform>();
		pm.portraitCanvas = portraitMainCanvas.GetComponent<RectTransform>();
		pm.landscapeCanvas = landscapeMainCanvas.GetComponent<RectTransform>();
		
		pm.currentRouletteButton = rouletteButton.GetComponent<RectTransform>();
		
		//GDPR Text
		_gdprTextBlock.SetActive(false);
	    // The block appears only in portrait (for example, 1080x1920 gives an aspect of 0.5625)
	    // and only until PlayButtonPressed sets GDPRMessageShowed. It fades in over 0.5 s after a
	    // 3 s delay.
	    if(!_sp.GDPRMessageShowed && Camera.main.aspect < 1) {
		    _gdprTextBlock.SetActive(true);
		    _gdprTextBlock.GetComponent<TextMeshPro>().DOFade(1f, 0.5f).SetDelay(3f);
	    }
	    
	    // The startup ad is tried only when the p_alert placement returns false and ads are
	    // enabled.
	    if(!AdsManager.Instance.StartAdAtPlace("p_alert")) {
		    if (_sp.AdsEnabled) {
			    AdsManager.Instance.StartAdAtPlace ("p_startup");
		    }
	    }
		
	    // Here is an example: SessionCounter 6 with PeriodToShowDiamondPopup 3 gives 6 % 3 == 0,
	    // so on the first load of this scene the popup shows. In that case the mage waits for
	    // VIPPopupClosed instead.
	    if(Application.internetReachability != NetworkReachability.NotReachable 
	       && HM.Toolbox.Instance.inAppManager.InfoRecieved
	       && !_sp.SubscriptionActive && _sp.TutorialFinishedAll  && _sp.SessionCounter != 0
	       && _sp.SessionCounter % _sp.PeriodToShowDiamondPopup == 0 && _sp.startSceneFirstLoad) {
		    pm.ShowVipPopup(false, !_sp.TrialSubscriptionUsed);
	    }
	    else {
		    EnableMage();
	    }
		
	    // This is cleared after the check, so later loads of this scene skip the VIP popup while
	    // the flag stays false.
	    _sp.startSceneFirstLoad = false;

	    HM.Toolbox.Instance.soundManager.PlayStartScreenMusic();
	  
	    HM.Toolbox.Instance.missionsManager.CheckMissionsForCompletition(false);
	}

	private void OnEnable() {
		StatePersister.onSpecialScreenClosed += SpecialScreenClosed;
		StatePersister.onDeleteAllProgress += ProgressReset;
		PopupManager.OnNeedToOpenInbox += OpenInbox;
		PopupManager.OnVIPPopupClosed += VIPPopupClosed;
		
		//FB Login
		StatePersister.onSyncCompleted += OnSyncCompleted;
		Toolbox.Instance.facebookManager.onLoginCanceled += OnFBLoginCanceled;
		Toolbox.Instance.facebookManager.onLoginError += OnFBLoginError;
		
		CheckTutorialState();
	}
	
	private void OnDisable() {
		// Every subscription made in OnEnable is removed here, but only while Toolbox.Instance is
		// non-null, since the facebookManager events are reached through it.
		if(Toolbox.Instance != null) {
			StatePersister.onSpecialScreenClosed -= SpecialScreenClosed;
			StatePersister.onDeleteAllProgress -= ProgressReset;
			PopupManager.OnNeedToOpenInbox -= OpenInbox;
			PopupManager.OnVIPPopupClosed -= VIPPopupClosed;
			
			//FB Login
			StatePersister.onSyncCompleted -= OnSyncCompleted;
			Toolbox.Instance.facebookManager.onLoginCanceled -= OnFBLoginCanceled;
			Toolbox.Instance.facebookManager.onLoginError -= OnFBLoginError;
		}
	}
	
	private void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			//If android back button then move in app to home screen
			using(AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using(AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity")) {
				// Escape is how the back key arrives on Android. moveTaskToBack(true) sends the
				// app to the background instead of quitting, and the using blocks dispose both
				// Java references.
				currentActivity.Call<bool>("moveTaskToBack", true);
			}
		}
	}

	public void OnLinkSelection(string linkId, string linkText, int linkIndex) {
		switch(linkId) {
			case "autosub":
				Application.OpenURL(_sp.SubscrURL);
				break;
			case "policy":
				Application.OpenURL(_sp.PrivacyURL);
				break;
			case "terms":
				Application.OpenURL(_sp.TermsURL);
				break;
			// Link IDs other than the three above are ignored.
			default:
				break;
		}
	}
	
	/// <summary>
	/// Destroys both orientation copies made by ShowSpecialScreen. It then returns the state to
	/// WaitingTurn so the gated buttons respond again.
	/// </summary>
	public void SpecialScreenClosed() {
		if(_specialCanvL != null) {
			Destroy(_specialCanvL);
		}

		if(_specialCanvP != null) {
			Destroy(_specialCanvP);
		}

		_sp.gameState = WWConstants.GameState.WaitingTurn;

		HM.Toolbox.Instance.soundManager.PlayPopupSound();

		ShowUI();
	}

	public void ProcessSubscription() {
		// Nothing is queued while a screen is open, because that state is SettingsScreen.
		if(_sp.gameState == WWConstants.GameState.WaitingTurn) {
			_sp.CheckNewsMessage();
			_sp.CheckSubscription();

			CheckRequests();

			HM.Toolbox.Instance.popupManager.ShowNextPopupFromQueue();
		}
	}
	
	public void PlayFinishedAnimating() {
		RepositionNow();
		ProcessSubscription();

		// The flag is set last, so the top buttons unlock only after the popups from
		// ProcessSubscription are queued.
		_playFinishedAnimating = true;
	}
	
	/// <summary>
	/// Repeats Start's aspect test, so calling this after the aspect changes shows or hides the
	/// block and restarts its fade.
	/// </summary>
	public void RepositionNow() {
		// Reposition GDPR text block
		_gdprTextBlock.SetActive(false);
		if(!_sp.GDPRMessageShowed && Camera.main.aspect < 1) {
			_gdprTextBlock.SetActive(true);
			_gdprTextBlock.GetComponent<TextMeshPro>().DOFade(1f, 0.5f).SetDelay(3f);
		}
	}
	
	private void VIPPopupClosed() {
		// A player who has not finished the tutorial goes straight into gameplay once the popup
		// closes.
		if(!_sp.TutorialFinishedAll) {
			SwitchSceneOnPlay();
		}
		else {
			EnableMage();
		}
	}
	
	private void EnableMage() {
		// Returning early keeps the logo sound from replaying when the mage is already shown.
		if(_mage.activeSelf) {
			return;
		}
		
		_mage.SetActive(true);
		
		HM.Toolbox.Instance.soundManager.PlayLogoSound();
	}

	private void CheckRequests() {
		FacebookManager fbManager = Toolbox.Instance.facebookManager;

		if(!fbManager.UserLoggedIn) {
			return;
		}
		
		// The pending flags are refreshed before they are read. The popup is requested only when
		// there is something to send or ask for.
		fbManager.UpdatePendingState();
			
		if(!fbManager.PendingSendRequests && !fbManager.PendingAskForRequests) {
			return;
		}

		int sendRequestFriendsCount;
		string[] sendRequestFriendsIds = fbManager.GetFriendsSendIds(out sendRequestFriendsCount);
		string[] askForRequestFriendsIds = fbManager.GetFriendsAskForIds();
			
		Toolbox.Instance.popupManager.ShowGotFriendsLeavesAndAskForPopupWhenPossible(sendRequestFriendsIds, askForRequestFriendsIds, sendRequestFriendsCount);
	}

	private void SwitchSceneOnPlay() {
		StatePersister sp = _sp;
		
		// Play scene is Levels map
		if(sp.TutorialFinishedAll) {
			// VIPPopupClosed calls this only when the tutorial is unfinished, so that path always
			// takes the else branch.
			Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene(true);
		}
		else {
			// Play scene is gameplay scene
			HM.Toolbox.Instance.soundManager.PlayMainGameMusic();

			sp.playingDailyPuzzle = false;
			
			// An unfinished tutorial always resumes in pack 0, at its last non-passed level, and
			// never in a daily puzzle.
			sp.CurrentLevelPack = 0;
			sp.SetLastNonPassedLevel();

			Toolbox.Instance.sceneSwitcher.SwitchToMainScene(true);
		}
	}

	private void ShowShopScreen() {
		StartCoroutine(ShowShopScreenCorutine());
	}
	
	private IEnumerator ShowShopScreenCorutine() {
		Toolbox.Instance.inAppManager.CheckSubscriptionValidity(false);
	
		// Yielding one frame puts the discount check and the shop creation in the frame after
		// CheckSubscriptionValidity.
		yield return null;
		
		Toolbox.Instance.specialOfferManager.CheckAndSwitchDiscountState();

		_shopCanvas = Instantiate(_shopPrefab);

		// Passing false keeps the prefab's local layout instead of its world position.
		_shopCanvas.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);

		_shopCanvas.GetComponent<Animator>().SetTrigger("Appear");

		HM.Toolbox.Instance.soundManager.PlayPopupSound();
	}

	private void ShowSettingsScreen() {
		_settingsCanvas = Instantiate(_settingsPrefab);
		
		_settingsCanvas.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);

		_settingsCanvas.GetComponent<Animator>().SetTrigger("Appear");

		HM.Toolbox.Instance.soundManager.PlayPopupSound();
	}
	
	private void ShowMissionsScreen() {
		HM.Toolbox.Instance.missionsManager.CheckMissionsForCompletition(false);
		
		ShowSpecialScreen(missionsCanvasPortraitPrefab, missionsCanvasLandscapePrefab);
	}

	/// <summary>
	/// Builds one copy for each orientation, stretched to fill its canvas (anchors 0 to 1, zero
	/// offsets). Only copies whose canvas is active get Appear. Both references are kept so
	/// SpecialScreenClosed can destroy them.
	/// </summary>
	private void ShowSpecialScreen(GameObject specialScreenPrefabPortrait, GameObject specialScreenPrefabLandscape) {
		_specialCanvP = Instantiate(specialScreenPrefabPortrait);

		RectTransform rtP = _specialCanvP.GetComponent<RectTransform>();
		rtP.SetParent(portraitMainCanvas.transform, false);
		rtP.localScale = Vector3.one;
		rtP.anchorMin = Vector2.zero;
		rtP.anchorMax = Vector2.one;
		rtP.offsetMin = Vector2.zero;
		rtP.offsetMax = Vector2.zero;

		_specialCanvL = Instantiate(specialScreenPrefabLandscape);
		
		RectTransform rtL = _specialCanvL.GetComponent<RectTransform>();
		rtL.SetParent(landscapeMainCanvas.transform, false);
		rtL.localScale = Vector3.one;
		rtL.anchorMin = Vector2.zero;
		rtL.anchorMax = Vector2.one;
		rtL.offsetMin = Vector2.zero;
		rtL.offsetMax = Vector2.zero;

		if(portraitMainCanvas.gameObject.activeSelf) {
			_specialCanvP.GetComponent<Animator>().SetTrigger("Appear");
		}

		if(landscapeMainCanvas.gameObject.activeSelf) {
			_specialCanvL.GetComponent<Animator>().SetTrigger("Appear");
		}

		HM.Toolbox.Instance.soundManager.PlayPopupSound();
	}
	
	private void HideUI() {
		mainCanvas.GetComponent<Animator>().SetBool("Disappear", true);
		
		downUIBlock.GetComponent<DownUIBlockController>().DisableButtons();
		downUIBlock.GetComponent<ObjectAppear>().AnimateDisappearNow();
	}
	
	private void ShowUI() {
		// Only a hide done by HideUI is reversed. If the bool is already false, the buttons and
		// the appear animation are left alone.
		if(mainCanvas.GetComponent<Animator>().GetBool("Disappear")) {
			mainCanvas.GetComponent<Animator>().SetBool("Disappear", false);
			
			downUIBlock.GetComponent<DownUIBlockController>().EnableButtons();
			downUIBlock.GetComponent<ObjectAppear>().AnimateAppearNow();
		}
	}

	private void CheckTutorialState() {
		// During this tutorial step, settings and roulette are hidden. OnSyncCompleted later
		// restores only the settings button.
		if(Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowMainScreensSwipe) {
			//Some buttons must be hidden
			DisableTopButtons();
		}
	}

	private void ProgressReset() {
		Toolbox.Instance.sceneSwitcher.SwitchToStartScene(true);
	}

	private void OpenInbox() {
		// A second inbox request while a screen is open is ignored.
		if(_sp.gameState == WWConstants.GameState.SettingsScreen) {
			return;
		}

		_sp.gameState = WWConstants.GameState.SettingsScreen;
		HideUI();
		// Invoke looks the method up by name, so renaming ShowInboxSwapScreen silently stops the
		// inbox from opening.
		Invoke("ShowInboxSwapScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}
	
	private void ShowInboxSwapScreen() {
		_inboxCanvas = Instantiate(_inboxSwapPrefab);

		_inboxCanvas.GetComponent<RectTransform>().SetParent(mainCanvas.transform, false);

		_inboxCanvas.GetComponent<Animator>().SetTrigger("Appear");

		HM.Toolbox.Instance.soundManager.PlayPopupSound();
	}

	private void OnSyncCompleted() {
		_waitingForFBConnect = false;

		Toolbox.Instance.sceneSwitcher.UnHideAll();

		// When the synced progress has the tutorial finished, the tutorial is marked ended and the
		// settings button and down block come back.
		if(_sp.TutorialFinishedAll) {
			HM.Toolbox.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
			EnableTopButtons();

			downUIBlock.SetActive(true);
		}
	}

	private void OnFBLoginError() {
		_waitingForFBConnect = false;
		
		Toolbox.Instance.sceneSwitcher.UnHideAll();
	}
	
	private void OnFBLoginCanceled() {
		_waitingForFBConnect = false;
		
		Toolbox.Instance.sceneSwitcher.UnHideAll();
	}
	
	private void DisableTopButtons() {
		settingsButton.SetActive(false);
		rouletteButton.SetActive(false);
	}
	
	private void EnableTopButtons() {
		settingsButton.SetActive(true);
	}

	public void PlayButtonPressed() {
		// Play is ignored while a screen is open or a connect is pending.
		if(_sp.gameState != WWConstants.GameState.WaitingTurn || _waitingForFBConnect) {
			return;
		}

		// Pressing Play counts as seeing the GDPR text, so Start and RepositionNow no longer show
		// it.
		_sp.GDPRMessageShowed = true;

		HM.Toolbox.Instance.facebookManager.RegisterEventButtonPlayPressed();
		AdsManager.Instance.CancelAllAds();
		
		HideUI();

		Invoke("SwitchSceneOnPlay", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}
	
	public void SettingsButtonPressed() {
		if(_sp.gameState == WWConstants.GameState.SettingsScreen || !_playFinishedAnimating) {
			return;
		}

		HM.Toolbox.Instance.facebookManager.RegisterEventButtonSettings();

		HM.Toolbox.Instance.soundManager.PlayButtonSound();

		_sp.gameState = WWConstants.GameState.SettingsScreen;
		
		HideUI();
		Invoke("ShowSettingsScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}
	
	public void ShopButtonPressed() {
		if(_sp.gameState == WWConstants.GameState.SettingsScreen || !_playFinishedAnimating) {
			return;
		}

		HM.Toolbox.Instance.facebookManager.RegisterEventButtonShopMenuPressed();

		// The discount state is checked here and again inside ShowShopScreenCorutine, one frame
		// after the validity check.
		Toolbox.Instance.specialOfferManager.CheckAndSwitchDiscountState();
		
		_sp.gameState = WWConstants.GameState.SettingsScreen;

		HideUI();
		Invoke("ShowShopScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}

	public void RouletteButtonPressed() {
		if(_sp.gameState == WWConstants.GameState.SettingsScreen || !_playFinishedAnimating) {
			return;
		}

		// Roulette leaves gameState and the main UI as they are, so other buttons stay usable
		// beside its popup.
		HM.Toolbox.Instance.soundManager.PlayButtonSound();

		HM.Toolbox.Instance.popupManager.ShowRoulettePopupNow();
	}
	
	public void MissionButtonPressed() {
		if(_sp.gameState == WWConstants.GameState.SettingsScreen || !_playFinishedAnimating) {
			return;
		}
		
		HM.Toolbox.Instance.soundManager.PlayButtonSound();

		HM.Toolbox.Instance.facebookManager.RegisterEventMissionsOpened();

		_sp.gameState = WWConstants.GameState.SettingsScreen;

		HideUI();
		Invoke("ShowMissionsScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}

	public void FbConnectButtonPressed() {
		FacebookManager fbManager = Toolbox.Instance.facebookManager;

		if(fbManager.UserLoggedIn || _waitingForFBConnect) {
			return;
		}

		fbManager.RegisterEventButtonStartFBConnectPressed();

		// Now wait for services inited
		_waitingForFBConnect = true;
		
		// The scene stays hidden until one of the sync, error or cancel handlers calls UnHideAll.
		Toolbox.Instance.sceneSwitcher.HideAll();

		fbManager.Login();
	}
}
