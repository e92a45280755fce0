using UnityEngine;

/// <summary>
/// Window asking whether to quit; it closes as the other windows do.
/// </summary>
public class QuitWindow : MonoBehaviour
{
    public void CancelWindow()
    {
        // Presses within 2 seconds of the level load are ignored.
        if (Time.timeSinceLevelLoad < 2f)
            return;

        Helpers.Task(ReloadWindow.Close(this), this);
    }
}
