using UnityEngine;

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
    public void NewGame()
    {

    }
}
