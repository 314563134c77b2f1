/*
 * Drives a corner piece's Animator through an integer "State" parameter chosen by Kolvo, and
 * writes one label into two text meshes. Start records the parent and local position so that
 * ReturnToBone can restore them after AnimateCornerCrash detaches the object; HideCorner fires
 * "Hide" only once Kolvo has exceeded 1.
 */
using UnityEngine;

public class WoodCornerController : MonoBehaviour {
    private const int kAppearFull = 0;
    private const int kAppearDented = 2;
    private const int kCrackFull = 1;
    private const int kCrackDented = 3;

    [Header("Objects")]
    public GameObject woodCorner;
    public TextMesh numberShadow;
    public TextMesh numberWhite;

    private Animator _anim;

    private int _kolvoInt;

    private bool _multiBone;

    private Vector3 _defLocalPos;

    private Transform _parent;

    public string BoneChar
    {
        get { return numberWhite.text; }
        set
        {
            numberWhite.text = value;
            numberShadow.text = value;
        }
    }

    public int Kolvo
    {
        get { return _kolvoInt; }
        set
        {
            // _multiBone is only ever set to true here, so after Kolvo exceeds 1, lowering it
            // again still leaves HideCorner active.
            _kolvoInt = value;
            if (_kolvoInt > 1)
            {
                _multiBone = true;
            }
        }
    }

    void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    void Start()
    {
        _defLocalPos = transform.localPosition;
        _parent = transform.parent;
    }

    public void AnimateCornerAppear()
    {
        // A Kolvo of 0 or 1 sets no state, leaving the Animator's current State unchanged.
        if (Kolvo >= 3)
        {
            //full corner
            _anim.SetInteger("State", kAppearFull);
        }
        else if (Kolvo == 2)
        {
            //dented corner
            _anim.SetInteger("State", kAppearDented);
        }
    }

    public void AnimateCornerCrash()
    {
        // Unparenting lets the crack play free of the parent's transform; ReturnToBone needs the
        // values captured in Start to reattach.
        transform.parent = null;
        if (Kolvo == 1)
        {
            _anim.SetInteger("State", kCrackDented);
        }
        else if (Kolvo == 2)
        {
            _anim.SetInteger("State", kCrackFull);
        }
    }

    public void HideCorner()
    {
        if (_multiBone)
        {
            _anim.SetTrigger("Hide");
        }
    }

    public void ReturnToBone()
    {
        transform.parent = _parent;
        transform.localPosition = _defLocalPos;
    }
}
