/*
 * Shows the player's hint count on a world-space button, using a TextMesh and a SpriteRenderer.
 * Start loads the count from the state persister through CurrentKolvo, so the text, sprite and
 * plus sign are refreshed on load. Each later assignment to CurrentKolvo refreshes them again.
 * ShowEffect plays the hint sound and restarts the particles.
 */
using ELBELIA;
using UnityEngine;

public class HintsButtonManager : MonoBehaviour
{
    public TextMesh kolvoText;
    public SpriteRenderer sprToChange;
    public ParticleSystem particleToShow;
    public GameObject plusSign;
    public Sprite[] stateSprites;
    
    private int _currentState;
    [SerializeField] private int _currentKolvo;

    /// <summary>
    /// Writing this property is the only path that refreshes the display; writing _currentKolvo
    /// directly leaves the visuals stale.
    /// </summary>
    public int CurrentKolvo
    {
        get => _currentKolvo;
        set {
            _currentKolvo = value;
            UpdateSpriteState();
        }
    }

    
    void Start()
    {
        CurrentKolvo = Toolbox.Instance.statePersister.NumberOfHints;
    }

    void UpdateSpriteState()
    {
        if (_currentKolvo < 0) _currentKolvo = 0;
        kolvoText.text = _currentKolvo.ToString();
        
        // The count is used as the sprite index and capped at the last sprite. With 4 sprites, a
        // count of 7 gives index 3 and a count of 2 gives index 2.
        if (_currentKolvo >= stateSprites.Length - 1) {
            _currentState = stateSprites.Length - 1;
        }
        else {
            _currentState = _currentKolvo;
        }
        
        if (stateSprites[_currentState] != null)
        {
            sprToChange.sprite = stateSprites[_currentState];
        }

        if (plusSign != null)
        {
            if (_currentKolvo == 0)
                plusSign.SetActive(true);
            else
                plusSign.SetActive(false);
        }
    }

    public void ShowEffect()
    {
        Toolbox.Instance.soundManager.PlayUsingHintSound();
        if (particleToShow != null)
        {
            particleToShow.Stop();
            particleToShow.Play();
        }
    }

    public bool IfFreeHints()
    {
        // Reports free hints whenever the count text object has been hidden elsewhere; it does not
        // read the count itself.
        return !kolvoText.gameObject.activeSelf;
    }
}
