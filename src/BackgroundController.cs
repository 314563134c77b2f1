/*
 * Picks the sprites for an upper and a lower background renderer when the scene starts. Start
 * first loads the per-pack index array from PlayerPrefsX, then takes one of three paths: daily
 * puzzle sprites, a random normal background, or a background remembered per level pack. The last
 * two apply only from pack _packToStartNewBGs onward; below that the renderers keep the sprites
 * set in the scene. Each chosen index is used on both the up and the down array of a pair, so
 * paired arrays need matching lengths.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    private const string kBGIndexPrefsKey = "LevelPackBGIndex";

    [SerializeField]
    private SpriteRenderer _upBGRenderer;
    [SerializeField]
    private SpriteRenderer _downBGRenderer;

    [Space]
    [SerializeField]
    private Sprite[] _upBGSprites;
    [SerializeField]
    private Sprite[] _downBGSprites;

    [SerializeField]
    private Sprite[] _upBGDailySprites;
    [SerializeField]
    private Sprite[] _downBGDailySprites;

    [SerializeField]
    private bool _useRandomBackground;

    [Space]
    [SerializeField]
    private int _packToStartNewBGs = 2;

    private int _currentBGIndex;

    private StatePersister _sp;

    /// <summary>
    /// One stored background index per level pack, where -1 means none has been chosen yet; the
    /// whole array is saved under kBGIndexPrefsKey.
    /// </summary>
    private int[] _bgIndexes;

    void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
    }

	void Start ()
	{
	    // Must run before the branches below, because ChangeBGToPackIndexColor reads and writes
	    // _bgIndexes.
	    PrepareBGIndexesArray();
	    if (_sp.playingDailyPuzzle)
	    {
	        ChangeBGForDailyQuest();
	        return;
	    }
	    if (_useRandomBackground)
	    {
            if (_sp.CurrentLevelPack >= _packToStartNewBGs)
            {
	            ChangeBGToRandom();
	        }
	        return;
	    }
        if (_sp.CurrentLevelPack >= _packToStartNewBGs)
        {
            ChangeBGToPackIndexColor();
        }
	}

    private void ChangeBGToPackIndexColor()
    {
        var lpNo = Toolbox.Instance.statePersister.CurrentLevelPack;
        var bgIndex = GetBGIndexForLevelPack(lpNo);
        // A stored -1 means this pack has no background yet. One is picked at random and saved, so
        // the pack shows the same one on later visits.
        if (bgIndex < 0)
        {
            bgIndex = Random.Range(0, _upBGSprites.Length);
            SetBGIndexForLevelPack(lpNo, bgIndex);
        }
        _currentBGIndex = bgIndex;
        _upBGRenderer.sprite = _upBGSprites[bgIndex];
        _downBGRenderer.sprite = _downBGSprites[bgIndex];
    }

    private void ChangeBGToRandom()
    {
        var bgIndex = Random.Range(0, _upBGSprites.Length);
        // _currentBGIndex starts at 0, so a roll of 0 on the first call leaves the renderers'
        // existing sprites in place.
        if (bgIndex != _currentBGIndex)
        {
            _currentBGIndex = bgIndex;
            _upBGRenderer.sprite = _upBGSprites[bgIndex];
            _downBGRenderer.sprite = _downBGSprites[bgIndex];
        }
    }

    private void ChangeBGForDailyQuest()
    {
        var bgIndex = Random.Range(0, _upBGDailySprites.Length);
        // -1 matches no normal index, marking that a daily sprite is shown.
        _currentBGIndex = -1;
        _upBGRenderer.sprite = _upBGDailySprites[bgIndex];
        _downBGRenderer.sprite = _downBGDailySprites[bgIndex];
    }

    /// <summary>
    /// Returns 0, not -1, when the array is missing or too short, or when the pack is below
    /// _packToStartNewBGs.
    /// </summary>
    private int GetBGIndexForLevelPack(int packNumber)
    {
        if (_bgIndexes != null && _bgIndexes.Length > packNumber && packNumber >= _packToStartNewBGs)
        {
            return _bgIndexes[packNumber];
        }
        return 0;
    }

    private void SetBGIndexForLevelPack(int packNumber, int bgIndex)
    {
        if (_bgIndexes != null && _bgIndexes.Length > packNumber)
        {
            _bgIndexes[packNumber] = bgIndex;
        }
        PlayerPrefsX.SetIntArray(kBGIndexPrefsKey, _bgIndexes);
    }

    /// <summary>
    /// Builds a new array of newSize and fills slots past the old length with defaultValue. For
    /// example, [2,0] resized to 4 with -1 becomes [2,0,-1,-1]. A smaller newSize truncates the
    /// array.
    /// </summary>
    private void ResizeArray(ref int[] arrayToResize, int newSize, int defaultValue)
    {
        var tempArray = new int[newSize];
        for (int i = 0; i < newSize; i++)
        {
            if (arrayToResize.Length > i)
            {
                tempArray[i] = arrayToResize[i];
            }
            else
            {
                tempArray[i] = defaultValue;
            }
        }
        arrayToResize = tempArray;
    }

    private void PrepareBGIndexesArray()
    {
        var allPacks = Toolbox.Instance.statePersister.NumberOfAllDownloadedLevelPacks;
        _bgIndexes = PlayerPrefsX.GetIntArray(kBGIndexPrefsKey);
        // With no saved array, every downloaded pack starts at -1. A saved array longer than
        // allPacks is kept as it is.
        if (_bgIndexes == null)
        {
            _bgIndexes = new int[allPacks];
            for (int i = 0; i < allPacks; i++)
            {
                _bgIndexes[i] = -1;
            }
        }
        else if (_bgIndexes.Length < allPacks)
        {
            ResizeArray(ref _bgIndexes, allPacks, -1);
        }
    }
}
