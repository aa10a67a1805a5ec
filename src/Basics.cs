/*
 * Starts two endless yoyo tweens that shift cubeA and cubeB by the same relative offset, each
 * through a different DOTween call.
 */
using DG.Tweening;
using UnityEngine;

public class Basics : MonoBehaviour
{
    public Transform cubeA, cubeB;

    void Start()
    {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        cubeA.DOMove(new Vector3(-2f, 2f), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2f, 2f), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
