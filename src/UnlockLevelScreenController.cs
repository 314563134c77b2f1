/*
 * MonoBehaviour whose Unity callbacks and level-pack method all have empty bodies, so it performs
 * no work.
 */
using UnityEngine;

public class UnlockLevelScreenController : MonoBehaviour
{
    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
    }

    private void ChangePicAndNameToLevelPack(int levelPack)
    {
    }
}
