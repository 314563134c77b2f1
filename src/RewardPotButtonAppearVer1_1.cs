/*
 * Hides the reward pot button at startup unless saved progress allows it, and on request slides it
 * in from off screen with a DOTween move. The coroutine activates the button, has its
 * UIRectRotationChangerButton reposition it, records that local position as the target, offsets
 * it, waits a frame, then tweens it back.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using HM;

public class RewardPotButtonAppearVer1_1 : MonoBehaviour
{
    //-Logic
    [SerializeField] private GameObject _potButton;
    [SerializeField] private float _timeToMove = 0.3f;
    [SerializeField] private float _startOffscreenOffset = 600;

    //-Logic
    void Awake() {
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
        // Reads the pot button's own transform position and treats it as a screen point for the
        // main camera.
        var screenPos = _potButton.transform.position;
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    //-Logic
    private IEnumerator AppearButtonCorutine()
    {
        _potButton.SetActive(true);

        // The button must carry a UIRectRotationChangerButton, and the end position read below is
        // taken after this reposition.
        _potButton.GetComponent<UIRectRotationChangerButton>().RepositionNow();

        var endLocalPos = _potButton.transform.localPosition;

        Vector3 startLocalPos;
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
