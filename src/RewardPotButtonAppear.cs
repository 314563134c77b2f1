/*
 * Hides a reward pot button at startup unless saved progress allows it, and on request slides it
 * in from off screen. The coroutine activates the button, saves its local position as the target,
 * moves it out by an offset, waits one frame, then tweens it back with DOTween.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using HM;

public class RewardPotButtonAppear : MonoBehaviour
{
    //-Logic
    [SerializeField] private GameObject _potButton;
    [SerializeField] private float _timeToMove = 0.3f;
    [SerializeField] private float _startOffscreenOffset = 600;

    //-Logic
    void Awake() {
        // The button stays hidden until both tutorial flags are set, and also once the current
        // level is passed outside a daily puzzle.
        if (!Toolbox.Instance.statePersister.TutorialRewardPotPassed)
            _potButton.SetActive(false);
        else if (!Toolbox.Instance.statePersister.TutorialFinishedAll) 
            _potButton.SetActive(false);
        else if(Toolbox.Instance.statePersister.CurrentLevelPassed() && !Toolbox.Instance.statePersister.playingDailyPuzzle)
            _potButton.SetActive(false);
    }

    public void AppearButton()
    {
        StartCoroutine(AppearButtonCorutine());
    }

    public Vector3 GetWorldPosToFlyLeaf()
    {
        var screenPos = this.transform.position;
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    //-Logic
    private IEnumerator AppearButtonCorutine()
    {
        _potButton.SetActive(true);
        var endLocalPos = _potButton.transform.localPosition;

        Vector3 startLocalPos;
        // Landscape screens start the button offset to the right and portrait screens start it
        // below; z is set to 0.
        if (Camera.main.aspect>1)
            startLocalPos = new Vector3(endLocalPos.x + _startOffscreenOffset, endLocalPos.y);
        else
            startLocalPos = new Vector3(endLocalPos.x, endLocalPos.y - _startOffscreenOffset);
        _potButton.transform.localPosition = startLocalPos;

        //Edit to wait for one frame
        yield return null;
        _potButton.transform.DOLocalMove(endLocalPos, _timeToMove);
    }
}
