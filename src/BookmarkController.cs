/*
 * Places a bookmark panel against the main camera's viewport and switches it between open and
 * closed. RepositionNow picks one of three placements from the camera aspect: portrait, wide
 * landscape, or other landscape. Each placement also moves the score object. Start records the
 * rendered heights of the up and middle sprites, and RedrawMiddle uses them to stretch the middle
 * piece between the up and down pieces on every open and close. While the component runs,
 * CheckInfoSigns refreshes the inbox sign every two seconds.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HM;
using EasyButtons;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class BookmarkController : MonoBehaviour
{
    [Header("Position")]
    public bool repositionAtStart = true;

    /// <summary>
    /// Viewport coordinates, 0 to 1 on each axis, converted with ViewportToWorldPoint to anchor the
    /// panel in portrait.
    /// </summary>
    public Vector2 normPosInPortrait;
    /// <summary>
    /// When true, landscape aspects above 1.5 anchor at the top centre of the viewport instead of
    /// at normPosInLandscape.
    /// </summary>
    [SerializeField]
    private bool differentPosForPhone = true;

    public Vector2 normPosInLandscape;

    /// <summary>
    /// World-unit Y offsets. The first two apply only in portrait, and yOffsetForIphoneXPort only
    /// below aspect 0.5. The last two apply only in the wide landscape branch, and
    /// yOffsetForIphoneXLand only above aspect 2.
    /// </summary>
    public float diffiPhoneOffsetYPort;
    public float yOffsetForIphoneXPort;
    public float diffiPhoneOffsetYLand = 1.8f;
    public float yOffsetForIphoneXLand;

    [Header("Bookmark button sprites")]
    public Sprite openedButtonSprite;
    public Sprite closedButtonSprite;
    public SpriteRenderer bmSprite;


    [SerializeField]
    private Sprite _andrGCSprite;
    

    [Header("Children")]
    public GameObject upPart;
    public GameObject middlePart;
    public GameObject downPart;
    public GameObject newInfoSign;
    public GameObject inboxSign;

    public GameObject movingBlockContainer;
    public GameObject buttonsContainer;

    public CompletedCircleController circleController;

    [SerializeField]
    private GameObject _completedText;
    [SerializeField]
    private Image _gcImage;
    

    public GameObject scoreObject;
    [Header("Score object position")]
    [SerializeField]
    private Vector3 _scoreDefLocalPosPort;
    [FormerlySerializedAs("_scoreDefLocalPosLand")]
    [SerializeField]
    private Vector3 _scoreDefLocalPosLandIPhone;
    [SerializeField]
    private Vector3 _scoreDefLocalPosLandIPad;

    [SerializeField]
    private GameObject _leadersContainer;
    [SerializeField]
    private GameObject _leadersText;
    [SerializeField]
    private GameObject _webGlLeaderButton;

    public bool Opened {
        get{ return _opened; }
    }
    private bool _opened;

    /// <summary>
    /// Measured once in Start. RedrawMiddle divides by the middle height, so it needs Start to have
    /// run first.
    /// </summary>
    private float _defMiddlePartYSize;
    private float _defUpPartYSize;

    private Camera _mainCamera;

    private void Awake()
    {
        // RepositionNow reads Camera.main again if this is still null, as when it runs before
        // Awake from the inspector button.
        _mainCamera = Camera.main;
    }


    void Start()
    {
        if (repositionAtStart)
        {
            RepositionNow();
        }

        _defMiddlePartYSize = middlePart.GetComponent<SpriteRenderer>().bounds.size.y;
        _defUpPartYSize = upPart.GetComponent<SpriteRenderer>().bounds.size.y;

        // Runs at once and then every 2 seconds. The method is looked up by its name string, so
        // renaming CheckInfoSigns stops the refresh without an error.
        InvokeRepeating("CheckInfoSigns", 0f, 2f);

        _gcImage.overrideSprite = _andrGCSprite;
    }

    public void RedrawMiddle()
    {
        // Gap between the bottom of the up part (its local Y minus its height) and the down part's
        // local Y. For example, up at 5 with height 1 and down at 0 gives a gap of 4.
        float fullYSize = upPart.transform.localPosition.y - _defUpPartYSize - downPart.transform.localPosition.y;

        // Centre sits at half the gap times 1.1 above the down part, so a gap of 4 places it at
        // 2.2 rather than 2.
        middlePart.transform.localPosition = new Vector3(middlePart.transform.localPosition.x, downPart.transform.localPosition.y + fullYSize / 2f * 1.1f, middlePart.transform.localPosition.z);

        // Y scale makes the sprite as tall as the gap: a gap of 4 and a native height of 2 give
        // scale 2. X and Z are reset to 1.
        middlePart.transform.localScale = new Vector3(1f, fullYSize / _defMiddlePartYSize, 1f);
    }

    [Button]
    public void RepositionNow()
    {
        if (_mainCamera == null) _mainCamera = Camera.main;
        // Aspect is width over height, so 1 or less counts as portrait.
        if (_mainCamera.aspect <= 1f)
        {
            Vector3 newPos = _mainCamera.ViewportToWorldPoint(normPosInPortrait);

            newPos.y += diffiPhoneOffsetYPort;

            if (_mainCamera.aspect < 0.5f)
            {
                newPos.y += yOffsetForIphoneXPort;
            }
            
            // A Vector2 viewport point converts with z 0, so the result lies on the camera plane
            // and keeps the camera's z; it is flattened to 0 here.
            newPos.z = 0;

            transform.position = newPos;

            scoreObject.transform.localPosition = _scoreDefLocalPosPort;
        }
        else
        {
            if (differentPosForPhone && _mainCamera.aspect > 1.5f)
            {
                Vector3 newPos = _mainCamera.ViewportToWorldPoint(new Vector2(0.5f, 1f));

                newPos.y += diffiPhoneOffsetYLand;

                if(_mainCamera.aspect > 2f)
                {
                    newPos.y += yOffsetForIphoneXLand;
                }

                newPos.z = 0;
                transform.position = newPos;

                scoreObject.transform.localPosition = _scoreDefLocalPosLandIPhone;
            }
            else
            {
                Vector3 newPos = _mainCamera.ViewportToWorldPoint(normPosInLandscape);
                newPos.z = 0;
                transform.position = newPos;
                // Only this branch moves the buttons container back to its parent's origin.
                buttonsContainer.transform.localPosition = new Vector3(0f, 0f, 0f);

                scoreObject.transform.localPosition = _scoreDefLocalPosLandIPad;
            }
        }
    }

    public void BMDown()
    {
        // Opening runs as a coroutine so the circle update can wait 0.2 seconds.
        StartCoroutine(BMDownCorutine());
    }
    public void BMUp()
    {
        // Closing turns the score object back on, since opening hides it above aspect 2, and then
        // re-stretches the middle part.
        bmSprite.sprite = closedButtonSprite;
        _opened = false;

        scoreObject.SetActive(true);

        RedrawMiddle();
    }

    public void GoingDown()
    {
        Toolbox.Instance.soundManager.PlayPopupSound();
        newInfoSign.SetActive(false);
    }

    public void GoingStart()
    {
        buttonsContainer.SetActive(false);
        Toolbox.Instance.soundManager.PlayPopupSound();
       
    }

    private void CheckInfoSigns()
    {
        // Shown only for a logged-in user who has pending ask or send requests. The new info sign
        // is forced off on every tick.
        inboxSign.SetActive(Toolbox.Instance.facebookManager.UserLoggedIn && (Toolbox.Instance.facebookManager.PendingAskForRequests || Toolbox.Instance.facebookManager.PendingSendRequests));
        newInfoSign.SetActive(false);
    }

    #region Corutines
    IEnumerator BMDownCorutine()
    {
        bmSprite.sprite = openedButtonSprite;
        _opened = true;

        RedrawMiddle();

        buttonsContainer.SetActive(true);

        // Above aspect 2 the score object is hidden while the panel is open; BMUp shows it again.
        if (_mainCamera.aspect > 2f)
        {
            scoreObject.SetActive(false);
        }
        

        yield return new WaitForSeconds(0.2f);

        circleController.UpdateProcents();

        UpdateBonusTextLocalization();
    }
    #endregion

    private void UpdateBonusTextLocalization()
    {
    }
}
