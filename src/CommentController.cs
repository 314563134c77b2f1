using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial speech bubble, made by TutorialManager from a screen (Image and Text) or a world
/// (SpriteRenderer and TextMesh) prefab. It shows its strings one at a time: each touch moves to
/// the next one, and after the last the bubble goes away.
/// </summary>
public class CommentController : MonoBehaviour
{
    public enum Side { Center, Left, Right }
    public enum DotsState { None, Dots, Cross }

    [Header("Screen comment")]
    [SerializeField]
    private Image _bubbleImage;
    [SerializeField]
    private Text _textUI;

    [Header("World comment")]
    [SerializeField]
    private SpriteRenderer _bubbleSprite;
    [SerializeField]
    private TextMesh _textWorld;

    [Header("Side")]
    // The bubble with its text; Side moves it by _sideOffset while the tail stays at the pivot.
    [SerializeField]
    private Transform _body;
    [SerializeField]
    private float _sideOffset;
    /// <summary>
    /// Set right after the comment is created; it is applied in Start.
    /// </summary>
    public Side side;

    [Header("Dots")]
    [SerializeField]
    private GameObject _dotsSign;
    [SerializeField]
    private GameObject _crossSign;
    [SerializeField]
    private DotsState _dots;

    private string[] _strings = new string[0];
    private int _stringIndex;

    public string[] MultistringText
    {
        get { return _strings; }
        set
        {
            _strings = value;
            _stringIndex = 0;
            SetText(_strings.Length > 0 ? _strings[0] : string.Empty);
        }
    }

    public DotsState Dots
    {
        get { return _dots; }
        set
        {
            _dots = value;
            _dotsSign.SetActive(_dots == DotsState.Dots);
            _crossSign.SetActive(_dots == DotsState.Cross);
        }
    }

    public Color CommentColor
    {
        get { return _bubbleImage != null ? _bubbleImage.color : _bubbleSprite.color; }
        set
        {
            if (_bubbleImage != null) _bubbleImage.color = value;
            else _bubbleSprite.color = value;
        }
    }

    public Color TextColor
    {
        get { return _textUI != null ? _textUI.color : _textWorld.color; }
        set
        {
            if (_textUI != null) _textUI.color = value;
            else _textWorld.color = value;
        }
    }

    private void Start()
    {
        Dots = _dots;
        float x = side == Side.Left ? -_sideOffset : side == Side.Right ? _sideOffset : 0f;
        _body.localPosition = new Vector3(x, _body.localPosition.y, _body.localPosition.z);
    }

    public void ShowNextString()
    {
        _stringIndex++;
        if (_stringIndex < _strings.Length)
        {
            SetText(_strings[_stringIndex]);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void SetText(string text)
    {
        if (_textUI != null) _textUI.text = text;
        else _textWorld.text = text;
    }
}
