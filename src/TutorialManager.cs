/*
 * Runs a linear, step-gated tutorial that persists across scenes. Public step methods advance
 * currentTutorialStep only when the step they expect is current, and then show comments, a
 * highlight light and a pointing hand. Comments are tracked in three places: the _commentObjects
 * list, the _singleComment slot, and overlay Hashtables that remember a world parent and offset.
 * While _waitingForTouch is set, each press advances all of them to their next string. A
 * world-space moving hand loops along a DOTween path and drops pooled light disks, while a UI
 * "indefinite" hand sits on a target; after a RotationManager rotation the light, hand and overlay
 * comments are re-placed one frame later. InitTutorialManager, run from Start, creates the lists
 * and the StatePersister reference that the other methods use.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using EZObjectPools;
using I2.Loc;


/// <summary>
/// Registers itself as Toolbox.Instance.tutorialManager in Awake, so other scenes reach it through
/// Toolbox rather than by reference.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// World selects the world comment prefabs, placed by localPosition; Screen selects the UI
	/// prefabs, placed by anchoredPosition.
	/// </summary>
	public enum CommentParent {World, Screen};
	/// <summary>
	/// The Up/Down part chooses the up or down prefab; the four diagonal values also set
	/// CommentController.side, while Up and Down keep the prefab's own side.
	/// </summary>
	public enum CommentDirection {RightUp,RightDown,LeftUp,LeftDown,Up,Down};
	private const float kTutorialLightShowTime = .5f;

        #region Inspector Varialbes
        /// <summary>
        /// Moved to screen positions; visibility is driven by the "Show" bool on its Animator,
        /// which is fetched in InitTutorialManager.
        /// </summary>
        [SerializeField]
	RectTransform				_tutorialLight;

	[Header("Comment Prefabs UI")]
	public GameObject			upCommentUI;
	public GameObject			downCommentUI;

	[Header("Comment Prefabs World")]
	public GameObject			upComment;
	public GameObject			downComment;

	[Space]
	public EZObjectPool 		lightDiskPool;
	public GameObject 			handPrefabWorld;
	public GameObject			handIndefinitePrefabUI;
	/// <summary>
	/// Delay before the moving hand returns to its start point; handTimeToMoveToStart is the
	/// duration of that return.
	/// </summary>
	public float				handMovePause = .5f;
	public float				handTimeToMoveToStart = .5f;

	/// <summary>
	/// Added to every local point in PrepareAndStartMovingHandInWorldByPoints; e.g. point (1,0,0)
	/// with offset (0,-0.5,0) becomes (1,-0.5,0).
	/// </summary>
	public Vector3				handOffset;

	[SerializeField]
	Color						_errorCommentColor;
	[SerializeField]
	Color						_errorTextColor;

	[Space]
	public WWConstants.TutorialStep currentTutorialStep;
        #endregion



        #region Variables
        private GameObject				_movingHand;
	private GameObject 				_indefiniteHand;

	/// <summary>
	/// Set by ShowComment and the moving hand; while true, a mouse-down in Update runs
	/// ProcessTouchStart.
	/// </summary>
	private bool					_waitingForTouch;

	/// <summary>
	/// Non-single comments; destroyed entries stay as null until UpdateCommentsToNextStrings prunes
	/// them.
	/// </summary>
	private List<GameObject>		_commentObjects;
	/// <summary>
	/// At most one comment is held here; a new single comment destroys the previous one.
	/// </summary>
	private GameObject				_singleComment;

	private float					_movingHandTime;
	/// <summary>
	/// Path in the hand parent's local space, with handOffset already applied; index 0 is the start
	/// point that both the restart and the return tween use.
	/// </summary>
	private Vector3[]				_movingHandPoints;
	private GameObject    			_movingHandLightDisk;
	[HideInInspector]
	public bool						canContinueRewardPotTutorial	= true;
	private Animator 				_movingHandAnimator;
	/// <summary>
	/// Cleared by HideMovingHand so a tween still finishing does not keep dropping disks.
	/// </summary>
	private bool					_spawnLightDisks;

	private Animator				_indefiniteHandAnimator;

	private bool					_touching;

	private Camera					_mainCamera;

	private Animator				_tutorLightAnimator;

	private Transform				_bonesWorld;
	private Transform				_framesScreen;

	private Vector3[]				_currentHandPoints;
	private float					_currentHandTime;

	/// <summary>
	/// Remembered so UpdateIndefiniteHandPosition can re-place the hand after a rotation.
	/// </summary>
	private Transform				_currentHandParent;
	private Vector3					_currentHandOffset;

	/// <summary>
	/// Light target, offset and space, kept so MoveAllByRotationCorutine can re-project the light.
	/// </summary>
	private Transform				_currentLightPointObject;
	private Vector3					_currentLightPointOffset;
	private bool					_usingWorldForLight;

	private Tweener					_moveHandTween;
	private float 					_commentYOffsetScreen;

	/// <summary>
	/// Each entry holds "obj" (the comment), "parent" (world Transform) and "offset" (Vector3),
	/// read back by the rotation coroutine.
	/// </summary>
	private List<Hashtable>			_overlayCommentObjects;

	[Header("Test")]
	[SerializeField]
	bool							_skipTutorial;
	private RectTransform 			_shopElLand;
	private RectTransform			_shopElPort;

	private RectTransform			_shopElLandButton;
	private RectTransform			_shopElPortButton;

	/// <summary>
	/// Placed once and never tracked; a rotation destroys it instead of moving it.
	/// </summary>
	private GameObject				_unMovebleScreenComment;
	private Transform				_hintsButton;
	private Transform				_levelsButton;
	private Transform				_rouletteButton;
	private StatePersister			_sp;

	private MissionsCanvasController	_portraitMissCanvas;
	private MissionsCanvasController	_landMissCanvas;

	private PopupRouletteController 	_rouletteController;
	private bool 						_showingIceTutorial;

	private bool						_showingHelpingHand;
	private bool 						_showingBagTutorial;
	private bool 						_showingRouletteTutorial;
	private bool						_showingHelpingHandSecondPack;

	/// <summary>
	/// RotationManager GameObject, cached once found by name.
	/// </summary>
	private GameObject					_rm;
        #endregion


        #region Properties
        public bool ShowingBagTutorial { get { return _showingBagTutorial; } set { _showingBagTutorial =value; } }
	public bool  ShowingRouletteTutorial { get { return _showingRouletteTutorial;} }
        #endregion

        #region Methods

        #region MonoBehaviour Callbacks
        private void Awake()
	{
		// Kept alive across scene loads so the step state carries from level scenes into the
		// levels and missions scenes.
		DontDestroyOnLoad(gameObject);
		Toolbox.Instance.tutorialManager = this;
	}

	/// <summary>
	/// Runs InitTutorialManager on the first frame, after Awake; yield break ends the coroutine at
	/// once.
	/// </summary>
	IEnumerator Start ()
	{
		InitTutorialManager();
		yield break;
	}

	/// <summary>
	/// Because of the else-if, a release is checked only when the press branch did not run this
	/// frame. The second-pack hand is hidden on any press, whether or not _waitingForTouch is set.
	/// </summary>
	void Update()
	{
		if (_waitingForTouch && Input.GetMouseButtonDown(0))
		{
			ProcessTouchStart();
		}
		else if (Input.GetMouseButtonUp(0))
		{
			ProcessTouchEnd();
		}
		if (_showingHelpingHandSecondPack && Input.GetMouseButtonDown(0))
		{
			_showingHelpingHandSecondPack = false;
			HideIndefiniteHand();
		}
	}

	/// <summary>
	/// Reports the animator flag, not whether the light has finished animating in or out.
	/// </summary>
	public bool TutorialLightAnimatorActive()
	{
		return _tutorLightAnimator.GetBool("Show");
	}

	public bool AnyCommentVisible()
	{
                return _commentObjects.Count > 0;
        }
        #endregion

        #region Public Methods
        #region Indefinite Hand
        /// <summary>
        /// Always replaces the previous hand with a fresh instance, then positions it relative to
        /// parent and starts the "PressIndefinite" loop.
        /// </summary>
        public void ShowIndefiniteHandAt(Transform parent, Vector3 offset)
	{
        
		CreateIndefiniteHandUI();

		_indefiniteHand.gameObject.SetActive(true);

		_currentHandParent 	= parent;
		_currentHandOffset 	= offset;
		UpdateIndefiniteHandPosition();
		_indefiniteHandAnimator.SetBool("PressIndefinite", true);
	}

	/// <summary>
	/// The normal path fires "Hide" and destroys the object after 0.3 s so the hide animation can
	/// play; quick destroys it at once. Does nothing if no hand exists.
	/// </summary>
	public void HideIndefiniteHand(bool quick = false)
	{
		if (_indefiniteHandAnimator != null && _indefiniteHand != null)
		{
			if (!quick) 
			{
				_indefiniteHandAnimator.SetTrigger("Hide");
				Destroy(_indefiniteHand, .3f);
			}
			else
			{
				Destroy(_indefiniteHand);
			}
		}
	}
        #endregion

        #region Moving Hand
        /// <summary>
        /// Rebuilds the hand, copies the points with handOffset added, reparents, and starts the
        /// loop at point 0.
        /// </summary>
        public void PrepareAndStartMovingHandInWorldByPoints(Vector3[] localPoints, float time, Transform parent)
	{
		CreateMovingHand();

		_waitingForTouch = true;


		_movingHandTime   = time;
		_movingHandPoints = new Vector3[localPoints.Length];
		for (int i = 0; i < localPoints.Length; i++)
		{
			_movingHandPoints[i] = localPoints[i] + handOffset;
		}
		// Assigning transform.parent keeps world position, but ShowMovingHandFromStartPoint then
		// sets localPosition, so the points are read in parent space.
		_movingHand.transform.parent = parent;

		ShowMovingHandFromStartPoint();
	}

	/// <summary>
	/// Kills any running tween first so two loops never drive the hand at once; does nothing once
	/// the hand is destroyed.
	/// </summary>
	public void ShowMovingHandFromStartPoint()
	{
		if (_movingHand != null)
		{
                        if (_moveHandTween != null)
			{
				_moveHandTween.Kill();
			}
			_spawnLightDisks = true;
			_movingHand.transform.localPosition = _movingHandPoints[0];
			_movingHand.GetComponent<TutorialMovingHandController>().Show();
			MoveHandPhaseOne();
		}
	}

	/// <summary>
	/// Keeps the hand object, so a later ShowMovingHandFromStartPoint (e.g. on touch end) can
	/// restart it.
	/// </summary>
	public void HideMovingHand()
	{
		if (_movingHand != null)
		{
			if (_moveHandTween != null)
			{
				_moveHandTween.Kill();
			}
			_spawnLightDisks = false;
			_movingHand.GetComponent<TutorialMovingHandController>().Hide();
		}
	}

	/// <summary>
	/// Destroys the hand; after that, ShowMovingHandFromStartPoint finds it null and does nothing
	/// until CreateMovingHand runs again.
	/// </summary>
	public void StopMovingHand()
	{
		if (_movingHand != null)
		{
			if (_moveHandTween != null)
			{
				_moveHandTween.Kill();
			}
		 	Destroy(_movingHand);
		}
	}
        #endregion

        #region Comments
        /// <summary>
        /// Adds offset to the virtual parent's current position once; the comment is not re-placed
        /// later, but UpdateCommentsToNextStrings advances it.
        /// </summary>
        public CommentController ShowOneUnMovebleScreenCommentInOverlay(Transform virtualScreenParent, Vector3 screenOffset, string[] commentStrings, CommentDirection dir)
	{
		GameObject gComment = null;
		
		GetNewComment(dir, CommentParent.Screen, ref gComment);

		gComment.transform.SetParent(transform, false);

		Vector3 pos = virtualScreenParent.position + screenOffset;
		gComment.transform.position = pos;
	
		gComment.GetComponent<CommentController>().MultistringText = commentStrings;
		
		_unMovebleScreenComment = gComment;

		return gComment.GetComponent<CommentController>();
	}


	/// <summary>
	/// Projects the world point to screen space because the comment is a child of this UI object;
	/// the parent and offset are stored so a rotation can project it again.
	/// </summary>
	public CommentController ShowCommentInOverlay(Transform virtualWorldParent, Vector3 worldOffset, string[] commentStrings, CommentDirection dir)
	{

		GameObject gComment = null;
		
		GetNewComment(dir, CommentParent.Screen, ref gComment);


		// _mainCamera must be set before WorldToScreenPoint below.
		CheckCamera();		

		gComment.transform.SetParent(transform, false);

		Vector3 pos = virtualWorldParent.transform.position + worldOffset;
		pos = _mainCamera.WorldToScreenPoint(pos);
		gComment.transform.position = pos;

		Hashtable comment = new Hashtable();

		comment.Add("obj", gComment);
		comment.Add("parent", virtualWorldParent);
		comment.Add("offset", worldOffset);

		_overlayCommentObjects.Add(comment);		

		gComment.GetComponent<CommentController>().MultistringText = commentStrings;

		return gComment.GetComponent<CommentController>();
	}

	/// <summary>
	/// Sets _waitingForTouch so the next press advances the comment's strings. SetParent with
	/// worldPositionStays false makes commentLocalPos relative to parent.
	/// </summary>
	public CommentController ShowComment(Vector3 commentLocalPos, string[] commentStrings, CommentDirection dir, CommentParent cp, Transform parent, bool single = false, bool error = false, bool rebuilLayParent = false)
	{
		_waitingForTouch 	= true;

		GameObject gComment = null;
		GetNewComment(dir, cp, ref gComment);


		gComment.transform.SetParent(parent, false);

		if (rebuilLayParent)
		{
			// Refreshes canvas layouts so the parent has its final layout before anchoredPosition
			// is set.
			Canvas.ForceUpdateCanvases();
		}

		if (cp == CommentParent.World)
		{
			gComment.transform.localPosition = commentLocalPos;
		}
		else
		{
			// Only x and y are copied; the z of commentLocalPos is ignored for screen comments.
			Vector2 p = gComment.GetComponent<RectTransform>().anchoredPosition;
			p.x = commentLocalPos.x;
			p.y = commentLocalPos.y;
			gComment.GetComponent<RectTransform>().anchoredPosition = p;
		}
		
		gComment.GetComponent<CommentController>().MultistringText = commentStrings;
		
		if (!single)
		{
			_commentObjects.Add(gComment);
		}
		else
		{
			if (_singleComment != null)
			{
				Destroy(_singleComment);
			}
			_singleComment = gComment;
		}

		if (error)
		{
			gComment.GetComponent<CommentController>().CommentColor = _errorCommentColor;
			gComment.GetComponent<CommentController>().TextColor = _errorTextColor;
		}

		return gComment.GetComponent<CommentController>();
	}
        #endregion

        #region Light
        /// <summary>
        /// Binds the rotation listener in the current scene, projects objectToBind plus offset to
        /// screen, and records it as a world-space light for later re-projection.
        /// </summary>
        public void ShowTutorialLightAtWorldPos(Transform objectToBind, Vector3 offset, float lightXScale = 1f, float lightYScale = 1f)
	{
		BindRotationManager();
		CheckCamera();
		_usingWorldForLight = true;
		_currentLightPointObject = objectToBind;
		_currentLightPointOffset = offset;
		Vector3 pos = objectToBind.position + offset;
		_tutorialLight.position = _mainCamera.WorldToScreenPoint(pos);
		_tutorLightAnimator.SetBool("Show", true);
		_tutorialLight.GetComponent<RectTransform>().localScale = new Vector3(lightXScale, lightYScale, 1);
	}

	/// <summary>
	/// The target's position is used as a screen position directly, with z zeroed; the scale
	/// stretches the light, e.g. (5,1) for a wide row.
	/// </summary>
	public void ShowTutorialLightAtScreenPos(Transform objectToBind, Vector3 offset, float xScale = 1, float yScale = 1)
	{
		_usingWorldForLight =false;
		BindRotationManager();
		_currentLightPointObject = objectToBind;
		_currentLightPointOffset = offset;
		Vector3 pos = objectToBind.position + offset;
		pos.z = 0;
		_tutorialLight.position = pos;
		_tutorLightAnimator.SetBool("Show", true);
		_tutorialLight.GetComponent<RectTransform>().localScale = new Vector3(xScale, yScale, 1);
	}

	public void HideTutorialLight()
	{
		_tutorLightAnimator.SetBool("Show", false);
	}
        #endregion

        #region Auxilarry
        /// <summary>
        /// Prunes destroyed comments from both lists first, then moves every live comment
        /// (unmovable, list, overlay, single) to its next string.
        /// </summary>
        public void UpdateCommentsToNextStrings()
	{
		_commentObjects.RemoveAll(item => item == null);
		ClearOverlayCommentsList();
		if (_unMovebleScreenComment != null)
		{
			_unMovebleScreenComment.GetComponent<CommentController>().ShowNextString();
		}
		foreach (GameObject item in _commentObjects)
		{
			item.GetComponent<CommentController>().ShowNextString();
		}
		foreach (var item in _overlayCommentObjects)
		{
			GameObject g = item["obj"] as GameObject;
			if (g != null)
			{
				g.GetComponent<CommentController>().ShowNextString();
			}
		}

		if (_singleComment != null)
		{	
			_singleComment.GetComponent<CommentController>().ShowNextString();
		}
	}

	public void MoveAllByRotation()
	{
		this.StartCoroutine(MoveAllByRotationCorutine());
	}

	IEnumerator MoveAllByRotationCorutine()
	{
		yield return null;//если не поставить, то будет действовать еще старая система координат
		// The unmovable comment is destroyed rather than moved; in the missions step,
		// UpdateTutorialLightAndHandForMissions rebuilds light, hand and that comment for the
		// canvas now in use.
		ClearOverlayCommentsList();
		if (_unMovebleScreenComment != null)
		{
			Destroy(_unMovebleScreenComment);
		}

		if (currentTutorialStep == WWConstants.TutorialStep.ShowMissionsAndTakeTutorialEnd)
		{
			UpdateTutorialLightAndHandForMissions();
		}

		// Only a showing light is re-placed, using the same world or screen rule that placed it.
		if (_tutorLightAnimator.GetBool("Show"))
		{
			if (_usingWorldForLight)
			{
				CheckCamera();
				_tutorialLight.position = _mainCamera.WorldToScreenPoint(_currentLightPointObject.position + _currentLightPointOffset);
			}
			else
			{
				Vector3 pos = _currentLightPointObject.position + _currentLightPointOffset;
				pos.z = 0;
				_tutorialLight.position = pos;
			}

		}
		if (_indefiniteHand != null)
		{
			UpdateIndefiniteHandPosition();
		}
		
		CheckCamera();
		
		// Re-projects every overlay comment from its stored parent and offset with the new camera
		// geometry.
		foreach (var item in _overlayCommentObjects)
		{
			GameObject g = item["obj"] as GameObject;
			Transform pTr = item["parent"] as Transform;
			Vector3 offset = (Vector3)item["offset"];
			
			Vector3 pos = pTr.transform.position + offset;
			pos = _mainCamera.WorldToScreenPoint(pos);
			g.transform.position = pos;
		}
	}


	/// <summary>
	/// Called from outside when bag-tutorial cleanup may be due; the flag itself stays set until
	/// ResetFlags or the setter clears it.
	/// </summary>
	public void CheckIfNeedToFinishBagTutorial()
	{
		if (_showingBagTutorial)
		{
			HideTutorialLight();
			HideIndefiniteHand();
		}
	}

	/// <summary>
	/// Clearing the ice flag lets ShowTutorialForIceBones show its comment again.
	/// </summary>
	public void ResetFlags()
	{
		_showingIceTutorial = false;
		_showingBagTutorial = false;
	}
        #endregion

        #region Show New Hints Tutorial
        /// <summary>
        /// Update hides this hand on the next press, since _showingHelpingHandSecondPack is set.
        /// </summary>
        public void ShowHelpingHandForSecondPack(Transform secondPack)
        {
                _showingHelpingHandSecondPack = true;	
                BindRotationManager();
                ShowIndefiniteHandAt(secondPack, new Vector3(0,-1,0));
        }
        #endregion

        #region Level Start Tutorial
        #region Level1
        /// <summary>
        /// The step-started event (1) is registered on every call; the comment appears only when
        /// the step is FirstStart, 3.2 units above the bones container.
        /// </summary>
        public void StartLevel1_Phase1_ShowClosedEmptyFramesAndBones(Transform framesContainerScreen, Transform bonesWorld)
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(1);
		CheckCamera();
		
		if (currentTutorialStep == WWConstants.TutorialStep.FirstStart)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_1_RunShowAllFirstWord;
			
			HideMovingHand();
			_bonesWorld 	= bonesWorld;			
			_framesScreen	= framesContainerScreen;
			
			string[] helpStrings = {LocalizationManager.GetTranslation("Tutorial/TutorialNew0").ToUpper()};
			CommentController cont = ShowComment(new Vector3(0,3.2f,0), helpStrings, CommentDirection.Down, CommentParent.World, _bonesWorld);
			cont.Dots = CommentController.DotsState.Cross;
		}
	}
	
	public void StartLevel1_WinScene()
	{
		if (currentTutorialStep == WWConstants.TutorialStep.Level_1_RunShowAllFirstWord)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_1_WinScene;
		}
	}
	#endregion

	#region Level2
	/// <summary>
	/// The containers are stored even when the step does not match, but the comment is shown only
	/// right after Level_1_WinScene.
	/// </summary>
	public void StartLevel2_Phase1_ColoredBone(Transform  framesContainerScreen, Transform bonesWorld)
	{		
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(2);
		_bonesWorld 	= bonesWorld;			
		_framesScreen	= framesContainerScreen;
		
		CheckCamera();
		
		if (this.currentTutorialStep == WWConstants.TutorialStep.Level_1_WinScene)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_2_RunShowAllOneColored;			
			string[] helpStrings = { LocalizationManager.GetTranslation("Tutorial/TutorialNew1").ToUpper() };
                        
                        CommentController cont = ShowComment(new Vector3(0,3.2f,0), helpStrings, CommentDirection.Down, CommentParent.World, _bonesWorld);
			cont.Dots = CommentController.DotsState.Cross;
		}					
	}
	public void StartLevel2_WinScene()
	{
		if (currentTutorialStep == WWConstants.TutorialStep.Level_2_RunShowAllOneColored)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_2_WinScene;
		}
	}
	#endregion

	#region Level3	
	/// <summary>
	/// Same pattern as level 2, with the comment 3.5 units above the bones.
	/// </summary>
	public void StartLevel3_Phase1_ShowFrames(Transform framesContainerScreen, Transform bonesWorld)
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(3);
		_bonesWorld 	= bonesWorld;			
		_framesScreen	= framesContainerScreen;
		
		CheckCamera();
		
		if (this.currentTutorialStep == WWConstants.TutorialStep.Level_2_WinScene)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_3_RunShowAllTwoFloors;
			
			        string[] helpStrings = { LocalizationManager.GetTranslation("Tutorial/TutorialNew2").ToUpper() };
			CommentController cont = ShowComment(new Vector3(0,3.5f,0), helpStrings, CommentDirection.Down, CommentParent.World, _bonesWorld);
			cont.Dots = CommentController.DotsState.Cross;
		}
	}
	
	public void StartLevel3_WinScene()
	{
		if (currentTutorialStep == WWConstants.TutorialStep.Level_3_RunShowAllTwoFloors)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_3_WinScene;
		}
	}
	#endregion

	#region Level4
	/// <summary>
	/// Подсвечиваем кнопку выхода с уровня
	/// </summary>
	/// <param name="framesContainerScreen">Frames container screen.</param>
	/// <param name="homeBookButton">Home book button.</param>
	public void StartLevel4_ShowShowFramesAndBones(Transform framesContainerScreen, Transform bonesWorld, Transform homeBookButton)
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(4);
		_bonesWorld 	= bonesWorld;			
		_framesScreen	= framesContainerScreen;
		
		CheckCamera();
		
		if (currentTutorialStep == WWConstants.TutorialStep.Level_3_WinScene)
		{
			// Setting this step makes the following call pass its own check, so one call moves
			// through two steps to Level_4_LightLevelsButton.
			this.currentTutorialStep = WWConstants.TutorialStep.Level_4_RunShowAllBeforeExit;
			StartLevel4_LightHomeBookButton(homeBookButton);
		}			
	}

	/// <summary>
	/// Persists TutorialFinishedUntillMission, marks the first three levels of pack 0 as passed,
	/// then lights the button after 0.2 s.
	/// </summary>
	public void StartLevel4_LightHomeBookButton(Transform homeBookButton)
	{
		if (currentTutorialStep == WWConstants.TutorialStep.Level_4_RunShowAllBeforeExit)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.Level_4_LightLevelsButton;
			_sp.TutorialFinishedUntillMission = true;
			MarkLevelsPassedAfterTutorial();
			StartCoroutine(StartLevel4_LightHomeBookButton_Part2(homeBookButton));

		}
	}
	#endregion

	#region Levels
	public void StartLevelsSceneShowMissionsButton(Transform missionsButton)
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(5);
		if (currentTutorialStep == WWConstants.TutorialStep.Level_4_LightLevelsButton)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.ShowLevelsSceneForMission;
			// Offsets scale with this object's RectTransform localScale, except the hand's extra
			// -100; e.g. at scale 0.5 the light offset is (52.5,-52.5) and the hand offset is
			// (69,-169).
			ShowTutorialLightAtScreenPos(missionsButton, new Vector3(105 * GetComponent<RectTransform>().localScale.x, -105 * GetComponent<RectTransform>().localScale.y, 0), 1.2f, 1.2f);
			ShowIndefiniteHandAt(missionsButton, new Vector3(138 * GetComponent<RectTransform>().localScale.x, -138 * GetComponent<RectTransform>().localScale.y - 100, 0));
		}
	}


	#endregion

	#region Missions
	/// <summary>
	/// Both orientation canvases are kept because UpdateTutorialLightAndHandForMissions picks one
	/// by aspect, again after each rotation.
	/// </summary>
	public void MissionsSceneShowMission(MissionsCanvasController portraitMissCanvas, MissionsCanvasController landMissCanvas)
	{
		if (currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneForMission)
		{
			_landMissCanvas = landMissCanvas;
			_portraitMissCanvas = portraitMissCanvas;
			this.currentTutorialStep = WWConstants.TutorialStep.ShowMissionsAndTakeTutorialEnd;
			UpdateTutorialLightAndHandForMissions();
		}
	}


	public void MissionsSceneShowGreenScreenForTutorialEnd()
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(6);
		if (currentTutorialStep == WWConstants.TutorialStep.ShowMissionsAndTakeTutorialEnd)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.ShowHintGreenScreen;
			HideTutorialLight();
			HideIndefiniteHand();
		}
	}

	/// <summary>
	/// Uses the same light and hand offsets as StartLevelsSceneShowMissionsButton.
	/// </summary>
	public void MissionsSceneLightBackButtonAfterTutorialEnd(Transform backButton)
	{
		if (currentTutorialStep == WWConstants.TutorialStep.ShowHintGreenScreen)
		{
			this.currentTutorialStep = WWConstants.TutorialStep.ShowMissionsLightBackButtonAfterTutorialEnd;
			ShowTutorialLightAtScreenPos(backButton, new Vector3(105 * GetComponent<RectTransform>().localScale.x, -105 * GetComponent<RectTransform>().localScale.y, 0), 1.2f, 1.2f);
			ShowIndefiniteHandAt(backButton, new Vector3(138 * GetComponent<RectTransform>().localScale.x, -138 * GetComponent<RectTransform>().localScale.y - 100, 0));
		}
	}


	#endregion

	#region Roulette
	/// <summary>
	/// Runs only after the back-button step; the old light and hand are hidden and the new ones
	/// appear 0.1 s later via ShowRouletteTutorial_Phase1_Part2.
	/// </summary>
	public void ShowRouletteTutorial_Phase1(Transform rouletteButton)
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(7);
		if (currentTutorialStep == WWConstants.TutorialStep.ShowMissionsLightBackButtonAfterTutorialEnd)
		{
			_showingRouletteTutorial = true;
			_rouletteButton = rouletteButton;
			currentTutorialStep = WWConstants.TutorialStep.ShowRouletteTutorial_Phase1_ShowRouletteButton;
			HideTutorialLight();
			HideIndefiniteHand();
			StartCoroutine(ShowRouletteTutorial_Phase1_Part2());
		}
	}
	
	/// <summary>
	/// Opens the roulette popup and hooks three callbacks: appearing points at the spin button,
	/// spin start hides the guides, and closing the rewards screen points at the close button. The
	/// last two unsubscribe themselves when they run.
	/// </summary>
	public void ShowRouletteTutorial_Phase2()
	{
		if (currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase1_ShowRouletteButton)
		{	
			HideTutorialLight();
			HideIndefiniteHand();
			currentTutorialStep = WWConstants.TutorialStep.ShowRouletteTutorial_Phase2_PerformRoulette;
			
			_rouletteController = Toolbox.Instance.popupManager.ShowRoulettePopupNow();
			PopupManager.OnNewHintsForRouletteScreenClosed += RouletteSpinEndedAndGotRewards;
			_rouletteController.onSpinStarted += RouletteSpinStarted;
			_rouletteController.onAppear += ShowRouletteTutorial_Phase2_Part2;
		}
	}
	#endregion
	
	#region LevelsSceneShowFirstPack
	/// <summary>
	/// _showingRouletteTutorial is cleared on every call, even when the step does not match.
	/// </summary>
	public void LevelsSceneShowFirstPackOnly()
	{
		_showingRouletteTutorial = false;
		Toolbox.Instance.facebookManager.RegisterEventTutorialStepStarted(8);
		
		if (currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase2_PerformRoulette)
		{
			// Looks up the levels scene manager by GameObject name.
			Transform firstLevelPack = GameObject.Find("LevelsSceneManager").GetComponent<LevelsSceneManager>().GetFirstPackForTutorial();
			HideTutorialLight();
			HideIndefiniteHand();
			
			currentTutorialStep = WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette;
			
			StartCoroutine(LevelsSceneShowFirstPackOnly_Part2(firstLevelPack));
		}
	}
	
	/// <summary>
	/// The short wait lets the levels scene settle before the pack's world position is projected;
	/// the hand sits one world unit below the pack.
	/// </summary>
	private IEnumerator LevelsSceneShowFirstPackOnly_Part2(Transform firstLevelPackWorld)
	{
		yield return new WaitForSeconds(.1f);
		ShowTutorialLightAtWorldPos(firstLevelPackWorld, new Vector3(0, 0, 0),	2f, 2f);
		ShowIndefiniteHandAt(firstLevelPackWorld, new Vector3(0,-1,0));
	}
	
	/// <summary>
	/// Marks the whole tutorial finished in StatePersister, so InitTutorialManager starts later
	/// sessions at TutorialEnded.
	/// </summary>
	public void LevelsSceneEndFirstPartOfTutorial()
	{
		Toolbox.Instance.facebookManager.RegisterEventTutorialFinished();
		if (currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette)
		{
			currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
			_sp.TutorialFinishedAll = true;
			HideTutorialLight();
			HideIndefiniteHand();
		}
	}
	#endregion

	#region IceTutorial
	/// <summary>
	/// Guarded by _showingIceTutorial rather than the step, so it shows once until ResetFlags
	/// clears the flag.
	/// </summary>
	public void ShowTutorialForIceBones(Transform bonesContainer)
	{
		if (!_showingIceTutorial)
		{
			_showingIceTutorial = true;
			_bonesWorld = bonesContainer;
			string[] helpStrings = { LocalizationManager.GetTranslation("Tutorial/Tutorial6").ToUpper() };
			CommentController cont = ShowComment(new Vector3(0,3.2f,0), helpStrings, CommentDirection.Down, CommentParent.World, _bonesWorld);
			cont.Dots = CommentController.DotsState.Cross;
		}
	}
	#endregion

	#region BagTutorail
	/// <summary>
	/// dontShowVideo is set on every call; the light and hand appear only after the tutorial has
	/// ended.
	/// </summary>
	public void ShowTutorialForBagButton(Transform bagTr)
	{
                 _sp.dontShowVideo = true;
		if (currentTutorialStep == WWConstants.TutorialStep.TutorialEnded)
		{
			_showingBagTutorial = true;
			ShowTutorialLightAtWorldPos(bagTr, new Vector3(0, 0, 0), 2, 2);
			ShowIndefiniteHandAt(bagTr, new Vector3(1,0,0));
		}
	}
        #endregion
        #endregion
        #endregion

        #region Private Methods
        #region Initialize
        /// <summary>
        /// Order matters: _sp and the lists must exist before any step or comment method runs, and
        /// the animator before any light call.
        /// </summary>
        private void InitTutorialManager()
	{
		_sp = Toolbox.Instance.statePersister;
		_commentObjects = new List<GameObject>();
		_overlayCommentObjects = new List<Hashtable>();
		BindRotationManager();
		
		if (!Debug.isDebugBuild)
		{
			this._skipTutorial = false;
		}
		
		// The tutorial starts only when not finished, in pack 0, below level 6, and not skipped;
		// e.g. pack 0, level 5 gives FirstStart, level 6 gives TutorialEnded.
		if(!_sp.TutorialFinishedAll && _sp.CurrentLevelPack==0 && _sp.CurrentLevel<6 && !_skipTutorial)
		{
			currentTutorialStep = WWConstants.TutorialStep.FirstStart;
		}
		else
		{
			currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
		}
		
		_tutorLightAnimator = _tutorialLight.GetComponent<Animator>();
		
		// Picks a screen comment offset by aspect bucket: 0.5625 gives 100, 0.75 gives 70, 1.33
		// gives 80, 1.78 gives 150.
		if (Camera.main.aspect < 1)
		{
			if (Camera.main.aspect > .7f)
			{
				_commentYOffsetScreen = 70;
			}
			else
			{
				_commentYOffsetScreen = 100;
			}
		}
		else if (Camera.main.aspect < 1.4f)
		{
			_commentYOffsetScreen = 80;
		}
		else
		{
			_commentYOffsetScreen = 150;
		}
	}
        #endregion

        #region Auxillary			
	/// <summary>
	/// Shows the helping hand after a three-second delay; ProcessTouchStart hides it on the next
	/// press.
	/// </summary>
	IEnumerator ShowHelpingHandForSlowPlayer()
	{
		yield return new WaitForSeconds(3);
		ShowHelpingHandNow();
	}

	void ShowHelpingHandNow()
	{
		_showingHelpingHand = true;
		ShowIndefiniteHandAt(transform, new Vector3(0,0,0));
	}

	/// <summary>
	/// Mirror of the other button offsets, to the left; the hand offset here is not scaled.
	/// </summary>
	IEnumerator ShowRouletteTutorial_Phase1_Part2()
	{
		yield return new WaitForSeconds(.1f);
		ShowTutorialLightAtScreenPos(_rouletteButton, new Vector3(-105 * GetComponent<RectTransform>().localScale.x, -105 * GetComponent<RectTransform>().localScale.y, 0),	1.2f, 1.2f);
		ShowIndefiniteHandAt(_rouletteButton, new Vector3(-100 , -180, 0));
	}


	/// <summary>
	/// Collects destroyed entries first and removes them afterwards, so the list is not changed
	/// while it is being iterated; Unity's null check reports destroyed objects as null.
	/// </summary>
	void ClearOverlayCommentsList()
	{
		List<Hashtable> removeComponents = null;
		if (_overlayCommentObjects != null)
		{
			for (int i = 0; i < _overlayCommentObjects.Count; i++)
			{
				var component = _overlayCommentObjects[i];
				GameObject gObj = (GameObject)component["obj"];
				if (gObj == null)
				{
					if (removeComponents == null)
					{
						removeComponents = new List<Hashtable>();
					}
					removeComponents.Add(component);
				}
			}

			if (removeComponents != null)
			{
				for (int i = 0; i < removeComponents.Count; i++)
				{
					_overlayCommentObjects.Remove(removeComponents[i]);
				}
				removeComponents.Clear();
			}
		}
	}
		

	/// <summary>
	/// Hides the guides as soon as the spin begins.
	/// </summary>
	void RouletteSpinStarted()
	{
		if (_rouletteController != null)
		{
			_rouletteController.onSpinStarted -= RouletteSpinStarted;
		}
		HideIndefiniteHand();
		HideTutorialLight();
	}			
	
	/// <summary>
	/// Points light and hand at the popup's close button once the rewards screen closes.
	/// </summary>
	void RouletteSpinEndedAndGotRewards()
	{
		PopupManager.OnNewHintsForRouletteScreenClosed -= RouletteSpinEndedAndGotRewards;
		ShowTutorialLightAtScreenPos(_rouletteController.closeButton.transform, Vector3.zero, 1, 1);
		ShowIndefiniteHandAt(_rouletteController.closeButton.transform, new Vector3(0,-100, 0));
	}
	
	void ShowRouletteTutorial_Phase2_Part2()
	{
		StartCoroutine(ShowRouletteTutorial_Phase2_Part3());
	}
	
	/// <summary>
	/// Waits 0.2 s after the popup appears before placing the light (2 by 1.5) and hand on the spin
	/// button.
	/// </summary>
	IEnumerator ShowRouletteTutorial_Phase2_Part3()
	{
		yield return new WaitForSeconds(.2f);
		ShowTutorialLightAtScreenPos(_rouletteController.spinButton.transform, Vector3.zero, 2f, 1.5f);
		ShowIndefiniteHandAt(_rouletteController.spinButton.transform, new Vector3(100,0, 0));
	}
	
	/// <summary>
	/// Marks levels 0, 1 and 2 of pack 0 as passed.
	/// </summary>
	void MarkLevelsPassedAfterTutorial()
	{
		for (int i = 0; i < 3; i++)
		{
			_sp.SetLevelAsPassed(0, i);
		}
	}



	/// <summary>
	/// Places a screen comment 150 units above the hint button; ShowComment also sets
	/// _waitingForTouch.
	/// </summary>
	public void ShowHintOnHintButton(Transform hintsButtonTransform)
	{
		string[] helpStrings = { LocalizationManager.GetTranslation("Tutorial/Tutorial7hint").ToUpper()};
		CommentController cont = ShowComment(new Vector3(0,150,0), helpStrings, CommentDirection.LeftDown, CommentParent.Screen, hintsButtonTransform);
		cont.Dots = CommentController.DotsState.Cross;
	}


	IEnumerator StartLevel4_LightHomeBookButton_Part2(Transform homeBookButton)
	{
		yield return new WaitForSeconds(.2f);
		ShowTutorialLightAtScreenPos(homeBookButton, Vector3.zero, 1.5f, 1.5f);
		ShowIndefiniteHandAt(homeBookButton, new Vector3(0, 0, 0));
	}

	/// <summary>
	/// Uses the landscape canvas when aspect is above 1, otherwise the portrait one. A solved index
	/// of -1 ends the tutorial at once and shows nothing.
	/// </summary>
	void UpdateTutorialLightAndHandForMissions()
	{
		CheckCamera();

		RectTransform missElement;
		RectTransform missButtonElement;
		bool landscape = false;
		if (_mainCamera.aspect > 1)
		{		
			int solvedNumber = _landMissCanvas.GetSolvedElementIndex();
			if (solvedNumber == -1)
			{
				_sp.TutorialFinishedAll = true;
				currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
				return;
			}
			missElement = _landMissCanvas.GetElementNumber(solvedNumber);
			missButtonElement = _landMissCanvas.GetElementButtonNumber(solvedNumber);
		}
		else
		{
			int solvedNumber = _portraitMissCanvas.GetSolvedElementIndex();
			if (solvedNumber == -1)
			{
				_sp.TutorialFinishedAll = true;
				currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
				return;
			}
			missElement = _portraitMissCanvas.GetElementNumber(solvedNumber);
			missButtonElement = _portraitMissCanvas.GetElementButtonNumber(solvedNumber);
		}
		
		// A 5 by 1 light spans the mission row, the hand sits at (130,-80) from its button, and
		// the comment 50 units above the row.
		ShowTutorialLightAtScreenPos(missElement, Vector3.zero, 5, 1);
		
		ShowIndefiniteHandAt(missButtonElement, new Vector3(130,-80,0));
		
		CommentController cont = ShowOneUnMovebleScreenCommentInOverlay(missElement, new Vector3(0, 50,0), new string[]{LocalizationManager.GetTranslation("Tutorial/Tutorial5").ToUpper()}, CommentDirection.Down);
		cont.Dots = CommentController.DotsState.Cross;
		
	}

	/// <summary>
	/// Instantiates the prefab through the ref argument: direction chooses up or down, cp chooses
	/// the UI or world variant, and the diagonal directions also set the side.
	/// </summary>
	void GetNewComment(CommentDirection dir, CommentParent cp, ref GameObject comment)
	{
		if (dir == CommentDirection.RightUp)
		{	
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(upCommentUI);	
			}
			else
			{
				comment = Instantiate(upComment);	
			}
			comment.GetComponent<CommentController>().side = CommentController.Side.Right;
		}
		else if (dir == CommentDirection.LeftUp)
		{
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(upCommentUI);	
			}
			else
			{
				comment = Instantiate(upComment);	
			}
			comment.GetComponent<CommentController>().side = CommentController.Side.Left;
		}
		else if (dir == CommentDirection.RightDown)
		{	
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(downCommentUI);	
			}
			else
			{
				comment = Instantiate(downComment);	
			}
			comment.GetComponent<CommentController>().side = CommentController.Side.Right;
		}
		else if (dir == CommentDirection.Up)
		{
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(upCommentUI);	
			}
			else
			{
				comment = Instantiate(upComment);	
			}
		}
		else if (dir == CommentDirection.Down)
		{
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(downCommentUI);	
			}
			else
			{
				comment = Instantiate(downComment);	
			}
		}
		else
		{
			if (cp == CommentParent.Screen)
			{
				comment = Instantiate(downCommentUI);	
			}
			else
			{
				comment = Instantiate(downComment);	
			}
			comment.GetComponent<CommentController>().side = CommentController.Side.Left;
		}
	}

	/// <summary>
	/// A parent with a RectTransform is already in screen space, so the offset is added directly. A
	/// parent without one is treated as world space, and parent plus offset is projected through
	/// the camera; e.g. offset (0,-1,0) puts the hand one world unit below the target.
	/// </summary>
	void UpdateIndefiniteHandPosition()
	{
		RectTransform indRect = _indefiniteHand.GetComponent<RectTransform>();
		RectTransform parRect = _currentHandParent.GetComponent<RectTransform>();
		if (indRect == null || (indRect != null && parRect != null) )
		{		
			_indefiniteHand.transform.position = parRect.position + _currentHandOffset;
		}
		else if (indRect != null && parRect == null)
		{
			CheckCamera();
			_indefiniteHand.transform.position = _mainCamera.WorldToScreenPoint(_currentHandParent.transform.position + _currentHandOffset);		
		}
	}
	


	/// <summary>
	/// Called by name through Invoke, and directly from MoveHandPhaseTwo.
	/// </summary>
	void DisableHandLightDisk()
	{
		if (_movingHandLightDisk != null)
		{
			_movingHandLightDisk.SetActive(false);
		}
	}

	void EnableHandLightDisk()
	{
		if (_movingHandLightDisk != null)
		{
			_movingHandLightDisk.SetActive(true);
		}
	}

	#region Hand Moving Logic

	/// <summary>
	/// After a 0.5 s delay the hand moves along the linear path over _movingHandTime, dropping a
	/// disk on each update; the disk child appears 0.4 s in. On completion it starts phase two, and
	/// the two phases loop until the tween is killed.
	/// </summary>
	void MoveHandPhaseOne()
	{
		Invoke("EnableHandLightDisk", .4f);
		_movingHandAnimator.SetBool("Pressed", true);
		_moveHandTween = _movingHand.transform.DOLocalPath(_movingHandPoints, _movingHandTime, PathType.Linear, PathMode.Full3D, 10).OnUpdate(HandMoving).SetDelay(.5f).SetEase(Ease.Linear).OnComplete(MoveHandPhaseTwo);
	}

	/// <summary>
	/// Releases the press, pauses handMovePause, then returns to point 0 over
	/// handTimeToMoveToStart; with defaults and time 2 one cycle lasts 0.5+2+0.5+0.5 = 3.5 s.
	/// </summary>
	void MoveHandPhaseTwo()
	{
		DisableHandLightDisk();
		_movingHandAnimator.SetBool("Pressed", false);
		_moveHandTween = _movingHand.transform.DOLocalMove(_movingHandPoints[0], handTimeToMoveToStart).SetDelay(handMovePause).SetEase(Ease.Linear).OnComplete(MoveHandPhaseOne);
	}

	/// <summary>
	/// Disks appear at the hand's world position; disable time is the disk's timeToHide plus 0.1 s,
	/// so it turns off just after its hide time. If the pool yields nothing, that update spawns no
	/// disk.
	/// </summary>
	void HandMoving()
	{
		GameObject disk;
		if(_spawnLightDisks)
		{
			if (lightDiskPool.TryGetNextObject(_movingHand.transform.position, Quaternion.identity, out disk))
			{
				disk.name = "LD";
				disk.GetComponent<TimedDisable>().DisableTime = disk.GetComponent<LightDiskController>().timeToHide + 0.1f; 
			}
		}
	}
	#endregion
	#endregion

	#region Preparers
	/// <summary>
	/// Destroys any existing hand first; the prefab must have a child named "LightDisk" and an
	/// Animator.
	/// </summary>
	void CreateMovingHand()
	{
		if (_movingHand != null)
		{
			Destroy(_movingHand);
		}
		_movingHand = Instantiate(handPrefabWorld);
		_movingHandLightDisk = _movingHand.transform.Find("LightDisk").gameObject;
		_movingHandAnimator = _movingHand.GetComponent<Animator>();
	}

	/// <summary>
	/// Created inactive under this UI transform with local coordinates kept; ShowIndefiniteHandAt
	/// activates it only after creation.
	/// </summary>
	void CreateIndefiniteHandUI()
	{
		if (_indefiniteHand != null)
		{
			Destroy(_indefiniteHand);
		}
		_indefiniteHand = Instantiate(handIndefinitePrefabUI);
		_indefiniteHand.transform.SetParent(transform, false);
		_indefiniteHand.SetActive(false);
		_indefiniteHandAnimator = _indefiniteHand.GetComponent<Animator>();
	}

	/// <summary>
	/// Fetches Camera.main when nothing is cached or the cached camera has been destroyed, e.g.
	/// after a scene load.
	/// </summary>
	void CheckCamera()
	{
		if (_mainCamera == null)
		{
			_mainCamera = Camera.main;
		}
		
	}
	/// <summary>
	/// MoveAllByRotation is removed before it is added, so repeated calls keep it registered once and
	/// one rotation starts one coroutine.
	/// </summary>
	void BindRotationManager()
	{
		if (_rm == null)
		{
			// Searched by name on each call until found, then reused.
			_rm = GameObject.Find("RotationManager");
		}

		if (_rm != null) 
		{
			_rm.GetComponent<RotationManager>().onRotateNow.RemoveListener(MoveAllByRotation);
			_rm.GetComponent<RotationManager>().onRotateNow.AddListener(MoveAllByRotation);
		}
	}
	#endregion

	#region General Methods
	/// <summary>
	/// Hides the moving hand, advances every comment, and dismisses the slow-player helping hand;
	/// canContinueRewardPotTutorial is set back to true on any press.
	/// </summary>
	void ProcessTouchStart()
	{
		if (!canContinueRewardPotTutorial)
		{
			canContinueRewardPotTutorial = true;
		}
		if (_movingHandAnimator != null && !_movingHandAnimator.GetBool("PressIndefinite"))
		{
			HideMovingHand();
		}

		
		UpdateCommentsToNextStrings();
		StopCoroutine("ShowHelpingHandForSlowPlayer");
		if (_showingHelpingHand)
		{
			_showingHelpingHand = false;
			HideIndefiniteHand();
		}
	}

	/// <summary>
	/// During the three level-run steps a release does nothing; otherwise each release restarts the
	/// moving hand from its start point, if one exists.
	/// </summary>
	void ProcessTouchEnd()
	{
		if (currentTutorialStep == WWConstants.TutorialStep.Level_1_RunShowAllFirstWord || currentTutorialStep == WWConstants.TutorialStep.Level_2_RunShowAllOneColored || currentTutorialStep == WWConstants.TutorialStep.Level_3_RunShowAllTwoFloors)
		{
			return;
		}
		ShowMovingHandFromStartPoint();
	}
        #endregion

        #endregion
        #endregion
}
