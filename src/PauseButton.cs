/*
 * Toggles the maze's pause through MazeManager and swaps the button image to match; Awake needs a
 * MazeManager in a parent and an Image here.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseButton : MonoBehaviour
{
    private MazeManager mazeObj;
    private Image sprite;
    
    public Sprite pauseSprite;
    public Sprite playSprite;

    private void Awake()
    {
        // get a reference to mazeManager - in parent
        mazeObj = GetComponentInParent<MazeManager>();
        sprite = GetComponent<Image>();
    }

    public void OnClick()
    {
        mazeObj.Pause();
        // Pause() has already run, so this reads the new state: paused shows the play sprite.
        if (mazeObj.pause)
        {
            sprite.sprite = playSprite;
            Debug.Log("PAUSE");
        }
        else
        {
            sprite.sprite = pauseSprite;
            Debug.Log("PLAY");
        }
    }
}
