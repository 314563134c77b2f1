/*
 * Drives the buttons of the levels scene. Page-button clicks and swipes become page moves on
 * levelsSceneManager, and other buttons open the settings, shop, inbox, missions and leaderboard
 * screens over the scene. Most screen buttons follow one sequence: refuse the press while a
 * tutorial or another screen is active, set gameState to SettingsScreen, hide the main UI with
 * HideUI, then Invoke the matching Show method after the down block's timeToMove, so the new
 * canvas appears once the block has slid away. Closing a special screen comes back through
 * StatePersister.onSpecialScreenClosed into SpecialScreenClosed, which destroys both orientation
 * copies, resets gameState to WaitingTurn and brings the UI back. The shared gameState, the
 * tutorial step in Toolbox.Instance.tutorialManager and the _closing flag together decide which
 * presses are honoured.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using HM;
using VoxelBusters.NativePlugins;
using System.IO;
using UnityEngine.SceneManagement;

public class LevelsSceneButtonsManager : MonoBehaviour {
	[Header("Manager")]
	public LevelsSceneManager levelsSceneManager;
	
	[Header("Buttons")]
	public GameObject downUIBlock;
	public GameObject rightPageButton;
	public GameObject leftPageButton;
	public SwipeDetector swipeDetecter;

	[SerializeField]
	private GameObject backButton;
	[SerializeField]
	private GameObject settingsButton;
	public GameObject rouletteButton;
	[SerializeField]
	private GameObject missionsButton;

	[Header("Other")]
	public BookmarkController bookmarkCtrl;
	public GameObject bookmarkDown;
	public BookmarkMovingBlockController movingBlockCtrl;
	public DownUIBlockController downUIBlockController;
	[Header("Options")]
	public bool sendAppearMessage = true;
	public Texture2D imageToShare;
	[Space]
	[SerializeField]
	private GameObject _settingsPrefab;
	[SerializeField]
	private GameObject _shopPrefab;
	[Space]
	public GameObject missionsCanvasPortraitPrefab;
	public GameObject missionsCanvasLandscapePrefab;
	[Space]
	public GameObject portraitMainCanvas;
	public GameObject landscapeMainCanvas;

	[Header("FB Screen")]
	public GameObject FBLBCanvasPortraitPrefab;
	public GameObject FBLBCanvasLandscapePrefab;

	[Header("Inbox swap")]
	[SerializeField]
	private GameObject _inboxSwapPrefab;

	public Canvas levelsSceneMainCanvas;

	/// <summary>
	/// Each special screen exists as a portrait and a landscape copy. These fields hold the latest
	/// pair so SpecialScreenClosed can destroy both of them.
	/// </summary>
	private GameObject _specialCanvL,
					   _specialCanvP;

	private GameObject _shopCanvL,
					   _shopCanvP;

	/// <summary>
	/// These fields keep the last instance created by the matching Show method. This class only
	/// assigns them.
	/// </summary>
	private GameObject _inboxCanvas,
					   _shopCanvas;

	private GameObject _settingsCanvas;

	/// <summary>
	/// Set by BackButtonPressed and never cleared here, so the switch to the start scene can be
	/// scheduled at most once per instance.
	/// </summary>
	private bool _closing = false;

	/// <summary>
	/// The down block's appear animation plays only when the block is already active and
	/// sendAppearMessage is on. After that, missions are rechecked and the missions-button tutorial
	/// step may start.
	/// </summary>
	void Start () {
		if (sendAppearMessage) {
			if (downUIBlock != null && downUIBlock.activeSelf) {
				downUIBlock.GetComponent<ObjectAppear>().AnimateAppearNow();
			}
		}

		Toolbox.Instance.missionsManager.CheckMissionsForCompletition();

		CheckTutorialSwitchState();
	}

	void OnEnable() {
		StatePersister.onSpecialScreenClosed += SpecialScreenClosed;
		PopupManager.OnNeedToOpenInbox += InboxSwapButtonPressed;
		// Bound on every enable, as OnDisable unbinds them.
		InitPageButtons();

		CheckTutorialButtonsState();
	}

	/// <summary>
	/// UninitPageButtons checks for null references, so unbinding still works when the page buttons
	/// are already destroyed.
	/// </summary>
	void OnDisable() {
		StatePersister.onSpecialScreenClosed -= SpecialScreenClosed;
		PopupManager.OnNeedToOpenInbox -= InboxSwapButtonPressed;
	
		UninitPageButtons();
	}

	/// <summary>
	/// Escape, which is also the Android back key in Unity, acts only once every tutorial is
	/// finished. BackButtonPressed then applies its own, wider checks.
	/// </summary>
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && Toolbox.Instance.statePersister.TutorialFinishedAll) {
			BackButtonPressed();
		}
	}
	
	/// <summary>
	/// Example: with 3 pages, page 0 gives LeftDisabled and RightEnabled, page 1 enables both, and
	/// page 2 gives LeftEnabled and RightDisabled. With 1 page, or 0 pages, both buttons end up
	/// disabled because pageNumber &gt;= numberOfPages - 1 holds.
	/// </summary>
	public void UpdateSideButtonsViaPageNumber(int pageNumber, int numberOfPages) {
		// update the left button state
		if (pageNumber == 0) {
			leftPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.LeftDisabled;
		}
		else {
			leftPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.LeftEnabled;
		}
		
		// and the right button state
		if (pageNumber >= numberOfPages - 1) {
			rightPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.RightDisabled;
		}
		else {
			rightPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.RightEnabled;
		}
	}

	/// <summary>
	/// Runs before a page move starts, so further clicks or swipes are ignored by the State checks
	/// until UpdateSideButtonsViaPageNumber sets the states again.
	/// </summary>
	private void DisableSideButtons() {
		rightPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.RightDisabled;
		leftPageButton.GetComponent<LeftRightBookButtonController>().State = LeftRightBookButtonController.ButtonState.LeftDisabled;
	}

	#region Button's listeners stuff
	/// <summary>
	/// A left swipe maps to the right-page action and a right swipe to the left-page action, like
	/// turning a book's page. Each += here must be matched by the -= in UninitPageButtons, or
	/// handlers pile up across enable cycles.
	/// </summary>
	private void InitPageButtons() {
		rightPageButton.GetComponent<SimpleButtonController>().OnClickHandler += RightPageButtonPressed;
		leftPageButton.GetComponent<SimpleButtonController>().OnClickHandler += LeftPageButtonPressed;
		
		if (swipeDetecter != null) {
			swipeDetecter.OnSwipeLeftHandler += RightPageButtonPressed;
		}
		if (swipeDetecter != null) {
			swipeDetecter.OnSwipeRightHandler += LeftPageButtonPressed;
		}
	}
	
	private void UninitPageButtons() {
		if (rightPageButton != null) {
			rightPageButton.GetComponent<SimpleButtonController>().OnClickHandler -= RightPageButtonPressed;
		}
		if (leftPageButton != null) {
			leftPageButton.GetComponent<SimpleButtonController>().OnClickHandler -= LeftPageButtonPressed;
		}
		
		if (swipeDetecter != null) {
			swipeDetecter.OnSwipeLeftHandler -= RightPageButtonPressed;
		}
		if (swipeDetecter != null) {
			swipeDetecter.OnSwipeRightHandler -= LeftPageButtonPressed;
		}
	}
	#endregion Button's listeners stuff
	
	/// <summary>
	/// Both orientation copies are destroyed before the UI is shown again, so no stale special
	/// screen stays over the restored main canvas. Resetting gameState to WaitingTurn re-enables
	/// the buttons that refuse presses while it is SettingsScreen.
	/// </summary>
	public void SpecialScreenClosed() {
		if (_specialCanvL != null) {
			Destroy(_specialCanvL);
		}
		if (_specialCanvP != null) {
			Destroy(_specialCanvP);
		}
		
		Toolbox.Instance.soundManager.PlayPopupSound();
		
		Toolbox.Instance.statePersister.gameState = WWConstants.GameState.WaitingTurn;
		
		ShowUI();

		// The roulette tutorial begins only when the missions screen closes at this exact tutorial
		// step.
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowMissionsLightBackButtonAfterTutorialEnd) {
			Toolbox.Instance.tutorialManager.ShowRouletteTutorial_Phase1(rouletteButton.transform);
		}
	}

	/// <summary>
	/// The Disappear flag set here is what ShowUI checks, so ShowUI only undoes a real hide. The
	/// down block's buttons are disabled at the same moment so they can't be pressed while it
	/// animates away.
	/// </summary>
	public void HideUI() {
		levelsSceneMainCanvas.GetComponent<Animator>().SetBool("Disappear", true);

		downUIBlock.GetComponent<DownUIBlockController>().DisableButtons();
		
		downUIBlock.GetComponent<ObjectAppear>().AnimateDisappearNow();
	}

	/// <summary>
	/// The bag tutorial is shown once, and only after the main tutorial has ended.
	/// TutorialBagPassed is set straight away, so later appearances of the block skip it.
	/// </summary>
	public void DownUIBlockAppeared() {
		StatePersister sp = Toolbox.Instance.statePersister;

		if (!sp.TutorialBagPassed) {
			if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.TutorialEnded) {	
				Transform bagTransform = downUIBlock.GetComponent<DownUIBlockController>().bagButton.transform;
				Toolbox.Instance.tutorialManager.ShowTutorialForBagButton(bagTransform);
				sp.TutorialBagPassed = true;
			}
		}
	}
	
	/// <summary>
	/// Unlike the other screens, this neither hides the UI nor changes gameState, because the Game
	/// Services leaderboard opens as a native view. Only the bookmark is pulled back.
	/// </summary>
	public void GCButtonPressed() {
		bookmarkDown.GetComponent<TouchMover>().MoveStartPointNow();

		Toolbox.Instance.facebookManager.RegisterEventBookmarkLeadersGC();

		// The completion callback only logs the error value it receives.
		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID("SCORE_LEADERBOARD", eLeaderboardTimeScope.ALL_TIME, error => 
		{
			// Service View finished with error, if any
			Debug.Log("Closed leaderboard UI: " + error);
		});
	}
	
	public void FBLeadersButtonPressed() {
		Toolbox.Instance.facebookManager.RegisterEventBookmarkLeadersFB();

		Toolbox.Instance.soundManager.PlayButtonSound();

		Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;

		HideUI();

		bookmarkDown.GetComponent<TouchMover>().MoveStartPointNow();

		// Invoke takes the method name as a string, so renaming ShowFBLeaderboardScreen would
		// silently stop this call from running.
		Invoke("ShowFBLeaderboardScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}

	/// <summary>
	/// The image is written to persistentDataPath only when the file is missing; later shares reuse
	/// that file even if imageToShare changes. EncodeToJPG needs the texture to be readable.
	/// </summary>
	public void PublishButtonPressed() {
		string imgname = Application.persistentDataPath + "/icon.jpg";
		if (!File.Exists(imgname)) {
			MyDebug.Log("UIM: Image file not found, writing new one");
			byte[] bImage = imageToShare.EncodeToJPG();
			MyDebug.Log("UIM: Encoded to " + bImage.Length + " bytes");
			File.WriteAllBytes(imgname, bImage);
			MyDebug.Log("UIM: file closed");
		}

		MyDebug.Log("UIM: image path " + imgname);

		string URLToOpen = Toolbox.Instance.statePersister.ShareAndroidURL;

		ShareSheet _shareSheet = new ShareSheet () {
			URL = URLToOpen,
			Text = string.Format(I2.Loc.ScriptLocalization.Sharing.TwiShare, Toolbox.Instance.statePersister.AllScore)
		};
		_shareSheet.AttachImageAtPath(imgname);
		// Set before the native share view opens, as the app loses focus while that view is shown.
		Toolbox.Instance.statePersister.dontShowPopupsNoFocus = true;
		NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing); //showing share sheet
	}

	/// <summary>
	/// Also bound to PopupManager.OnNeedToOpenInbox in OnEnable, so a popup can open the inbox
	/// through this same hide-then-show sequence.
	/// </summary>
	public void InboxSwapButtonPressed() {
		Toolbox.Instance.facebookManager.RegisterEventButtonSwap();

		Toolbox.Instance.soundManager.PlayButtonSound();
		
		Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;

		HideUI();

		bookmarkDown.GetComponent<TouchMover>().MoveStartPointNow();

		Invoke("ShowInboxSwapScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}
	#region Main Mid Buttons
	public void BackButtonPressed() {
		// _closing refuses a second press or Escape during the timeToMove delay, which would
		// otherwise schedule SwitchToStartScene twice.
		if (!Toolbox.Instance.statePersister.TutorialFinishedAll || Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial || _closing) {
			return;
		}
		_closing = true;
		bookmarkDown.GetComponent<TouchMover>().MoveStartPointNow();
		
		Toolbox.Instance.soundManager.PlayButtonSound();
		
		HideUI();
		
		Invoke("SwitchToStartScene", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}
	
	public void HintsButtonPressed() {
		MyDebug.Log("Hints button pressed");
	}
	#endregion Main Mid Buttons
	#region Down UI buttons
	/// <summary>
	/// During the two roulette tutorial steps, while any screen is open, or while the bag or
	/// roulette tutorial is showing, the press does nothing.
	/// </summary>
	public void SettingsButtonPressed() {
		TutorialManager tm = Toolbox.Instance.tutorialManager;
		if (tm.currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase1_ShowRouletteButton || tm.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette) {
			return;
		}
		if (Toolbox.Instance.statePersister.gameState == WWConstants.GameState.SettingsScreen) {
			return;
		}
		if (Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial) {
			return;
		}

		Toolbox.Instance.facebookManager.RegisterEventButtonSettings();

		Toolbox.Instance.soundManager.PlayButtonSound();
		
		Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;

		HideUI();

		Invoke("ShowSettingsScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}

	/// <summary>
	/// Blocked while any screen is open, during the bag or roulette tutorials, and at the step that
	/// allows only the first pack after the roulette.
	/// </summary>
	public void ShopButtonPressed() {
		if (Toolbox.Instance.statePersister.gameState == WWConstants.GameState.SettingsScreen) {
			return;
		}
		if (Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial) {
			return;
		}
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette) {
			return;
		}

		Toolbox.Instance.facebookManager.RegisterEventButtonShopMenuPressed();

		Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;
		
		HideUI();
		
		Invoke("ShowShopScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
	}

	/// <summary>
	/// The optional GameObject lets one method serve both the click handler and the swipe handler;
	/// its value is not read.
	/// </summary>
	public void RightPageButtonPressed(GameObject button = null) {
		if (!Toolbox.Instance.statePersister.TutorialFinishedAll || Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial) {
			return;
		}
		// Only an enabled button moves a page, so a swipe on the last page does nothing.
		if (rightPageButton.GetComponent<LeftRightBookButtonController>().State == LeftRightBookButtonController.ButtonState.RightEnabled) {
			Toolbox.Instance.soundManager.PlaySlidingBookSound();
			
			if (bookmarkCtrl.Opened) {
				// SendMessage reaches MoveStartPointNow on any component of bookmarkDown, closing
				// an open bookmark before the page slides.
				bookmarkDown.SendMessage("MoveStartPointNow");
			}
			
			DisableSideButtons();
		
			levelsSceneManager.MoveRightPage();
		}
	}
	
	public void LeftPageButtonPressed(GameObject button = null) {
		if (!Toolbox.Instance.statePersister.TutorialFinishedAll || Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial) {
			return;
		}
		if (leftPageButton.GetComponent<LeftRightBookButtonController>().State == LeftRightBookButtonController.ButtonState.LeftEnabled) {
			Toolbox.Instance.soundManager.PlaySlidingBookSound();
			
			if (bookmarkCtrl.Opened) {
				bookmarkDown.SendMessage("MoveStartPointNow");
			}
			
			DisableSideButtons();
			
			levelsSceneManager.MoveLeftPage();
		}
	}

	public bool LeftPageButtonPressedState() {
		return leftPageButton.GetComponent<SimpleButtonController>().Pressed;
	}
	
	public bool RightPageButtonPressedState() {
		return rightPageButton.GetComponent<SimpleButtonController>().Pressed;
	}

	/// <summary>
	/// True only when a page button is held down and its state would actually allow a move. A held
	/// but disabled button returns false.
	/// </summary>
	public bool IfLeftOrRightButtonPressed() {
		if (LeftPageButtonPressedState() && leftPageButton.GetComponent<LeftRightBookButtonController>().State == LeftRightBookButtonController.ButtonState.LeftEnabled) {
			return true;
		}
		if (RightPageButtonPressedState() && rightPageButton.GetComponent<LeftRightBookButtonController>().State == LeftRightBookButtonController.ButtonState.RightEnabled) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// The roulette opens as a popup, so the UI is not hidden. At the Phase1 tutorial step the
	/// press moves the tutorial on to Phase2 instead of opening the popup.
	/// </summary>
	public void RouletteButtonPressed() {
		if (Toolbox.Instance.statePersister.gameState == WWConstants.GameState.SettingsScreen || Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette) {
			return;
		}
		Toolbox.Instance.soundManager.PlayButtonSound();
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase1_ShowRouletteButton) {
			Toolbox.Instance.tutorialManager.ShowRouletteTutorial_Phase2();
		}
		else {
			Toolbox.Instance.popupManager.ShowRoulettePopupNow();
		}
	}

	public void MissionButtonPressed() {
		if (Toolbox.Instance.statePersister.gameState == WWConstants.GameState.SettingsScreen || Toolbox.Instance.tutorialManager.ShowingBagTutorial || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial || Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette) {
			return;
		}

		Toolbox.Instance.soundManager.PlayButtonSound();

		Toolbox.Instance.facebookManager.RegisterEventMissionsOpened();

		TutorialManager tm = Toolbox.Instance.tutorialManager;
		// On the missions tutorial step, the screen is shown at once without HideUI or a gameState
		// change, and the tutorial highlight is removed first.
		if (tm.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneForMission) {
			tm.HideTutorialLight();
			tm.HideIndefiniteHand();
			ShowMissionsScreen();

			StartCoroutine(CheckMissionsTutorial());
		}
		else {
			Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;
			HideUI();
			Invoke("ShowMissionsScreen", downUIBlock.GetComponent<ObjectAppear>().timeToMove);
		}
	}

	IEnumerator CheckMissionsTutorial() {
		// Waits one frame so the freshly instantiated missions canvases have run Start before the
		// tutorial uses their controllers. The step is checked again because it may have changed
		// in that frame.
		yield return null;
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneForMission) {
			// Both controllers come from the pair ShowSpecialScreen just built for the missions
			// prefabs, so this must run after ShowMissionsScreen and before another special screen
			// replaces _specialCanvP and _specialCanvL.
			Toolbox.Instance.tutorialManager.MissionsSceneShowMission(_specialCanvP.GetComponent<MissionsCanvasController>(), _specialCanvL.GetComponent<MissionsCanvasController>());
		}
	}
	#endregion Down UI buttons
	
	#region Private Utitity Functions
	private void SwitchToStartScene() {
		Toolbox.Instance.sceneSwitcher.SwitchToStartScene(true);
	}

	private void ShowUI() {
		// Acts only after HideUI has set Disappear, so repeated closes don't replay the appear
		// animation or re-enable buttons twice.
		if (levelsSceneMainCanvas.GetComponent<Animator>().GetBool("Disappear")) {
			levelsSceneMainCanvas.GetComponent<Animator>().SetBool("Disappear", false);

			downUIBlock.GetComponent<DownUIBlockController>().EnableButtons();
			
			downUIBlock.GetComponent<ObjectAppear>().AnimateAppearNow();
		}
	}

	void FinishedSharing(eShareResult _result)
	{
	}

	private void ShowSettingsScreen() {
		// Passing false to SetParent keeps the prefab's local layout instead of its world position
		// under the main canvas.
		_settingsCanvas = Instantiate(_settingsPrefab);
		_settingsCanvas.GetComponent<RectTransform>().SetParent(levelsSceneMainCanvas.transform, false);

		_settingsCanvas.GetComponent<Animator>().SetTrigger("Appear");

		Toolbox.Instance.soundManager.PlayPopupSound();
	}

	private void ShowShopScreen() {
		// Subscription and discount states are refreshed before the shop is instantiated, so the
		// new shop builds from current values.
		Toolbox.Instance.inAppManager.CheckSubscriptionValidity();
		Toolbox.Instance.specialOfferManager.CheckAndSwitchDiscountState();

		_shopCanvas = Instantiate(_shopPrefab);
		_shopCanvas.GetComponent<RectTransform>().SetParent(levelsSceneMainCanvas.transform, false);
		
		_shopCanvas.GetComponent<Animator>().SetTrigger("Appear");

		Toolbox.Instance.soundManager.PlayPopupSound();
	}

	private void ShowFBLeaderboardScreen() {
		ShowSpecialScreen(FBLBCanvasPortraitPrefab, FBLBCanvasLandscapePrefab);
	}

	private void ShowInboxSwapScreen() {
		_inboxCanvas = Instantiate(_inboxSwapPrefab);
		_inboxCanvas.GetComponent<RectTransform>().SetParent(levelsSceneMainCanvas.transform, false);

		_inboxCanvas.GetComponent<Animator>().SetTrigger("Appear");

		Toolbox.Instance.soundManager.PlayPopupSound();
	}

	private void ShowMissionsScreen() {
		Toolbox.Instance.missionsManager.CheckMissionsForCompletition();
		ShowSpecialScreen(missionsCanvasPortraitPrefab, missionsCanvasLandscapePrefab);
	}

	/// <summary>
	/// Builds one copy under each orientation canvas, stretched to fill it: zero offsets with
	/// anchors 0 to 1 cover the whole parent. The previous pair's references are overwritten, so
	/// SpecialScreenClosed can destroy only the latest pair.
	/// </summary>
	private void ShowSpecialScreen(GameObject specialScreenPrefabPortrait, GameObject specialScreenPrefabLandscape) {
		_specialCanvP = Instantiate(specialScreenPrefabPortrait);
		RectTransform srtp = _specialCanvP.GetComponent<RectTransform>();
		srtp.SetParent(portraitMainCanvas.transform, false);
		srtp.localScale = Vector3.one;
		srtp.anchorMin = Vector2.zero;
		srtp.anchorMax = Vector2.one;
		srtp.offsetMin = Vector2.zero;
		srtp.offsetMax = Vector2.zero;

		_specialCanvL = Instantiate(specialScreenPrefabLandscape);
		RectTransform srtl = _specialCanvL.GetComponent<RectTransform>();
		srtl.SetParent(landscapeMainCanvas.transform, false);
		srtl.localScale = Vector3.one;
		srtl.anchorMin = Vector2.zero;
		srtl.anchorMax = Vector2.one;
		srtl.offsetMin = Vector2.zero;
		srtl.offsetMax = Vector2.zero;

		// The copy under an inactive orientation canvas gets no Appear trigger.
		if (portraitMainCanvas.gameObject.activeSelf) {
			_specialCanvP.GetComponent<Animator>().SetTrigger("Appear");
		}
		if (landscapeMainCanvas.gameObject.activeSelf) {
			_specialCanvL.GetComponent<Animator>().SetTrigger("Appear");
		}

		Toolbox.Instance.soundManager.PlayPopupSound();
	}

	#endregion Private Utitity Functions

	/// <summary>
	/// Called from Start, so the missions-button tutorial can begin as soon as the scene opens at
	/// level 4's tutorial step.
	/// </summary>
	private void CheckTutorialSwitchState() {
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_4_LightLevelsButton && !Toolbox.Instance.statePersister.TutorialFinishedAll) {
			Toolbox.Instance.tutorialManager.StartLevelsSceneShowMissionsButton(missionsButton.transform);
		}
	}

	/// <summary>
	/// At tutorial step Zero, and only when the active scene is StartScene, the back, settings,
	/// roulette and missions buttons are hidden. This is the one place these buttons are
	/// deactivated.
	/// </summary>
	private void CheckTutorialButtonsState() {
		if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Zero) {
			if (SceneManager.GetActiveScene().name == "StartScene") {
				backButton.SetActive(false);
				settingsButton.SetActive(false);
				rouletteButton.SetActive(false);
				missionsButton.SetActive(false);
			}
		}
	}
}
