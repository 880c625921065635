using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Title menu actions.
/// </summary>
public class TitleControl : MonoBehaviour
{
    /// <summary>
    /// Application.Quit has no effect in the editor.
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }
    /// <summary>
    /// Loads the active scene afresh: every object of it starts again as at launch.
    /// </summary>
    public void NewGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
