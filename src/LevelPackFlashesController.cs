/*
 * Plays a level-complete effect on a row of zipper sprites when enabled. Every zipper before the
 * current level index gets the colored sprite. After delayToLastZip, the zipper at that index is
 * colored, raised one sorting step, blown up to scale 50 and tweened back to 1 over 0.3 seconds. A
 * flash particle then spawns at its position and Boom triggers fire on two animators.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LevelPackFlashesController : MonoBehaviour
{
    public GameObject[] zippers;
    public Sprite coloredSprite;
    public GameObject flashParticle;

    [SerializeField]
    [Space]
    private float shakeTime = 0.5f;
    [SerializeField]
    private float delayToLastZip = 0.5f;

    [SerializeField]
    private Animator selfAnim;
    [SerializeField]
    private Animator mageAnim;

    private GameObject _zipToScale;
    private int _lev;

    void OnEnable()
    {
        ShowWithCurrentLevel();
    }

    void OnDisable()
    {
        MyDebug.Log(string.Empty);
    }

    void ShowWithCurrentLevel()
    {
        _lev = Toolbox.Instance.statePersister.CurrentLevel;
        ShowWithWinLevel();
    }

    void ShowWithWinLevel()
    {
        // Zippers 0 to CurrentLevel-1 are colored at once; the zipper at CurrentLevel is handled
        // by AnimateLastZip.
        for (int i = 0; i < _lev; i++)
        {
            zippers[i].GetComponent<SpriteRenderer>().sprite = coloredSprite;
        }
        StartCoroutine(AnimateLastZip());
    }

    IEnumerator AnimateLastZip()
    {
        yield return new WaitForSeconds(delayToLastZip);
        // zippers needs at least CurrentLevel + 1 entries.
        _zipToScale = zippers[_lev];
        _zipToScale.GetComponent<SpriteRenderer>().sprite = coloredSprite;
        SpriteRenderer sr = _zipToScale.GetComponent<SpriteRenderer>();
        // Draws the shrinking zipper over its neighbours.
        sr.sortingOrder += 1;
        _zipToScale.transform.localScale = new Vector3(50, 50, 1);
        _zipToScale.transform.DOScale(new Vector3(1, 1, 1), 0.3f).OnComplete(MakeParticleAndColor);
    }

    void MakeParticleAndColor()
    {
        ScaleDownObjects();
        Instantiate(flashParticle, _zipToScale.transform.position, Quaternion.identity);
    }

    void ScaleDownObjects()
    {
        mageAnim.SetTrigger("Boom");
        selfAnim.SetTrigger("Boom");
    }
}
