/*
 * Shows a statistics screen on game over and hides it when the player continues or starts a new
 * game plus. The Animator bool is_shown tracks whether it is visible. Showing fills the stat
 * texts, locks puzzle input and hides the gameplay UI. Animation callbacks finish each transition:
 * the end of the show reveals the title and freezes time, and the end of the hide restores the UI
 * and refills the puzzle grid.
 */
using LFG_50;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverPanel : MonoBehaviour
{
    public Text value_monsters_at_once;
    public Text value_tiles_swapped;
    public Text value_resources_gathered;
    public Text value_longest_chain;
    public Text value_monsters_killed;
    public Text value_level;
    public Text value_loot_looted;
    public Text value_nights_survived;
    public Text value_consecutive_nights;
    public Text value_spell_cast;
    public Text value_deaths;
    public Text value_dragon_slain;

    public GameObject gameGrid;
    public GameObject spellItemUI;
    public GameObject topInfoUI;
    public GameObject settings;

    public GameObject title;

    void Awake()
    {
        // This subscription is made once in Awake; each game over event calls toggle, so a second
        // event while the panel is shown would hide it.
        EventDispatcher.OnGameOverHandler += toggle;
    }

    public void toggle()
    {
        Animator animator = GetComponent<Animator>();

        if (animator.GetBool("is_shown"))
        {
            animator.SetBool("is_shown", false);
            // Time scale returns to 1 here because the end of the show animation set it to 0.
            Time.timeScale = 1;
            PuzzleManager.Instance.puzzle_input_handler.unlockInput();

            title.SetActive(false);

        }
        else
        {
            // Stats are read before the animation starts, so the texts hold the values from the
            // moment of game over.
            setValues();
            animator.SetBool("is_shown", true);
            PuzzleManager.Instance.puzzle_input_handler.lockInput();
            gameGrid.SetActive(false);
            spellItemUI.SetActive(false);
            topInfoUI.SetActive(false);
            settings.SetActive(false);
        }
    }

    void setValues()
    {
        value_monsters_at_once.text = GameManager.Instance.getStat(Constants.kCount_Atonce);
        value_tiles_swapped.text = GameManager.Instance.getStat(Constants.kCount_Swapped);
        value_resources_gathered.text = GameManager.Instance.getStat(Constants.kCount_Gathered);
        value_longest_chain.text = GameManager.Instance.getStat(Constants.kCount_Chain);
        value_monsters_killed.text = GameManager.Instance.getStat(Constants.kCount_Killed);
        value_level.text = GameManager.Instance.level_.ToString();
        value_loot_looted.text = GameManager.Instance.getStat(Constants.kCount_Loot);
        value_nights_survived.text = GameManager.Instance.getStat(Constants.kCount_Nights);
        value_consecutive_nights.text = GameManager.Instance.getStat(Constants.kCount_Row);
        value_spell_cast.text = GameManager.Instance.getStat(Constants.kCount_Cast);
        value_deaths.text = GameManager.Instance.getStat(Constants.kCount_Deaths);
        value_dragon_slain.text = GameManager.Instance.getStat(Constants.kCount_Dragons);
    }

    public void continueGame()
    {
        // This raises the event first, then calls toggle, which hides the panel if it is currently
        // shown.
        EventDispatcher.onContinueGame();

        toggle();
    }

    public void newGamePlus()
    {
        EventDispatcher.onNewGamePlus();

        toggle();
    }

    public void onHideInAnimationEneded()
    {
        gameGrid.SetActive(true);
        spellItemUI.SetActive(true);
        topInfoUI.SetActive(true);
        settings.SetActive(true);

        // The grid is refilled only after the hide animation ends and the gameplay UI is visible
        // again.
        PuzzleManager.Instance.fillGrid();
    }

    public void onShowAnimationEnded()
    {
        // Show Title

        title.SetActive(true);

        Time.timeScale = 0;
    }
}
