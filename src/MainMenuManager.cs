/*
 * Drives the main menu around three Spine skeletons: the basilisk, the logo and the character
 * preview. At Start the menu panels are hidden at once and saved settings are loaded. The
 * basilisk's bas_intro_over event unfreezes the logo, and when the logo's Appear completes the
 * panels slide in. StartOutro plays the exit animations and locks the settings; the basilisk's
 * bas_outro_over event then calls StartMaze. StartMaze logs an analytics event, spawns a maze that
 * holds a reference back here, and deactivates the menu. ResetMenu returns everything to the idle
 * state.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class MainMenuManager : MonoBehaviour {
    public MazeSettings mazeSettings;

    MenuTransitions_MainMenu transitioner;

    public SkeletonGraphic gfx_basilisk;
    public SkeletonGraphic gfx_logo;
    public CharSelectSprite gfx_charselect;

    public int noBasIdleCyclesBeforeAnim;
    int basIdleCycles;
    public string[] basIdleAnims;

    public GameObject loading;
    public GameObject quitButton;

    public MazeManager mazeObj;

    void Awake() {
        transitioner = GetComponent<MenuTransitions_MainMenu>();
    }

    void Start() {
        DG.Tweening.DOTween.Init();

        transitioner.JumpToDisappear();
        mazeSettings.LoadSettings();
        quitButton.SetActive(false);

        // Idle is queued rather than set, so any animation already on the track plays out before
        // Idle loops.
        gfx_basilisk.AnimationState.AddAnimation(0, "Idle", true, 0);
        gfx_basilisk.AnimationState.Event += BasSpriteEvents;
        gfx_basilisk.AnimationState.Complete += BasCountIdleCycles;

        gfx_logo.AnimationState.Complete += ShowButtons;

        gfx_charselect.sprite.AnimationState.AddAnimation(0, "Idle", true, 0);
    }

    public void ResetMenu() {
        gfx_basilisk.AnimationState.SetAnimation(0, "Idle", true);
        // Clearing the logo track means ShowButtons won't fire again, so the panels are shown
        // directly with Appear below.
        gfx_logo.AnimationState.SetEmptyAnimation(0, 0);
        gfx_charselect.sprite.AnimationState.SetAnimation(0, "Idle", true);

        transitioner.Appear();
        mazeSettings.Unlock();
    }

    public void StartOutro() {
        gfx_basilisk.AnimationState.SetAnimation(0, "StartGame", false);
        gfx_logo.AnimationState.SetAnimation(0, "Disappear", false);
        gfx_charselect.sprite.AnimationState.SetAnimation(0, "StartGame", false);

        transitioner.Disappear();
        mazeSettings.Lock();
    }

    public void StartMaze() {
        var dataDictionary = mazeSettings.GetSettingsDictionary();
        // The settings dictionary only holds Maze Size, Basilisk Speed and Basilisk Gaze, so this
        // Character key does not collide with them.
        dataDictionary.Add("Character", gfx_charselect.GetCurName());

        Debug.Log("Sent LevelStart analytic event: " + AnalyticsEvent.LevelStart(0, dataDictionary));

        var maze = Instantiate(mazeObj);
        // The back-reference to this menu is set on the new copy, not on the prefab.
        maze.menu = this;
        gameObject.SetActive(false);
    }

    void ShowButtons(TrackEntry track) {
        if (gfx_logo.AnimationState.GetCurrent(0).animation.name == "Appear") {
            transitioner.Appear();
        }
    }

    void BasSpriteEvents(TrackEntry track, Spine.Event e) {
        Debug.Log("MENU: Detected Spine event");
        if (e.Data.name == "bas_intro_over") {
            gfx_logo.freeze = false;
        } else if (e.Data.name == "bas_outro_over") {
            StartMaze();
        }
    }

    void BasCountIdleCycles(TrackEntry track) {
        if(gfx_basilisk.AnimationState.GetCurrent(0).animation.Name == "Idle") {
            basIdleCycles++;
            if(basIdleCycles >= noBasIdleCyclesBeforeAnim) {
                gfx_basilisk.AnimationState.AddAnimation(0, basIdleAnims[Random.Range(0, basIdleAnims.Length)], false, 0);
                gfx_basilisk.AnimationState.AddAnimation(0, "Idle", true, 0);

                basIdleCycles = 0;
            }
        }
    }
}
