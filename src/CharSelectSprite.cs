/*
 * Shows the chosen character on the select screen as a Spine skeleton with a name label. A swap
 * runs in two phases: SetSprite updates the name at once and plays a left or right Disappear
 * animation, and when that completes AnimFinished applies the new skin and plays the matching
 * Appear, then a looping Idle. From SetSprite until Appear completes, CanSwap returns false, so
 * callers check it before swapping. SetSprite_NoAnim skips both the animations and the block.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class CharSelectSprite : MonoBehaviour {
    [HideInInspector] public SkeletonGraphic sprite;
    [SpineSkin] public string[] skins;
    /// <summary>
    /// This index is used for both skins and charNames, so the two arrays must line up.
    /// </summary>
    int curSkin;

    bool canSwap = true;

    public Text charName;
    public string[] charNames;

    void Awake() {
        sprite = GetComponent<SkeletonGraphic>();
    }

    void Start() {
        sprite.AnimationState.Complete += AnimFinished;
    }

    public bool CanSwap() {
        return canSwap;
    }

    public void SetSprite(int i, bool right) {
        curSkin = i;
        if (right)
            sprite.AnimationState.SetAnimation(0, "Disappear_arrow_r", false);
        else
            sprite.AnimationState.SetAnimation(0, "Disappear_arrow_l", false);

        charName.text = charNames[curSkin];

        canSwap = false;
    }

    public void SetSprite_NoAnim(int i) {
        curSkin = i;

        charName.text = charNames[curSkin];
        sprite.Skeleton.SetSkin(skins[curSkin]);
    }

    public string GetCurName() {
        return charNames[curSkin];
    }

    void AnimFinished(TrackEntry track) {
        if (sprite.AnimationState.GetCurrent(0).animation.name == "Disappear_arrow_l") {
            sprite.AnimationState.SetAnimation(0, "Appear_arrow_l", false);
            sprite.AnimationState.AddAnimation(0, "Idle", true, 0);

            // The skin changes only here, after the Disappear animation has finished playing.
            sprite.Skeleton.SetSkin(skins[curSkin]);
        } else if (sprite.AnimationState.GetCurrent(0).animation.name == "Disappear_arrow_r") {
            sprite.AnimationState.SetAnimation(0, "Appear_arrow_r", false);
            sprite.AnimationState.AddAnimation(0, "Idle", true, 0);

            sprite.Skeleton.SetSkin(skins[curSkin]);
        } else if (sprite.AnimationState.GetCurrent(0).animation.name == "Appear_arrow_l"
                || sprite.AnimationState.GetCurrent(0).animation.name == "Appear_arrow_r") {
            canSwap = true;
        }
    }
}
