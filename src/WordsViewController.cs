/*
 * Builds and animates the letter frames for a floor's words: one container per word and one frame
 * per letter, wrapped into lines whose limits depend on screen aspect. Word index i addresses
 * `_words`, `_colors`, `_positions`, `_charFrames` and `_frameContainers` in parallel.
 * `InitWithWords` must run first. On the first call it clears old frames, rebuilds at once and
 * slides the container in. Later calls only start a slide-out, and the rebuild and slide-in happen
 * when that tween completes. On top of the layout it reveals solved words, restores and opens
 * hints, and applies ice by matching stored letter positions against the game manager's ice
 * positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;

public class WordsViewController : MonoBehaviour {
    // options
    private const int kMaxLinesInPortrait = 3;

    /// <summary>
    /// Used by `UpdateWords` to size lines: each long word is budgeted as 7 characters, and a small
    /// constant is added for spacing.
    /// </summary>
    private const int kMaxLinesInLandscape = 2;
    private const int kMaxLongWordsInPortrait = 2;
    private const int kMaxLongWordsInLandscape = 3;
    // options

    public UnityEvent OnWordsShowAnimationEnded;

    /// <summary>
    /// Slid horizontally: it sits at x = 0 when shown and at minus this object's width when hidden.
    /// </summary>
    [SerializeField] private RectTransform _movingContainer;
    /// <summary>
    /// One parent per visual line; needs at least as many entries as the larger line limit, because
    /// words are parented to `_lineObjects[currentLine]`.
    /// </summary>
    [SerializeField] private GameObject[] _lineObjects;
    [SerializeField] private GameObject _wordPrefab;
    [SerializeField] private GameObject _framePrefab;
    /// <summary>
    /// Indexed by the integer value of a frame's `BoneColor`, so every color used needs a prefab at
    /// that index.
    /// </summary>
    [SerializeField] private GameObject[] _particles;
    [SerializeField] private MainGameManager _mainGameManager;

    [Header("Options")]
    [SerializeField]
    private float _timeToHide;
    [SerializeField] private float _timeToPauseHide;

    private List<string> _words;
    private List<List<WWConstants.BoneColor>> _colors;
    /// <summary>
    /// Per-letter positions used to match ice and de-ice requests to frames; may be null when not
    /// passed to `InitWithWords`.
    /// </summary>
    private List<List<SerializableVector3>> _positions;

    /// <summary>
    /// `_charFrames[word][letter]` holds that letter's frame, which is parented under
    /// `_frameContainers[word]`.
    /// </summary>
    private List<List<GameObject>> _charFrames;
    private List<GameObject> _frameContainers;
    /// <summary>
    /// Indexes of solved words; cleared on each `InitWithWords` and reapplied by `OpenSolvedWords`
    /// after every rebuild.
    /// </summary>
    private List<int> _openedWordsIndexes;

    /// <summary>
    /// Set only when both words and colors are non-null; until then `UpdateWords` and
    /// `RepositionNow` do nothing.
    /// </summary>
    private bool _inited = false;
    private RectTransform _rt;
    private Tweener _movConAnimTweener;
    /// <summary>
    /// Set by a non-first `InitWithWords` so that `OnHideEnded` rebuilds; other hides leave it
    /// false and only slide out.
    /// </summary>
    private bool _updateInAnimation;
    private StatePersister _sp;
    private Camera _mainCamera;
    /// <summary>
    /// Positions de-iced since the last `InitWithWords`; `IceChars` skips them so a rebuild does
    /// not re-ice them. Null until the first init, which makes `IceChars` return early.
    /// </summary>
    private List<Vector3> _deIcedPositions;

    private void Awake() {
        _rt = GetComponent<RectTransform>();
        _sp = Toolbox.Instance.statePersister;
        _mainCamera = Camera.main;
    }

    /// <summary>
    /// Returns true as soon as any letter frame of the word is iced; an empty word gives false.
    /// </summary>
    public bool IfWordIsUnderIce(int wordIndex) {
        for (int i = 0; i < _charFrames[wordIndex].Count; i++) {
            if (_charFrames[wordIndex][i].GetComponent<ChangeSpriteControllerUI>().Iced) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the letter indexes whose hint flag is set, in letter order.
    /// </summary>
    public List<int> GetCharIndexesWithHintsOpened(int wordIndex) {
        List<int> res = new List<int>();
        for (int j = 0; j < _charFrames[wordIndex].Count; j++) {
            EmptyFrameControllerUIVer1_1 ec = _charFrames[wordIndex][j].GetComponent<EmptyFrameControllerUIVer1_1>();
            if (ec.hintEnabled) {
                res.Add(j);
            }
        }
        return res;
    }

    public void AnimateBulb() {
        // The pulse is skipped while no word containers exist.
        if (_frameContainers.Count <= 0) {
            return;
        }

        transform.DOScale(1.05f, 0.05f).OnComplete(() => {
            transform.DOScale(1f, 0.05f);
        });
    }

    /// <summary>
    /// Exact string match; with repeated words, the first index is returned, and -1 when there is
    /// no match.
    /// </summary>
    public int GetFloorIndexOfWord(string word) {
        for (int i = 0; i < _words.Count; i++) {
            if (_words[i] == word) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// `positions` is sized from the string and stays all zeros when no word matches. Each frame's
    /// transform position is treated as a screen point and converted to a world point.
    /// </summary>
    public int OpenWord(string wordToOpen, out Vector3[] positions, float delay = 0f) {
        positions = new Vector3[wordToOpen.Length];

        for (int i = 0; i < _words.Count; i++) {
            if (_words[i] == wordToOpen) {
                Camera mainCamera = Camera.main;
                for (int j = 0; j < positions.Length; j++) {
                    positions[j] = mainCamera.ScreenToWorldPoint(_charFrames[i][j].transform.position);
                }

                // The index is recorded right away, so a rebuild before the delay expires still
                // shows the word as solved; the visible reveal waits in the coroutine.
                _openedWordsIndexes.Add(i);
                StartCoroutine(OpenWordCorutine(wordToOpen, i, delay));
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Rebuilds the frames immediately with no slide animation; does nothing before a successful
    /// init.
    /// </summary>
    public void RepositionNow() {
        if (!_inited) {
            return;
        }

        ClearAll();
        UpdateWords();
    }

    public void ClearAll() {
        // `_charFrames` and `_frameContainers` are filled together, so clearing walks one and
        // destroys the matching container at the same index.
        if (_charFrames == null || _charFrames.Count == 0) {
            return;
        }

        MyDebug.Log("WVC: Clearing words");

        for (int i = 0; i < _charFrames.Count; i++) {
            for (int j = 0; j < _charFrames[i].Count; j++) {
                Destroy(_charFrames[i][j]);
            }
            Destroy(_frameContainers[i]);
        }
        _charFrames.Clear();
        _frameContainers.Clear();
    }

    public void InitWithWords(List<string> wordsOnFloor, List<List<WWConstants.BoneColor>> colorsOnFloor,
        bool firstAnimation = false, List<List<SerializableVector3>> positionsOnFloor = null) {
        if (wordsOnFloor != null && colorsOnFloor != null) {
            _inited = true;
        }

        // Starting a new floor forgets earlier de-icing, so its ice is applied from scratch.
        if (_deIcedPositions != null) {
            _deIcedPositions.Clear();
        } else {
            _deIcedPositions = new List<Vector3>();
        }

        // Only the first show clears old frames here; otherwise `OnHideEnded` clears them after
        // the slide-out.
        if (firstAnimation) {
            ClearAll();
        }

        _words = wordsOnFloor;
        _colors = colorsOnFloor;
        _positions = positionsOnFloor;
        if (_openedWordsIndexes != null) {
            _openedWordsIndexes.Clear();
        } else {
            _openedWordsIndexes = new List<int>();
        }

        // First show: snap the container off-screen, start the slide-in, and build the words at
        // once with slow icing (`quickIce` false). Later shows: flag a rebuild and slide out
        // first.
        if (firstAnimation) {
            AnimateShow(true);
            UpdateWords(false);
        } else {
            _updateInAnimation = true;
            AnimateHide();
        }
    }

    public void HideNow() {
        AnimateHide();
    }

    public void HideNowLastWord() {
        AnimateHideLastWord();
    }

    /// <summary>
    /// Picks a frame through `GetWordWithFirstUnopenedChar`, hints it with a one-second open delay,
    /// optionally saves it, and plays the hint effect with the same delay. Returns false when no
    /// frame is eligible.
    /// </summary>
    public bool OpenCharByHintButtonPressed(out Vector3 framePosition) {
        framePosition = Vector3.zero;
        int emptyFrameIndex;
        int wordToOpenIndex = GetWordWithFirstUnopenedChar(out emptyFrameIndex);

        if (wordToOpenIndex == -1 || emptyFrameIndex == -1) {
            return false;
        }

        EmptyFrameControllerUIVer1_1 ec = _charFrames[wordToOpenIndex][emptyFrameIndex].GetComponent<EmptyFrameControllerUIVer1_1>();
        ec.hintEnabled = true;
        ec.OpenHint(1f);
        if (_mainGameManager.saveAndLoadHints) {
            _mainGameManager.SaveHints(_words[wordToOpenIndex], emptyFrameIndex);
        }
        ShowHintEffect(_charFrames[wordToOpenIndex][emptyFrameIndex], 1f);

        framePosition = CharToWorldPosition(wordToOpenIndex, emptyFrameIndex);

        return true;
    }

    public void OpenColorFramesIfNeeded() {
        // Starts at 1, so the enum value 0 is never processed. For each color the game manager
        // reports as needing opening, every unopened, unhinted frame of that color gets a hint and
        // a sound, one per letter.
        for (int i = 1; i < Enum.GetValues(typeof(WWConstants.BoneColor)).Length; i++) {
            WWConstants.BoneColor color = (WWConstants.BoneColor)i;
            bool needToOpen = _mainGameManager.IfNeedToOpenColorChar(color);
            if (needToOpen) {
                for (int j = 0; j < _charFrames.Count; j++) {
                    for (int k = 0; k < _charFrames[j].Count; k++) {
                        if (_charFrames[j][k].GetComponent<ChangeSpriteControllerUI>().BoneColor == color) {
                            if (!(_charFrames[j][k].GetComponent<EmptyFrameControllerUIVer1_1>().opened)) {
                                if (!(_charFrames[j][k].GetComponent<EmptyFrameControllerUIVer1_1>().hintEnabled)) {
                                    Toolbox.Instance.soundManager.PlayUsingHintSound();
                                    OpenOneHintCharByIndexInWord(_words[j], k);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown word; otherwise one world position per letter frame.
    /// </summary>
    public Vector3[] GetPositionsOfWord(string word) {
        int wordIndex = GetWordIndexByString(word);
        if (wordIndex < 0) {
            return null;
        }

        int length = _charFrames[wordIndex].Count;
        Vector3[] res = new Vector3[length];

        for (int i = 0; i < length; i++) {
            res[i] = CharToWorldPosition(wordIndex, i);
        }
        return res;
    }

    /// <summary>
    /// Hints every letter not yet hinted, with no effects; saving happens per newly hinted letter
    /// and only when hint saving is enabled.
    /// </summary>
    public void OpenAllHints() {
        for (int i = 0; i < _charFrames.Count; i++) {
            for (int j = 0; j < _charFrames[i].Count; j++) {
                EmptyFrameControllerUIVer1_1 ec = _charFrames[i][j].GetComponent<EmptyFrameControllerUIVer1_1>();
                if (!ec.hintEnabled) {
                    ec.hintEnabled = true;
                    ec.RegularChar = string.Empty;
                    if (_mainGameManager.saveAndLoadHints) {
                        _mainGameManager.SaveHints(_words[i], j);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ices each frame whose stored position equals an entry of the game manager's ice list,
    /// comparing components exactly as floats, unless that position was de-iced since the last
    /// init.
    /// </summary>
    public void IceChars(bool quick = true, bool viaZAlpha = false) {
        if (_deIcedPositions == null) {
            return;
        }
        List<Vector3> posesToIce = _mainGameManager.posesToIce;

        for (int i = 0; i < posesToIce.Count; i++) {
            for (int j = 0; j < _positions.Count; j++) {
                for (int k = 0; k < _positions[j].Count; k++) {
                    SerializableVector3 p = _positions[j][k];
                    if (!_deIcedPositions.Contains(posesToIce[i])) {
                        if (p.x == posesToIce[i].x) {
                            if (p.y == posesToIce[i].y) {
                                if (p.z == posesToIce[i].z) {
                                    _charFrames[j][k].GetComponent<ChangeSpriteControllerUI>().Ice(quick, viaZAlpha);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every frame with exactly this position is de-iced, and the position is recorded once per
    /// matching frame so later `IceChars` calls skip it.
    /// </summary>
    public void DeIceCharWithPosition(Vector3 pos, bool quick = false) {
        for (int i = 0; i < _positions.Count; i++) {
            for (int j = 0; j < _positions[i].Count; j++) {
                SerializableVector3 p = _positions[i][j];
                if (p.x == pos.x && p.y == pos.y && p.z == pos.z) {
                    _charFrames[i][j].GetComponent<ChangeSpriteControllerUI>().DeIce(quick);
                    _deIcedPositions.Add(pos);
                }
            }
        }
    }

    public int GetWordIndexByString(string word) {
        for (int i = 0; i < _words.Count; i++) {
            if (_words[i] == word) {
                return i;
            }
        }
        return -1;
    }

    #region Private

    /// <summary>
    /// Greedy line wrapping by character count. In landscape the budget is 3×7+2 = 23 characters
    /// per line over 2 lines. In portrait it is 2×7+1 = 15 over 3 lines, reduced to 13 when the
    /// aspect is below 0.5.
    /// </summary>
    private void UpdateWords(bool quickIce = true) {
        if (!_inited) {
            return;
        }

        _charFrames = new List<List<GameObject>>();
        _frameContainers = new List<GameObject>();

        int maxLineLength;
        int maxLines;

        if (_mainCamera.aspect > 1f) {
            maxLineLength = kMaxLongWordsInLandscape * 7 + 2;
            maxLines = kMaxLinesInLandscape;
        } else {
            maxLineLength = kMaxLongWordsInPortrait * 7 + 1;
            if (Camera.main.aspect < 0.5) {
                maxLineLength -= 2;
            }

            maxLines = kMaxLinesInPortrait;
        }

        MyDebug.Log("WVC: Max line length = " + maxLineLength + " max lines = " + maxLines);

        int currentLine = 0;
        int currentLineLength = 0;

        for (int i = 0; i < _words.Count && currentLine < maxLines; i++) {
            int wordLength = _words[i].Length;
            // A word wraps when the current length plus a space plus the word exceeds the budget,
            // except on the last allowed line. `currentLine` therefore never passes maxLines−1,
            // and overflow piles onto that line. Example at 15: APPLE (5), then BANANA gives 5+1+6
            // = 12 on the same line, then CHERRY gives 12+1+6 = 19, so it moves to the next line.
            if (currentLineLength + 1 + wordLength > maxLineLength && currentLine != maxLines - 1) {
                //new line
                currentLine++;
                currentLineLength = 0;
            }

            GameObject go = Instantiate(_wordPrefab);
            List<GameObject> charFrame = new List<GameObject>();

            for (int j = 0; j < _words[i].Length; j++) {
                string s = _words[i].Substring(j, 1);
                // The colors list must have an entry for every letter of every word.
                WWConstants.BoneColor color = _colors[i][j];
                GameObject goFrame = Instantiate(_framePrefab);
                goFrame.GetComponent<EmptyFrameControllerUIVer1_1>().hintChar = s;
                goFrame.GetComponent<ChangeSpriteControllerUI>().BoneColor = color;
                charFrame.Add(goFrame);
                goFrame.transform.SetParent(go.transform, false);
            }

            _charFrames.Add(charFrame);
            _frameContainers.Add(go);
            go.transform.SetParent(_lineObjects[currentLine].transform, false);

            // A space is counted only between words, never before the first word on a line.
            if (currentLineLength != 0) {
                currentLineLength++;
            }

            currentLineLength += wordLength;
        }

        for (int j = 0; j < _lineObjects.Length; j++) {
            // Shows every line up to the last one used and hides the rest.
            _lineObjects[j].SetActive(j <= currentLine && j < maxLines);
        }

        // Saved hints are restored only for a saved level with hint saving enabled, and any
        // restored hint marks hints as used.
        if (_sp.IfCurrentLevelSaved() && _mainGameManager.saveAndLoadHints) {
            bool thereAreHintsOpened = OpenSavedHints();
            if (thereAreHintsOpened) {
                _mainGameManager.SetHintsUsed();
            }
        }

        // Hints and solved words are reapplied onto the fresh frames. The layout is forced
        // immediately so frame positions are current for the ice pass and for position lookups.
        OpenSolvedWords();
        RebuildLayout();
        IceChars(quickIce);
    }

    private IEnumerator OpenWordCorutine(string wordToOpen, int index, float delay) {
        // After the delay, the letters are revealed first, then the container pulses and particles
        // fire at each letter.
        yield return new WaitForSeconds(delay);

        OpenWordWithStringAndIndex(wordToOpen, index);
        AnimateWordBulb(index);
        ShowWordParticleEffect(index);
    }

    private void OpenWordWithStringAndIndex(string wordToOpen, int i) {
        for (int j = 0; j < _charFrames[i].Count; j++) {
            // Letters are taken from the string by index, so the string must have at least as many
            // characters as the word has frames.
            _charFrames[i][j].GetComponent<EmptyFrameControllerUIVer1_1>().RegularChar = wordToOpen.Substring(j, 1);
            _charFrames[i][j].GetComponent<EmptyFrameControllerUIVer1_1>().opened = true;
            _charFrames[i][j].GetComponent<ChangeSpriteControllerUI>().Filled = true;
        }
    }

    private void RebuildLayout() {
        // The root is rebuilt first, then each line's own layout group.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
        for (int i = 0; i < _lineObjects.Length; i++) {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_lineObjects[i].GetComponent<RectTransform>());
        }
    }

    private void AnimateWordBulb(int wordIndex) {
        _frameContainers[wordIndex].transform.DOScale(1.2f, 0.2f).OnComplete(() => {
            _frameContainers[wordIndex].transform.DOScale(1f, 0.2f);
        });
    }

    private void ShowWordParticleEffect(int wordIndex) {
        for (int j = 0; j < _charFrames[wordIndex].Count; j++) {
            // Particles use the prefab of each letter's color and are placed at the letter without
            // being parented to it.
            GameObject go = Instantiate(_particles[(int)_charFrames[wordIndex][j].GetComponent<ChangeSpriteControllerUI>().BoneColor]);
            go.transform.position = _charFrames[wordIndex][j].transform.position;
            go.GetComponent<ParticleSystem>().Play();
        }
    }

    private void OpenWordByIndex(int wordIndex) {
        // Indexes outside the words list are ignored.
        if (wordIndex >= 0 && wordIndex < _words.Count) {
            for (int i = 0; i < _charFrames[wordIndex].Count; i++) {
                OpenWordWithStringAndIndex(_words[wordIndex], wordIndex);
            }
        }
    }

    private void OpenSolvedWords() {
        for (int i = 0; i < _words.Count; i++) {
            if (_openedWordsIndexes.Contains(i)) {
                OpenWordByIndex(i);
            }
        }
    }

    private void OpenOneHintCharByIndexInWord(string word, int charIndex, bool tutorial = false) {
        // A word not in the current list, or not yet built into frames, is ignored. In tutorial
        // mode the hint is neither saved nor given an effect.
        int wordIndex = GetWordIndexByString(word);
        if (wordIndex < 0 || _charFrames.Count <= wordIndex) {
            return;
        }

        EmptyFrameControllerUIVer1_1 ec = _charFrames[wordIndex][charIndex].GetComponent<EmptyFrameControllerUIVer1_1>();
        if (!ec.hintEnabled) {
            ec.hintEnabled = true;
            ec.RegularChar = string.Empty;
            if (!tutorial) {
                _mainGameManager.SaveHints(word, charIndex);
                ShowHintEffect(_charFrames[wordIndex][charIndex]);
            }
        }
    }

    private void AnimateHide() {
        // Slides left by this object's width after `_timeToPauseHide`, then calls `OnHideEnded`.
        // The tweener is kept so `AnimateShow` can cancel it.
        float rectWidth = _rt.rect.width;
        _movConAnimTweener = _movingContainer.DOAnchorPosX(-rectWidth, _timeToHide).SetDelay(_timeToPauseHide).SetEase(Ease.InBack).
            OnComplete(OnHideEnded);
    }

    private void AnimateHideLastWord() {
        float rectWidth = _rt.rect.width;
        // Same slide-out, but on completion it only destroys the frames, with no rebuild or
        // slide-in.
        _movConAnimTweener = _movingContainer.DOAnchorPosX(-rectWidth, _timeToHide).SetDelay(_timeToPauseHide).SetEase(Ease.InBack).
            OnComplete(ClearAll);
    }

    private void AnimateShow(bool repositionFirst = false) {
        // Killing the stored tween lets a show take over from a hide or show still running.
        if (_movConAnimTweener != null) {
            _movConAnimTweener.Kill();
        }
        if (repositionFirst) {
            float rectWidth = _rt.rect.width;
            _movingContainer.anchoredPosition = new Vector2(-rectWidth, 0f);
        }
        _movConAnimTweener = _movingContainer.DOAnchorPos(new Vector2(0f, 0f), _timeToHide).SetEase(Ease.OutBack).
            OnComplete(OnShowEnded);
    }

    private void OnHideEnded() {
        // The flag is cleared first, so this rebuild-and-show runs once per `InitWithWords`.
        if (_updateInAnimation) {
            _updateInAnimation = false;
            ClearAll();
            UpdateWords();
            AnimateShow();
        }
    }

    private void OnShowEnded() {
        // Ice is applied with the slow animation once the container is in place, and then
        // listeners are notified.
        IceChars(false);
        if (OnWordsShowAnimationEnded != null) {
            OnWordsShowAnimationEnded.Invoke();
        }
    }

    /// <summary>
    /// Restores saved hint indexes per word, ignoring any index beyond the word's length. Returns
    /// true if any word had saved indexes.
    /// </summary>
    private bool OpenSavedHints() {
        bool thereAreHintsOpened = false;
        for (int i = 0; i < _words.Count; i++) {
            List<int> frameIndexes = _mainGameManager.RestoreHints(_words[i]);
            if (frameIndexes.Count > 0) {
                thereAreHintsOpened = true;
            }
            for (int j = 0; j < frameIndexes.Count; j++) {
                int index = frameIndexes[j];
                if (_charFrames[i].Count > index) {
                    _charFrames[i][index].GetComponent<EmptyFrameControllerUIVer1_1>().hintEnabled = true;
                    _charFrames[i][index].GetComponent<EmptyFrameControllerUIVer1_1>().RegularChar = string.Empty;
                }
            }
        }
        return thereAreHintsOpened;
    }

    private void ShowHintEffect(GameObject emptyFrame, float delay = 0f) {
        emptyFrame.GetComponent<Animator>().SetTrigger("ShowHint");

        // The particle prefab is picked by the frame's color and parented to the frame.
        // `startDelay` holds back the burst to match a delayed hint open.
        int color = (int)emptyFrame.GetComponent<ChangeSpriteControllerUI>().BoneColor;
        GameObject go = Instantiate(_particles[color]);
        go.GetComponent<RectTransform>().SetParent(emptyFrame.GetComponent<RectTransform>(), false);
        go.transform.position = emptyFrame.transform.position;
        var main = go.GetComponent<ParticleSystem>().main;
        main.startDelay = delay;
        go.GetComponent<ParticleSystem>().Play();
    }

    private Vector3 CharToWorldPosition(int wordNumber, int charNumber) {
        return _mainCamera.ScreenToWorldPoint(_charFrames[wordNumber][charNumber].transform.position);
    }

    //если не все хинты открыты, то возвращает индекс слова, в котором наименьшее кол-во открытых хинтов, иначе -1
    private int GetWordWithMinimumHintsOpened() {
        // Solved words are skipped, and so are fully hinted ones. On a tie the earliest word is
        // kept, because the comparison is strict.
        int currentWordIndex = -1;
        int minHints = Int32.MaxValue;

        for (int i = 0; i < _frameContainers.Count; i++) {
            if (_openedWordsIndexes.Contains(i)) {
                continue;
            }

            int hintsCount = 0;
            for (int j = 0; j < _charFrames[i].Count; j++) {
                GameObject charFrame = _charFrames[i][j];
                if (charFrame.GetComponent<EmptyFrameControllerUIVer1_1>().hintEnabled) {
                    hintsCount++;
                }
            }

            if (hintsCount < minHints && _charFrames[i].Count != hintsCount) {
                minHints = hintsCount;
                currentWordIndex = i;
            }
        }

        return currentWordIndex;
    }

    /// <summary>
    /// Scans letter by letter: index 0 across all words, then index 1, and so on up to index 6. The
    /// first frame that is not hinted, not opened and not iced wins, so first letters of all words
    /// are hinted before any second letter. Example: with CAT's C hinted and DOG untouched, the
    /// result is DOG at letter 0. If nothing qualifies, both results are -1.
    /// </summary>
    private int GetWordWithFirstUnopenedChar(out int charIndex) {
        charIndex = -1;
        int wordIndex = -1;
        bool found = false;
        int currentCharIndex = 0;
        while (!found) {
            for (int i = 0; i < _frameContainers.Count; i++) {
                List<GameObject> charFrames = _charFrames[i];
                if (currentCharIndex < charFrames.Count && !charFrames[currentCharIndex].GetComponent<EmptyFrameControllerUIVer1_1>().hintEnabled
                    && !charFrames[currentCharIndex].GetComponent<EmptyFrameControllerUIVer1_1>().opened
                    && !charFrames[currentCharIndex].GetComponent<ChangeSpriteControllerUI>().Iced) {

                    found = true;
                    charIndex = currentCharIndex;
                    wordIndex = i;

                    break;
                }
            }
            if (!found && currentCharIndex < 6) {
                currentCharIndex++;
            } else {
                break;
            }
        }

        return wordIndex;
    }

    #endregion

}
