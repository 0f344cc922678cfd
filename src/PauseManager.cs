/*
 * Each press of pauseKey flips the pause state. Pausing sets Time.timeScale to 0 and frees and
 * shows the cursor; resuming sets it to 1 with the cursor locked and hidden. OnGamePaused or
 * OnGameResumed fires afterwards.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour
{
    [Header("Настройки паузы")]
    public KeyCode pauseKey = KeyCode.Escape;

    public event System.Action OnGamePaused;
    public event System.Action OnGameResumed;

    private bool isPaused = false;

    void Update()
    {
        if (Input.GetKeyDown(pauseKey))
        {
            isPaused = !isPaused;
            Time.timeScale = isPaused ? 0f : 1f;
            Cursor.lockState = isPaused ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = isPaused;

            if (isPaused)
            {
                OnGamePaused?.Invoke();
            }
            else
            {
                OnGameResumed?.Invoke();
            }
        }
    }
}
