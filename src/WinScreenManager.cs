/*
 * Win-screen results: Start sends a win analytics event, sets the character skin, starts idle
 * loops and hides the menu. Completions on track 0 drive the rest: a finished FadeIn shows the
 * menu, and a finished FadeOut, started by either button, calls EndMaze with the playAgain flag.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinScreenManager : ResultsScreenManager
{
    [SpineSkin] public string[] characters;
    private bool playAgain = false;

    protected override void Start()
    {
        base.Start();

        SendAnalytics(true);

        // Set charater
        MazeSettings settings;
        if (settings = FindObjectOfType<MazeSettings>())
        {
            // GetCharacterNo() indexes characters, so it must fall within the array; without
            // settings the first skin is used.
            backSprite.Skeleton.SetSkin(characters[settings.GetCharacterNo()]);
        }
        else
        {
            backSprite.Skeleton.SetSkin(characters[0]);
        }
        
        // Idle animations
        backSprite.AnimationState.SetAnimation(1, "BasiliskIdle", true);
        backSprite.AnimationState.SetAnimation(2, "CharacterIdle", true);

        // The menu starts at the hidden height so that MenuAppear can slide it in.
        menuTransform.localPosition = new Vector3(menuTransform.localPosition.x, menuDisappear, menuTransform.localPosition.z);
    }

    // play again button pressed
    public override void PlayAgain()
    {
        playAgain = true;
        QuitToMenu();
    }

    // back to menu button pressed
    public override void QuitToMenu()
    {
        backSprite.AnimationState.SetAnimation(0, "FadeOut", false);
        MenuDisappear();
    }

    protected override void AnimEnd(TrackEntry track)
    {
        if (track.TrackIndex == 0 && backSprite.AnimationState.GetCurrent(0).Animation.Name == "FadeIn")
        {
            MenuAppear();
        }
        else if (track.TrackIndex == 0 && backSprite.AnimationState.GetCurrent(0).Animation.Name == "FadeOut")
        {
            mazeObj.EndMaze(playAgain);
        }
    }
}
