/*
 * Pauses and resumes play. togglePause does nothing while the settings panel is open; otherwise it
 * switches between locked input with time stopped and unlocked input with time at 1.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour {

	public SettingsPanel settingsPanel;
	public Animator myAnimator;
	public bool isPaused;

    public void togglePause()
    {
        if (!settingsPanel.panelActive)
        {
            if (isPaused)
            {
                PuzzleManager.Instance.puzzle_input_handler.unlockInput();
                setTimeScale(1);
                toggleVisibility();
                isPaused = false;
            }
            else
            {
                PuzzleManager.Instance.puzzle_input_handler.lockInput();
                setTimeScale(0);
                toggleVisibility();
                isPaused = true;
            }
        }
    }

    public void toggleVisibility()
    {
        // Called before isPaused is flipped, so !isPaused is the state being entered.
        myAnimator.SetBool("isPaused", !isPaused);
    }

    public void setTimeScale(float time)
    {
        Time.timeScale = time;
    }
}
