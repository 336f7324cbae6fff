/*
 * Drives the main menu. It builds one entry per save slot: a load entry showing the saved day,
 * prestige and health when that slot's save file exists, and a new-game entry otherwise. The
 * chosen slot goes to GameManager to start or load play. While the menu is up, puzzle input is
 * locked and the in-game objects are hidden behind coverUp; starting play reverses both and hides
 * the menu through its animator. A slot marked by deleteGameSlot or setSlotToBeDeleted is removed
 * by a later deleteGameConfirmation, which then rebuilds the list.
 */
using UnityEngine;

public class MainMenuPanel : MonoBehaviour
{
    public Animator myAnimator;
    public GameObject slotsList;
    public GameObject loadGameSlotPrefab;
    public GameObject newGameSlotPrefab;
    public GameObject settingsPanel;
    public GameObject puzzleManager;
    public GameObject playerStats;
    public GameObject spellsAndItems;
    public GameObject coverUp;

    /// <summary>
    /// Set in Awake to the most recently awoken panel; nothing here clears it.
    /// </summary>
    public static MainMenuPanel instance;
    /// <summary>
    /// Read by deleteGameConfirmation, so deleteGameSlot or setSlotToBeDeleted must run before it;
    /// it starts at 0.
    /// </summary>
    private int slotToBeDeleted;
    /// <summary>
    /// True from newGame or loadGame until OnLoadLevelEnd; while it is set, deleteGameSlot does
    /// nothing.
    /// </summary>
    private bool loadingLevelFlag = false;

    [Tooltip("Usually 80hp")]
    public float healthPerHealthbar;

    public void Awake()
    {
        instance = this;
        // The exit event hides the in-game objects again when play returns here; OnDestroy removes
        // this handler.
        EventDispatcher.OnExitGameHandler += onOpenMainMenuPanel;
    }

    public void OnDestroy()
    {
        EventDispatcher.OnExitGameHandler -= onOpenMainMenuPanel;
    }

    public void Start()
    {
        Time.timeScale = 1;

        // Input stays locked while the menu is shown; newGame and loadGame unlock it.
        PuzzleManager.Instance.puzzle_input_handler.lockInput();

        loadGameSlots();

        onOpenMainMenuPanel();
    }

    public void onOpenMainMenuPanel()
    {
        disableInGameGizmos();
    }

    public void OnLoadLevelEnd()
    {
        loadingLevelFlag = false;
    }

    public void newGame(int slot)
    {
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_advance);

        // The settings panel sets timeScale to 0 and locks input, and goBackToMain restores
        // neither, so starting play has to reset both here.
        Time.timeScale = 1;

        PuzzleManager.Instance.puzzle_input_handler.unlockInput();

        GameManager.Instance.newGame(slot);

        myAnimator.SetBool("isShown", false);

        enableInGameGizmos();

        // Only deleteGameSlot checks this flag; OnLoadLevelEnd clears it.
        loadingLevelFlag = true;
    }

    public void loadGame(int slot)
    {
        AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_advance);

        Time.timeScale = 1;

        PuzzleManager.Instance.puzzle_input_handler.unlockInput();

        GameManager.Instance.loadGame(slot);

        myAnimator.SetBool("isShown", false);

        enableInGameGizmos();

        loadingLevelFlag = true;
    }

    public void deleteGameConfirmation()
    {
        // The list is rebuilt afterwards, so the slot shows as a new-game entry if the delete
        // removed the file that ES2.Exists checks.
        GameManager.Instance.deleteGame(slotToBeDeleted);
        loadGameSlots();
    }

    public void deleteGameSlot(int slot)
    {
        // Marking is ignored between starting play and OnLoadLevelEnd.
        if (!loadingLevelFlag)
        {
            slotToBeDeleted = slot;
            AudioManager.Instance.play(AudioManager.Channel.Sound, AudioManager.Instance.fx_menu_back);
        }
    }

    private void enableInGameGizmos()
    {
        puzzleManager.SetActive(true);
        playerStats.SetActive(true);
        spellsAndItems.SetActive(true);
        settingsPanel.SetActive(true);
        // coverUp is always set opposite to the other four objects, both here and in
        // disableInGameGizmos.
        coverUp.SetActive(false);
    }

    private void disableInGameGizmos()
    {
        puzzleManager.SetActive(false);
        playerStats.SetActive(false);
        spellsAndItems.SetActive(false);
        settingsPanel.SetActive(false);
        coverUp.SetActive(true);
    }


    public void loadGameSlots()
    {
        // Clear the list
        foreach (var slot in slotsList.GetComponentsInChildren<GameSlot>())
        {
            // Destroy takes effect at the end of the frame, so the old entries stay under
            // slotsList while the new ones are added after them.
            Destroy(slot.gameObject);
        }

        // Refresh list
        for (int i = 0; i < Constants.kMaxGameSlots; ++i)
        {
            // Each index from 0 to kMaxGameSlots - 1 gets exactly one entry: a load entry if its
            // save file exists, otherwise a new-game entry.
            if (ES2.Exists(Constants.kSavedGamePrefix + i.ToString() + Constants.kSavedGameSuffix))
            {
                loadGameIntoSlot(i);
            }
            else
            {
                addNewGameSlot(i);
            }
        }
    }

    private void loadGameIntoSlot(int slotNumber)
    {
        GameObject loadGameSlot = Instantiate(loadGameSlotPrefab);
        loadGameSlot.transform.SetParent(slotsList.transform);
        // SetParent keeps world scale by default, so under a scaled canvas the local scale would
        // change; resetting it to 1 gives the entry the list's scale.
        loadGameSlot.transform.localScale = new Vector3(1, 1, 1);
        loadGameSlot.GetComponent<LoadGameSlot>().slotNumber = slotNumber;

        //tag=day_number
        int day_number = ES2.Load<int>(GameManager.Instance.getLoadFile(slotNumber) + "?tag=day_number_");
        loadGameSlot.GetComponent<LoadGameSlot>().updateDayLabel(day_number);

        //tag=prestige
        int prestige = ES2.Load<int>(GameManager.Instance.getLoadFile(slotNumber) + "?tag=prestige_");
        loadGameSlot.GetComponent<LoadGameSlot>().updateNgPlusIndicator(prestige);

        //tag=health
        int health = ES2.Load<int>(GameManager.Instance.getLoadFile(slotNumber) + "?tag=health_");
        //tag=level
        int level = ES2.Load<int>(GameManager.Instance.getLoadFile(slotNumber) + "?tag=level_");


        //healthbar0(20)
        int maxHealth0 = (level * Constants.kMaxLife_Per_Level + Constants.kMaxLife_Base) * Constants.kDebug_DudeMaxHealthMultiplier;

        // HealthBar0 shows maximum health as a share of one bar, capped at full. With
        // healthPerHealthbar at 80, a maximum of 40 gives 0.5, and 80 or more gives 1.
        if (maxHealth0 > healthPerHealthbar)
        {
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar0.fillAmount = 1;
        }
        else
        {
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar0.fillAmount = maxHealth0 / healthPerHealthbar;
        }

        // Health is spread over three bars of healthPerHealthbar each. With 80, health 100 gives
        // bar1 = 1 and bar2 = 20/80 = 0.25. Zero health leaves every bar empty.
        if (health < healthPerHealthbar)
        {
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar1.fillAmount = health / healthPerHealthbar;
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar2.fillAmount = 0;
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar3.fillAmount = 0;
        }
        else if (health < healthPerHealthbar * 2)
        {
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar1.fillAmount = 1;
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar2.fillAmount = (health - healthPerHealthbar) / healthPerHealthbar;
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar3.fillAmount = 0;
        }
        else
        {
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar1.fillAmount = 1;
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar2.fillAmount = 1;
            // Health of twice healthPerHealthbar or more lands here. With 80, health 200 gives
            // bar3 = (200 - 160) / 80 = 0.5.
            loadGameSlot.GetComponent<LoadGameSlot>().HealthBar3.fillAmount = (health - (healthPerHealthbar * 2)) / healthPerHealthbar;
        }
    }

    /// <summary>
    /// Unlike deleteGameSlot, this marks the slot even while a level is loading and plays no sound.
    /// </summary>
    public void setSlotToBeDeleted(int slot)
    {
        slotToBeDeleted = slot;
    }

    private void addNewGameSlot(int slotNumber)
    {
        GameObject newGameSlot = Instantiate(newGameSlotPrefab);
        newGameSlot.transform.SetParent(slotsList.transform);
        newGameSlot.transform.localScale = new Vector3(1, 1, 1);
        // NewGameSlot.createGame passes this number to newGame.
        newGameSlot.GetComponent<NewGameSlot>().slotNumber = slotNumber;
    }
}
