using UnityEngine;

public class QuitGame : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Application.Quit does nothing inside the editor.
        if (Input.GetButtonDown("Cancel"))
           Application.Quit();
    }


    public void QuitButton()
    {
        Application.Quit();
    }
}
