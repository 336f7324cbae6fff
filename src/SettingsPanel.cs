/*
 * Opens and closes the settings overlay, which stops time, locks puzzle input and pauses the menu
 * clouds while shown. Toggling is blocked from a day change event until the tile movement ended
 * event. goBackToMain fires the exit event, silences audio and reshows the main menu with a
 * freshly built slot list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public Animator myCamAnimator;
    public Animator mySettinsAnimator;
    public bool panelActive;


    public Slider music_slider_;
    public Slider fx_slider_;

    private bool dayChangeActive = false;
    void Start()
    {
        dayChangeActive = false;

        music_slider_.value = AudioManager.Instance.getVolume(AudioManager.Channel.Music);
        fx_slider_.value = AudioManager.Instance.getVolume(AudioManager.Channel.Sound);
    }

    void OnEnable()
    {
        dayChangeActive = false;
    }

    void Awake()
    {
        EventDispatcher.OnDayChangedHandler += UpdateDayNight;
        EventDispatcher.OnTileMovementEndedHandler += NightTransitionEnded;
    }

    //ui
    public void toggleVisibleAnimator()
    {
        // Closing takes priority when the panel is shown. Otherwise it opens only if input is
        // unlocked, which keeps it shut while the pause panel or the main menu holds the lock.
        if (mySettinsAnimator.GetBool("isShown") && !dayChangeActive)
        {
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_advance);

            PuzzleManager.Instance.puzzle_input_handler.unlockInput();
            myCamAnimator.SetBool("isShown", false);
            mySettinsAnimator.SetBool("isShown", false);
            panelActive = false;
            Time.timeScale = 1;
            MainMenuCloudManager.Instance.UnPauseClouds();
        }
        else if (!PuzzleManager.Instance.puzzle_input_handler.isLocked() && !dayChangeActive)
        {
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_back);

            panelActive = true;
            PuzzleManager.Instance.puzzle_input_handler.lockInput();
            myCamAnimator.SetBool("isShown", true);
            mySettinsAnimator.SetBool("isShown", true);
            Time.timeScale = 0f;
            MainMenuCloudManager.Instance.PauseClouds();
        }
    }

    private void UpdateDayNight(int d)
    {
        // Blocks toggling in both directions until NightTransitionEnded clears it; OnEnable and
        // Start also clear it.
        dayChangeActive = true;
    }

    private void NightTransitionEnded()
    {
        dayChangeActive = false;
    }

    public void goBackToMain()
    {
        // MainMenuPanel handles the exit event by hiding the in-game objects.
        EventDispatcher.onExitGame();

        panelActive = false;

        // Stop all sounds and music:
        AudioManager.Instance.stop(AudioManager.Channel.Music);
        AudioManager.Instance.stop(AudioManager.Channel.Sound);
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_back);

        if (mySettinsAnimator.GetBool("isShown"))
        {
            myCamAnimator.SetBool("isShown", false);
            mySettinsAnimator.SetBool("isShown", false);
        }
        // GetComponentInChildren skips inactive objects, so the MainMenuPanel must sit on an
        // active branch under this panel's parent.
        transform.parent.GetComponentInChildren<MainMenuPanel>().myAnimator.SetBool("isShown", true);
        transform.parent.GetComponentInChildren<MainMenuPanel>().loadGameSlots();

        // kill all sons making sure they don't return to pool
        Pool.Instance.endSonsOnLevelExit();
    }
}
