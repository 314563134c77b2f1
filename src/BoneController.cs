/*
 * Drives one tile on the game board: it shows the tile's character and count on its wood corner,
 * lifts the tile when touched and lands it back, plays reveal animations, tints and fades fog, and
 * runs the bomb timer, the shrinking removal and the explosion. Start records the rest position
 * and the collider defaults, and GetUp and GetDown both rely on them. During a lift the shadow is
 * moved to the tile's parent. When the landing tween completes, ConnectShadow reattaches the
 * shadow and can start a reveal, which then sets the fog after a fixed delay.
 */
using System;
using System.Collections;
using DG.Tweening;
using HM;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class BoneController : MonoBehaviour
{
    /// <summary>
    /// Writing this field directly skips UpdateSymbolOnSprite, so the text and the wood corner keep
    /// the old character.
    /// </summary>
    public char _symbol;
    /// <summary>
    /// The setter copies the new character to the TextMeshPro label and to the wood corner.
    /// </summary>
    public char Symbol
    {
        get { return _symbol; }
        set
        {
            _symbol = value;
            UpdateSymbolOnSprite();
        }
    }

    public Vector3 gameFieldCoords;
    public GameObject shadow;
    public GameObject bigShadow;

    public GameObject hotspot;

    public GameObject lightBox;

    public Transform centerObject;

    public GameObject pyhParticle;
    
    [SerializeField]
    private TextMeshPro _mainChar;

    [Space]
    public BombTimerController bombTimerController;

    public GameObject explosionParticle;
    
    public MainGameManager mainGameManager;
    
    [Header("Fog sprites")]
    public SpriteRenderer fogRenderer;
    public Sprite fogSpriteRegular;
    public Sprite fogSpriteGem;
    
    [Header("Wood corner")]
    public WoodCornerController woodCornerCtrl;

    [Header("Bone ice")]
    public GameObject boneIce;

    /// <summary>
    /// GetDown restores exactly this order, which undoes the +500 added by
    /// PrepareOrderInLayerForFly.
    /// </summary>
    [HideInInspector]
    public int defBoneOrderInLayer;

    /// <summary>
    /// index and numberOfBonesAtStart are passed to the rotate sound only on the first reveal after
    /// AnimateRevealWithDelay.
    /// </summary>
    [HideInInspector]
    public int index;

    [HideInInspector]
    public int numberOfBonesAtStart;
    
    [HideInInspector]
    public bool underIce;
    
    private Collider2D _selfCollider;

    /// <summary>
    /// Set in Start by SetStartPos; GetDown tweens the tile back to this local position.
    /// </summary>
    private Vector3 _startLocalPos;
    public Vector3 StartLocalPos { get { return _startLocalPos; } }
    
    private Animator _hotspotAnimator;
    private Animator _boneAnimator;
    private SpriteRenderer _sprRend;
    
    /// <summary>
    /// Trigger hashes are computed once; the triggers set by string in other methods are looked up
    /// by name on each call.
    /// </summary>
    private static readonly int touch = Animator.StringToHash("Touch");
    private static readonly int showHotspotGem = Animator.StringToHash("ShowHotspotGem");
    private static readonly int showHotspotRegular = Animator.StringToHash("ShowHotspotRegular");
    private static readonly int appearBombTimer = Animator.StringToHash("AppearBombTimer");
    private static readonly int cringe = Animator.StringToHash("Cringe");
    
    private Transform _boneContainer;

    private int _fogPower;

    
    /// <summary>
    /// Backing value for Kolvo, whose setter pushes it to the wood corner.
    /// </summary>
    private int _kolvoInt;

    public int Kolvo
    {
        get { return _kolvoInt;}
        set
        {
            _kolvoInt = value;
            UpdateTextKolvo();
        }
    }
    
    /// <summary>
    /// GetUp kills the landing tween and GetDown kills the lifting tween, so the two moves never
    /// run together.
    /// </summary>
    private Tweener _getUpTween;
    private Tweener _getDownTween;
    
    /// <summary>
    /// While this tween plays, SetFog drops new requests instead of queuing them.
    /// </summary>
    private Tweener _changeFog;

    /// <summary>
    /// Set true by AnimateRevealWithDelay and cleared by the first RevealNow, so reveals started by
    /// a landing use the (0,1) sound arguments.
    /// </summary>
    private bool _needFirstRevealSound;

    /// <summary>
    /// Set by ConnectShadow for a reveal on landing; EnableFogAfterReveal then forces the fog power
    /// to 0 once and clears the flag.
    /// </summary>
    private bool _removeFogFlag;

    #region collider

    private BoxCollider2D _collider;
    private Vector2 _colliderDefSize;
    private Vector2 _colliderDefOffset;
    private Vector3 _centerDefLocalPos;

    #endregion

    void Awake()
    {
        _selfCollider = GetComponent<Collider2D>();
        _sprRend = GetComponent<SpriteRenderer>();

        // The hotspot is optional; AnimateHotspot checks for a null animator.
        if (hotspot != null)
        {
            _hotspotAnimator = hotspot.GetComponent<Animator>();
        }

        _boneAnimator = GetComponent<Animator>();
    }

    void Start()
	{
        // GetUp, GetDown and SetColliderNormalizedSize use _collider and the stored defaults, so
        // they depend on PrepareCollider having run here.
        PrepareCollider();
        SetStartPos();
        UpdateTextKolvo();
    }

    private void OnDestroy()
    {
        if (shadow != null)
        {
            Destroy(shadow);
        }
        
        if (woodCornerCtrl != null)
        {
            Destroy(woodCornerCtrl.gameObject);
        }
    }

    private void PrepareCollider()
    {
        _centerDefLocalPos = centerObject.transform.localPosition;

        _collider = GetComponent<BoxCollider2D>();
        _colliderDefSize = _collider.size;
        _colliderDefOffset = _collider.offset;
    }

    /// <summary>
    /// Only the size scales, from the stored default. For example, 0.5 halves both sides and 0.05
    /// is clamped to 0.1; the offset stays unchanged.
    /// </summary>
    public void SetColliderNormalizedSize(float nSize)
    {
        nSize = Mathf.Clamp(nSize, 0.1f, 1f);

        _collider.size = _colliderDefSize * nSize;
    }

    public void SetWoodChar(string boneChar)
    {
        woodCornerCtrl.BoneChar = boneChar;
    }
    
    /// <summary>
    /// The fog power is kept until EnableFogAfterReveal runs. Invoke calls RevealNow by name after
    /// delay seconds.
    /// </summary>
    public void AnimateRevealWithDelay(float delay, int fogPower = 0)
    {
        _fogPower = fogPower;
        _needFirstRevealSound = true;
        Invoke("RevealNow", delay);
    }

    private void RevealNow()
    {
        int boneCol = (int)GetComponent<ChangeSpriteController>().BoneColor;
        // The trigger name ends with the colour's integer value, so a colour with value 2 fires
        // "RevealWithRotate2".
        _boneAnimator.SetTrigger("RevealWithRotate" + boneCol.ToString());
        // Fog and the wood corner wait 0.51 s, so they follow the rotate animation.
        Invoke("EnableFogAfterReveal", 0.51f);
        Invoke("AnimateWoodCornerAfterReveal", 0.51f);
        
        if (_needFirstRevealSound)
        {
            _needFirstRevealSound = false;
            Toolbox.Instance.soundManager.PlayBoneRotateSound(index, numberOfBonesAtStart);
        }
        else
        {
            Toolbox.Instance.soundManager.PlayBoneRotateSound(0,1);
        }
    }

    private void AnimateWoodCornerAfterReveal()
    {
        woodCornerCtrl.AnimateCornerAppear();
    }

    private void EnableFogAfterReveal()
    {
        if (_removeFogFlag)
        {
            _fogPower = 0;
            _removeFogFlag = false;
        }

        SetFog(_fogPower);
    }
    
    public void Vibro()
    {
        _boneAnimator.SetTrigger("Vibro");
    }

    public void PlayVibroSound()
    {
        Toolbox.Instance.soundManager.PlayBoneUnderIceSound();
    }

    /// <summary>
    /// The order matters: the landing tween is killed first so it cannot pull the tile back, the
    /// shadow is detached so it stays on the board, and the sort order is raised so the lifted tile
    /// draws above its neighbours.
    /// </summary>
    public void GetUp()
    {
        if (Toolbox.Instance.statePersister.TapticEnabledByUser)
        {
            TapticManager.Impact(TapticImpact.Light);
        }
        
        _getDownTween.Kill(false);
        
        DisconnectShadow();
        
        PrepareOrderInLayerForFly();
        
        lightBox.GetComponent<SpriteRenderer>().enabled = true;
        bigShadow.GetComponent<SpriteRenderer>().enabled = true;
        
        _boneAnimator.SetTrigger(touch);
        
        // SetRelative makes the tile rise by heightToGetUpBoneOnTouch above its current local Y
        // over 0.15 s.
        _getUpTween = gameObject.transform.DOLocalMoveY(mainGameManager.heightToGetUpBoneOnTouch, 0.15f).SetEase(Ease.OutQuad).SetId("GettingUp").SetRelative();

        // The tile's local position rises by h and the collider offset and centre drop by h, so
        // the touch area and centre stay over the board cell while the sprite is raised.
        _collider.offset = _colliderDefOffset - new Vector2(0, mainGameManager.heightToGetUpBoneOnTouch);
        centerObject.localPosition = _centerDefLocalPos - new Vector3(0, mainGameManager.heightToGetUpBoneOnTouch, 0);

        Toolbox.Instance.soundManager.PlayBoneUpSound();
    }

    /// <summary>
    /// Collider, centre and sort order snap back at once; only the position is tweened.
    /// </summary>
    public void GetDown(bool needReveal = false)
    {
        _collider.offset = _colliderDefOffset;
        centerObject.localPosition = _centerDefLocalPos;
        
        _sprRend.sortingOrder = defBoneOrderInLayer;
        UpdateChildrenSortingOrder();
        
        lightBox.GetComponent<SpriteRenderer>().enabled = false;
        bigShadow.GetComponent<SpriteRenderer>().enabled = false;
        
        // The flags tell ConnectShadow, once the tile has landed, whether to reveal and to clear
        // the fog after that reveal.
        Hashtable p = new Hashtable();
        p["Reveal"] = needReveal;
        p["nofog"] = true;
        
        _getUpTween.Kill(false);
        // The completion callback reattaches the shadow only after the tile is back at
        // _startLocalPos.
        _getDownTween = transform.DOLocalMove(_startLocalPos, 0.15f).SetId("GettingDown").OnComplete(
            () =>
            {
                ConnectShadow(p);
            });

        Toolbox.Instance.soundManager.PlayBoneDownSound();
    }

    public void MoveRotate()
    {
        WWConstants.BoneColor currentBoneColor = GetComponent<ChangeSpriteController>().BoneColor;
        string rotAnim = "MoveRotate" + (int) currentBoneColor;
        _boneAnimator.SetTrigger(rotAnim);
    }

    public void SetStartPos()
    {
        _startLocalPos = transform.localPosition;
    }

    public void PlayFlySoundAndScaleDown()
    {
        AnimateScaleDown();
    }

    /// <summary>
    /// For power above 0, alpha is 0.65 + 0.05 × power: power 3 gives 0.8 and power 7 gives 1.0.
    /// Power 0 or below fades the fog to transparent.
    /// </summary>
    public void SetFog(int fogPower)
    {
        if (_changeFog != null && _changeFog.IsPlaying())
        {
            return;
        }
            
        if (fogPower <= 0)
        {
            float finalFogAlphe = 0;
            
            Color c = fogRenderer.color;
            c.a = finalFogAlphe;

            _changeFog = fogRenderer.DOColor(c, 0.5f);
        }
        else
        {
            float baseFogTransparency = 0.65f;
            float finalFogAlphe = baseFogTransparency + 0.05f * fogPower;
            
            WWConstants.BoneColor boneColor = GetComponent<ChangeSpriteController>().BoneColor;
            
            if (boneColor == WWConstants.BoneColor.Regular)
            {
                // Each colour picks a fog sprite and an RGB tint but keeps the current alpha, so
                // the tint changes at once and only the alpha animates. Other colours keep the
                // current sprite and tint.
                fogRenderer.sprite = fogSpriteRegular;
                fogRenderer.color = new Color(194f/255, 95f/255, 75f/255, fogRenderer.color.a); // rgb(194,95,75)
            } 
            else if (boneColor == WWConstants.BoneColor.Blue)
            {
                fogRenderer.sprite = fogSpriteGem;
                fogRenderer.color = new Color(82f/255, 111f/255, 147f/255, fogRenderer.color.a); // rgb(82 111 147)
            }
            else if (boneColor == WWConstants.BoneColor.Green)
            {
                fogRenderer.sprite = fogSpriteGem;
                fogRenderer.color = new Color(82f/255, 117f/255, 103f/255, fogRenderer.color.a); // rgb(82 117 103)
            }
            else if (boneColor == WWConstants.BoneColor.Pink)
            {
                fogRenderer.sprite = fogSpriteGem;
                fogRenderer.color = new Color(193f/255, 93f/255, 83f/255, fogRenderer.color.a); // rgb(193 93 83)
            }
            else if (boneColor == WWConstants.BoneColor.Black)
            {
                fogRenderer.sprite = fogSpriteRegular;
                fogRenderer.color = new Color(107f/255, 90f/255, 88f/255, fogRenderer.color.a); // rgb(107 90 88)
            }
            
            // The 0.5 s tween goes from the current alpha to the target alpha computed above.
            Color c = fogRenderer.color;
            c.a = finalFogAlphe;

            _changeFog = fogRenderer.DOColor(c, 0.5f);
        }
    }

    public void AnimateHotspot()
    {
        if (_hotspotAnimator != null)
        {
            WWConstants.BoneColor boneColor = GetComponent<ChangeSpriteController>().BoneColor;

            // Only Regular uses the regular hotspot animation; every other colour uses the gem
            // one.
            if (boneColor == WWConstants.BoneColor.Regular)
            {
                _hotspotAnimator.SetTrigger(showHotspotRegular);
            }
            else
            {
                _hotspotAnimator.SetTrigger(showHotspotGem);
            }
        }
    }
    
    public void AnimateShadowDisappear()
    {
        // The shadow is unparented before the fade, so it no longer follows the tile while it
        // fades.
        shadow.transform.parent = null;
        iTween.FadeTo(shadow, iTween.Hash("alpha", 0f, "time", 0.15f, "easetype", "easeOutQuad"));
    }
    
    public void UpdateChildrenSortingOrder(bool forceShadow = false)
    {
        SortOrderMover[] childrenSOM = GetComponentsInChildren<SortOrderMover>();

        foreach (SortOrderMover child in childrenSOM)
        {
            // && binds tighter than ||, so forceShadow also updates the shadow and big shadow,
            // which are skipped otherwise.
            if (child.gameObject != shadow && child.gameObject != bigShadow || forceShadow)
            {
                child.UpdateSoringOrderNow();
            }
        }
    }

    public void PrepareOrderInLayerForFly()
    {
        // Repeated calls add 500 each time until GetDown restores defBoneOrderInLayer.
        _sprRend.sortingOrder += 500;
        UpdateChildrenSortingOrder();
    }
    
    public bool IsTouching(Vector3 worldPos)
    {
        Vector2 p = new Vector2(worldPos.x, worldPos.y);
        // z is dropped; the test uses the Collider2D taken in Awake, not the BoxCollider2D from
        // PrepareCollider.
        return _selfCollider.OverlapPoint(p);
    }

    public void CrackCorner()
    {
        woodCornerCtrl.AnimateCornerCrash();
    } 

    public void StartTimer(float timeLeft)
    {
        // The timer is activated before its trigger and sorting update, because an inactive
        // object's Animator does not process triggers.
        bombTimerController.gameObject.SetActive(true);
        bombTimerController.GetComponent<Animator>().SetTrigger(appearBombTimer);
        UpdateChildrenSortingOrder();
        bombTimerController.StartTimer(timeLeft);
    }
    
    public void StopTimer()
    {
        // The activeSelf check skips the stop when no timer was started.
        if (bombTimerController.gameObject.activeSelf)
        {
            bombTimerController.StopTimer();
            bombTimerController.gameObject.SetActive(false);
        }
    }
    
    public void CringeAndDestroy()
    {
       Hashtable p = new Hashtable();
       // An empty table reattaches the shadow without a reveal.
       ConnectShadow(p);
       
       float cringeLifetime = pyhParticle.GetComponent<ParticleSystem>().main.startLifetime.constant; 
       pyhParticle.SetActive(true);
       
       _boneAnimator.SetTrigger(cringe);
       
       // The object is destroyed after the particle's constant start lifetime, so the particle
       // effect can play out first.
       Destroy(gameObject, cringeLifetime);
    }
    
    public void BombBang()
    {
        Toolbox.Instance.soundManager.PlayBoneBombSound();
        _boneAnimator.SetTrigger("Boom");
        // The manager is told about the bang before the explosion particle is spawned.
        mainGameManager.BangNow();
        Explode();
    }
    
    public void BangEnded()
    {
        MyDebug.Log("Bone: Bang ended");
        mainGameManager.BangEnded();
    }
    
    
    private void ConnectShadow(Hashtable p)
    {
        shadow.transform.parent = transform;
        // The scale is reset to 1 so the reparented shadow does not keep a scale from its time
        // under the container.
        shadow.transform.localScale = new Vector3(1f, 1f, 1f);
        
        if (p.ContainsKey("Reveal") && (bool)p["Reveal"])
        {
            if (p.ContainsKey("nofog") && (bool) p["nofog"])
            {
                _removeFogFlag = true;
            }

            RevealNow();
        }
    }

    private void DisconnectShadow()
    {
        // The current parent is stored in _boneContainer, and the shadow moves to it, out of the
        // tile's hierarchy.
        _boneContainer = transform.parent;
        shadow.transform.parent = _boneContainer;
    }

    private void AnimateShadowAppear()
    {
        float alphaValue;

        if (_startLocalPos.z == 0f)
        {
            alphaValue = 1;
        }
        else
        {
            alphaValue = 1;
        }

        Hashtable p = new Hashtable();
        p.Add("alpha", alphaValue);
        p.Add("time", 0.075f);
        p.Add("delay", 0.075f);
        iTween.FadeTo(shadow, p);
    }
    
    private void UpdateTextKolvo()
    {
        woodCornerCtrl.Kolvo = Kolvo;
    }
    
    private void UpdateSymbolOnSprite()
    {
        // Concatenating with string.Empty turns the char into a one-character string.
        _mainChar.text = string.Empty + _symbol;
        SetWoodChar(_symbol.ToString());
    }

    private void AnimateScaleDown()
    {
        _boneAnimator.SetTrigger("ScaleD");
    }

    private void AnimateScaleUp()
    {
        _boneAnimator.SetTrigger("ScaleU");
    }

    private void Explode()
    {
        GameObject exPart = Instantiate(explosionParticle, transform);
        // The particle is a child of the tile, so it is destroyed together with it; its world
        // position is set to the tile's position.
        exPart.transform.position = transform.position;
    }
}
