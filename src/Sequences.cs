/*
 * Plays one DOTween sequence four times with yoyo: rise and turn together, then flatten.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        var mySequence = DOTween.Sequence();

        mySequence.Append(target.DOMoveY(2, 1));
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(.2f, 1));
        // Duration() is 2 here after two 1-second Appends, so the X move spans the whole sequence.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());

        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
