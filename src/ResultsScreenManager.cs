using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Base for result screens. Derived classes supply the button actions and react when an animation
/// on the child skeleton completes.
/// </summary>
public abstract class ResultsScreenManager : MonoBehaviour
{
    public MazeManager blankMaze; // a scene with nothing on it

    protected MazeManager mazeObj = null;
    protected SkeletonGraphic backSprite;
    public RectTransform menuTransform;   // menu to go down/up
    public float menuAppear;              // height to move menu to on appear
    public float menuDisappear;           // height to move menu to on dissapear
    public float menuMoveTime;            // time for the menu move effect

    // Maze specifications
    public Image mazeSizeIcon;
    public Image basSpeedIcon;
    public Image basGazeIcon;

    // Time
    public Text timeText;

    // Steps
    public Text stepsText;

    // Collectibles
    public Text goldText;
    public Text totalGoldText;

    protected virtual void Awake()
    {
        // get a reference to mazeManager - in parent
        mazeObj = GetComponentInParent<MazeManager>();
        // This is the first SkeletonGraphic found on this object or its children. Start subscribes
        // to its completions, and derived screens drive its tracks.
        backSprite = GetComponentInChildren<SkeletonGraphic>();
    }

    protected virtual void Start()
    {
        // Maze specifications from mazeManager and settings
        MazeSettings settings = FindObjectOfType<MazeSettings>();
        // Without a MazeSettings object, the icons keep the sprites set in the editor.
        if (settings != null)
        {
            mazeSizeIcon.sprite = settings.GetMazeSizeImg();
            basSpeedIcon.sprite = settings.GetBasSpeedImg();
            basGazeIcon.sprite = settings.GetBasGazeImg();
        }

        // Time
        int time = (int)(mazeObj.player.timeTaken);
        // The cast above drops the fraction, so 125.7 seconds becomes "2" and "5", which is padded
        // to "2:05". Minutes are not capped, so 3600 seconds shows "60:00".
        string minString = (time / 60).ToString();
        string secString = (time % 60).ToString();
        if (secString.Length == 1) secString = "0" + secString;
        timeText.text = minString + ":" + secString;

        // Steps
        stepsText.text = mazeObj.player.stepsTaken.ToString();

        // Collectibles
        goldText.text = mazeObj.goldCollected.ToString();

        // Animations
        backSprite.AnimationState.Complete += AnimEnd; // in the child
    }

    // Move the menu onto the screen (make appear)
    protected void MenuAppear()
    {
        Debug.Log("GAME OVER: Menu appears");
        // Only the local y changes, over menuMoveTime seconds. The x and z stay where they are.
        menuTransform.DOLocalMoveY(menuAppear, menuMoveTime);
    }

    // Move the menu off the screen (make dissapear)
    protected void MenuDisappear()
    {
        Debug.Log("GAME OVER: Menu disappears");
        menuTransform.DOLocalMoveY(menuDisappear, menuMoveTime);
    }

    protected abstract void AnimEnd(TrackEntry track);

    // ***********************************************************************
    // ------------------------------ BUTTONS --------------------------------
    // ***********************************************************************

    // Implemented in the derived classes
    public abstract void PlayAgain();
    public abstract void QuitToMenu();

    // ***********************************************************************
    // ------------------------ OTHER USEFUL METHODS -------------------------
    // ***********************************************************************

    protected void SendAnalytics(bool win)
    {
        // Nothing is reported when the maze has no menu reference.
        if(mazeObj.menu == null) return;

        var results = mazeObj.GetResultsDictionary();
        // Both events report level index 0 with the maze's results. The log shows the value
        // returned by the send call.
        if (win) Debug.Log("Sent LevelComplete analytic event: " + AnalyticsEvent.LevelComplete(0, results));
        else Debug.Log("Sent LevelFail analytic event: " + AnalyticsEvent.LevelFail(0, results));
    }
}
