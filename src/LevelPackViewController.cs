/*
 * Shows one level pack on the levels scene: number texts, localized name, logo, stars, friends'
 * avatars and a look that depends on its state. Setting LevelPackNumber refreshes the texts, logo
 * and avatars. Setting LevelPackState recolors the name, sets the animator's Active flag and shows
 * or hides the selection frame. PressHandler asks LevelsSceneManager to start the pack at most
 * once per instance. AfterAnimateAction may select the pack on a one-shot StatePersister flag and
 * then starts the scene's popups.
 */
using System;
using UnityEngine;

public class LevelPackViewController : MonoBehaviour
{
    public LevelsSceneManager levelsSceneManager;

    [Header("Objects")]
    public GameObject roundButton;
    public GameObject shadow;
    public GameObject selectionFrame;
    public GameObject selectionAnimation;
    public GameObject packLogo;
    public GameObject stars;
    public TextMesh packName;
    public FBAvasContainerController avasController;

    [Header("Numbers")]
    public TextMesh numberFront;
    public TextMesh numberFrontWhite;

    public TextMesh numberBack;

    [Header("Stars")]
    public Sprite[] activeStarsSprites;
    public Sprite[] inactiveStarsSprites;

    /// <summary>
    /// A one-shot request for the Jump animation; the next change to Active or Selected uses it and
    /// clears it.
    /// </summary>
    [HideInInspector]
    public bool lastPackTrigger;

    private Animator _anim;

    private int _levelPackNumber;
    private SpriteRenderer _logoSprRend;
    /// <summary>
    /// Nothing here resets _pressed, so a view starts its pack at most once.
    /// </summary>
    private bool _pressed;

    [Header("State")]
    public LPState _levelPackState = LPState.Passive;

    public enum LPState
    {
        Active,
        Passive,
        Selected
    }

    public LPState LevelPackState
    {
        get
        {
            return _levelPackState;
        }
        set
        {
            _levelPackState = value;
            UpdateLevelPackViewByState();
        }
    }

    public int LevelPackNumber
    {
        get
        {
            return _levelPackNumber;
        }
        set
        {
            _levelPackNumber = value;
            UpdateLevelPackNumber();
        }
    }

    void Awake()
    {
        _anim = GetComponent<Animator>();
        _logoSprRend = packLogo.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Clears a pending Jump and the Active flag so neither carries over when the view is enabled
    /// again.
    /// </summary>
    void OnDisable()
    {
        _anim.ResetTrigger("Jump");
        _anim.SetBool("Active", false);
    }

    public void AfterAnimateAction()
    {
        if (Toolbox.Instance.statePersister.needToSelectNextLevelPackOnLevelsScene)
        {
            // Writes the field, not the property, so the name color and animator are not
            // refreshed; only the selection frame turns on.
            _levelPackState = LPState.Selected;
            SelectSelf();
            Toolbox.Instance.statePersister.needToSelectNextLevelPackOnLevelsScene = false;
        }
        levelsSceneManager.StartPopups();
    }

    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, transform.localScale.z);
    }

    public void SetStars(int levelsPassed)
    {
        Transform allStars = transform.Find("Stars");
        // Looks for children star0 to star9 under Stars and skips any that are missing. With
        // levelsPassed 3, star0 to star2 get a random active sprite and the rest a random inactive
        // one.
        for (int i = 0; i < 10; i++)
        {
            Transform mStar = allStars.Find("star" + i);
            if (mStar != null)
            {
                SpriteRenderer sr = mStar.gameObject.GetComponent<SpriteRenderer>();
                if (i < levelsPassed)
                {
                    sr.sprite = activeStarsSprites[UnityEngine.Random.Range(0, activeStarsSprites.Length)];
                }
                else
                {
                    sr.sprite = inactiveStarsSprites[UnityEngine.Random.Range(0, inactiveStarsSprites.Length)];
                }
            }
        }
    }

    public void PressHandler()
    {
        // A Selected pack starts even while the manager is already starting a level, an Active one
        // only when it is not. Passive packs never start.
        if (LevelPackState == LPState.Selected || (LevelPackState == LPState.Active && !levelsSceneManager.startingLevel))
        {
            if (levelsSceneManager != null && !_pressed)
            {
                _pressed = true;
                Toolbox.Instance.soundManager.PlayButtonSound();
                levelsSceneManager.StartLevelPack(LevelPackNumber);
            }
        }
    }

    private void UpdateLevelPackViewByState()
    {
        // Deselecting first means only the Selected branch leaves the frame showing.
        DeselectSelf();
        if (LevelPackState == LPState.Passive)
        {
            // Passive packs get their own name color; Active and Selected share a second one.
            packName.color = new Color(0.88235294117647058823529411764706f, 0.62352941176470588235294117647059f, 0.40784313725490196078431372549020f);
            _anim.SetBool("Active", false);
        }
        else if (LevelPackState == LPState.Active)
        {
            packName.color = new Color(0.57254901960784313725490196078431f, 0.32156862745098039215686274509804f, 0.18431372549019607843137254901961f);
            _anim.SetBool("Active", true);
            if (lastPackTrigger)
            {
                lastPackTrigger = false;
                _anim.SetTrigger("Jump");
            }
        }
        else if (LevelPackState == LPState.Selected)
        {
            packName.color = new Color(0.57254901960784313725490196078431f, 0.32156862745098039215686274509804f, 0.18431372549019607843137254901961f);
            _anim.SetBool("Active", true);
            if (lastPackTrigger)
            {
                lastPackTrigger = false;
                _anim.SetTrigger("Jump");
            }
            SelectSelf();
        }
    }

    private void UpdateLevelPackNumber()
    {
        // Shown numbers are one-based: pack 0 displays 1.
        numberFront.text = (LevelPackNumber + 1).ToString();
        numberBack.text = (LevelPackNumber + 1).ToString();
        numberFrontWhite.text = (LevelPackNumber + 1).ToString();
        // The key uses the displayed number, so pack 0 reads LevelPacks/LPName1. Spaces in the
        // translation become line breaks and then underscores become spaces, so an underscore
        // keeps two words on one line.
        string lpKeyForLoc = "LevelPacks/LPName" + numberFrontWhite.text;
        packName.text = I2.Loc.LocalizationManager.GetTranslation(lpKeyForLoc).Replace(" ", "\n");
        packName.text = packName.text.Replace("_", " ");
        _logoSprRend.sprite = Toolbox.Instance.levelsDBManager.GetLogoForLevelPack(LevelPackNumber);
        avasController.UpdateAvas(_levelPackNumber);
    }

    private void SelectSelf()
    {
        selectionFrame.SetActive(true);
        selectionAnimation.SetActive(true);
    }

    private void DeselectSelf()
    {
        selectionFrame.SetActive(false);
        selectionAnimation.SetActive(false);
    }
}
