/*
 * Places two bullet transforms symmetrically either side of the word, using the word's rendered
 * width plus a set gap.
 */
using UnityEngine;

public class WinScreenCheerWordController : MonoBehaviour
{
    public Transform leftBullet;
    public Transform rightBullet;

    public float offset;
    public enum RenderType{Normal = 0, UI = 1};
    public RenderType renderType;

    public void UpdateBulletOffset()
    {
        if (renderType == RenderType.Normal)
        {
            MeshRenderer renderer = GetComponent<MeshRenderer>();

            // Half the bounds width plus offset: a word 4 units wide with offset 0.5 gives 2.5, so
            // the bullets sit at x -2.5 and 2.5 while y and z are kept.
            float oset = renderer.bounds.size.x/2 + offset;
            leftBullet.localPosition = new Vector3(-oset, leftBullet.localPosition.y, leftBullet.localPosition.z);
            rightBullet.localPosition = new Vector3(oset, rightBullet.localPosition.y, rightBullet.localPosition.z);
        }
        else
        {
            float wordBoundX = GetComponent<RectTransform>().sizeDelta.x;
            float oset = wordBoundX / 2 + offset;
        }
    }
}
