/*
 * Runs the lose screen on top of the shared results-screen base. The Spine character plays Appear
 * and then a looping Idle, and the menu is brought in at that point. The retry and back-to-menu
 * buttons play a Disappear animation, and when it ends EndMaze is called with true or false. While
 * the character idles, a random extra animation is queued after every noBasIdleCyclesBeforeAnim
 * Idle loops.
 */
using UnityEngine;
using Spine;
using DG.Tweening;

public class LoseScreenManager : ResultsScreenManager {

    public int noBasIdleCyclesBeforeAnim;
    int basIdleCycles;
    [Spine.Unity.SpineAnimation]
    public string[] basIdleAnims;

    protected override void Start() {
        base.Start();

        SendAnalytics(false);

        backSprite.AnimationState.Complete += BasCountIdleCycles;

        BeginAnim();
    }

    public void BeginAnim() {
        backSprite.AnimationState.SetAnimation(0, "Appear", false);
        backSprite.AnimationState.Update(0);
        // The menu starts at menuDisappear and only moves in once AnimEnd sees Appear finish.
        menuTransform.localPosition = new Vector3(menuTransform.localPosition.x, menuDisappear, menuTransform.localPosition.z);
    }

    public override void PlayAgain() {
        backSprite.AnimationState.SetAnimation(0, "Disappear_Retry", false);
        MenuDisappear();
    }

    public override void QuitToMenu() {
        backSprite.AnimationState.SetAnimation(0, "Disappear_ToMenu", false);
        MenuDisappear();
    }

    void BasCountIdleCycles(TrackEntry track) {
        if(backSprite.AnimationState.GetCurrent(0).animation.Name == "Idle") {
            basIdleCycles++;
            // Example: with noBasIdleCyclesBeforeAnim at 3, the third completed Idle loop queues
            // one random entry from basIdleAnims and then Idle again, and the count restarts. A
            // value of 0 or 1 triggers on every loop.
            if(basIdleCycles >= noBasIdleCyclesBeforeAnim) {
                backSprite.AnimationState.AddAnimation(0, basIdleAnims[Random.Range(0, basIdleAnims.Length)], false, 0);
                backSprite.AnimationState.AddAnimation(0, "Idle", true, 0);

                basIdleCycles = 0;
            }
        }
    }

    protected override void AnimEnd(TrackEntry track) {
        if(backSprite.AnimationState.GetCurrent(0).animation.Name == "Appear") {
            backSprite.AnimationState.SetAnimation(0, "Idle", true);
            MenuAppear();
        } else if(backSprite.AnimationState.GetCurrent(0).animation.Name == "Disappear_Retry") {
            mazeObj.EndMaze(true);
        }else if(backSprite.AnimationState.GetCurrent(0).animation.Name == "Disappear_ToMenu") {
            mazeObj.EndMaze(false);
        }
    }
}
