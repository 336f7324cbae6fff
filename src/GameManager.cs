/*
 * Holds the central game state (level, xp, day, prestige, health and a table of statistics) and
 * saves or loads it per slot through ES2. A new game resets the world and these fields, starts
 * play, and saves once the grid-fill animation ends. Loading reads every field from the slot file,
 * hands inventory, spells, world and puzzle to their own loaders, and starts play in fast mode.
 * Player death runs a coroutine that fades in a game-over overlay, reloads the current slot and
 * fades the overlay out. Caps for shield and sword come from building levels, and music helpers
 * chain an intro track into a looping one.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public bool playing_;
	public bool paused_;
	public bool casualMode_;

	public int currentGameSlot;
	public int level_ = 1;
	public int xp_;
	public int day_number_ = 1;
	public int prestige_;
	public int health_;

	public Inventory inventory_;
	public SpellsAndScrip spellItem;

	public bool saveOnQuit;
	public UnityEngine.UI.Button settingsButton;

	public Animator difficultySliderAnimator;

	/// <summary>
	/// Running statistics: count adds to a key, setIfHigher keeps the maximum, and getStat returns
	/// the value as text. It is saved with the game, and savePersistents can also save it alone.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, int> counts_;
	private YieldInstruction waitForFrame = new WaitForEndOfFrame();

	public GameObject[] itemsToHideOnGameOver;
	public GameObject[] itemsToShowOnGameOver;

	public void Awake()
	{
		Instance = this;
		Application.targetFrameRate = 30;
		counts_ = new System.Collections.Generic.Dictionary<string, int>();

		inventory_ = new Inventory();

		EventDispatcher.OnPauseChangedHandler += onPauseChanged;
		EventDispatcher.OnNewGamePlusHandler += newGamePlus;
		EventDispatcher.OnContinueGameHandler += continueGame;
	}

	private void Start()
	{
		WorldManager.Instance.init();
	}

	/// <summary>
	/// is_loaded selects fastInit for a game restored from a save and normalInit for a fresh game.
	/// </summary>
	public void play(bool is_loaded)
	{
		playing_ = true;

		if (is_loaded)
			WorldManager.Instance.fastInit();
		else
			WorldManager.Instance.normalInit();
	}

	public void gameOver()
	{
		// The dragon count is added before saveGame so that the saved tally includes it.
		Instance.count(Constants.kCount_Dragons, 1);
		Debug.Log("Game Over");
		saveGame();
		EventDispatcher.onGameOver();
	}

	public void count(string key, int number)
	{
		// A missing key starts at zero, so two calls of count(key, 1) leave 2.
		if (!counts_.ContainsKey(key))
		{
			counts_[key] = 0;
		}
		counts_[key] += number;
	}

	public void setIfHigher(string key, int number)
	{
		if (!counts_.ContainsKey(key))
		{
			// The first value is stored as given; later calls replace it only when larger, so 5
			// followed by 3 leaves 5.
			counts_.Add(key, number);
		}
		else
		{
			counts_[key] = number > counts_[key] ? number : counts_[key];
		}
	}

	public string getStat(string key)
	{
		if (counts_.ContainsKey(key))
		{
			return counts_[key].ToString();
		}
		return "0";
	}

	public void doPrestige()
	{
		count(Constants.kCount_Prestige, 1);
		prestige_++;
		saveGame();
	}

	public int maxHealth(int lvl = 0)
	{
		// 0 stands for the current level, so level 0 itself cannot be asked for.
		if (lvl == 0)
		{
			lvl = level_;
		}
		return (Constants.kMaxLife_Base + (Constants.kMaxLife_Per_Level * lvl)) * Constants.kDebug_DudeMaxHealthMultiplier;
	}

	public int maxShield()
	{
		// The shield cap is 3 times the wood building's tile_mod, and falls back to 3 when that
		// building has no current level.
		int tile_level = 1;
		Building wood = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Wood);
		BuildingLevel cur = wood.getCurrentLevel();
		if (cur != null)
			tile_level = cur.tile_mod;
		return 3 * tile_level;
	}

	public int maxSword()
	{
		int tile_level = 1;
		Building sword = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
		BuildingLevel cur = sword.getCurrentLevel();
		if (cur != null)
			tile_level = cur.tile_mod;
		// The sword cap gains 2 for every 3 tile levels: tile_mod 1 to 3 gives 3, 4 to 6 gives 5,
		// and 7 gives 7.
		return 3 + Mathf.FloorToInt((tile_level - 1f) / 3f) * 2;
	}

	public int maxMana()
	{
		return Constants.kMaxMana_Base;
	}

	public bool magicEnabled()
	{
		// Magic needs at least the required number of gems and a built mana building, meaning a
		// level above -1.
		return inventory_.gems_ >= Constants.kTower_RequiredGems_Number && WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Mana).current_level_ > -1;
	}

	public int swordDamage()
	{
		int tile_level = 1;
		Building sword = WorldManager.Instance.getBuildingByResource(Resource.ResourceType.Stone);
		// A missing building or level -1 leaves tile_level at 1, which gives a damage of 1.
		if (sword != null && sword.current_level_ >= 0)
		{
			BuildingLevel cur = sword.getCurrentLevel();
			tile_level = cur.tile_mod;
		}
		// Integer division rounds down: tile level 4 gives 1 + 3 - 1 = 3.
		return 1 + (tile_level - 1) - Mathf.FloorToInt((tile_level - 1) / 3);
	}

	public void initiateNewGameVariables()
	{
		level_ = 1;
		// Health is computed after level_ is reset, so it uses the level-1 maximum.
		health_ = maxHealth();
		xp_ = 0;
		day_number_ = 1;
		prestige_ = 0;

		if( inventory_ != null )
		{
			inventory_.reset();
		}
		else
		{
			inventory_ = new Inventory();
		}

		if( counts_ != null )
		{
			counts_.Clear();
		}
		else
		{
			counts_ = new System.Collections.Generic.Dictionary<string, int>();
		}

		if (spellItem != null)
		{
			spellItem.resetDiscoveries();
		}
		else
			Debug.LogError("No bottom GUI assigned to game manager.");
	}

	public void setDifficulty(bool difficulty)
	{
		casualMode_ = difficulty;
		difficultySliderAnimator.SetBool( "isEasy", casualMode_);
	}

	public void toggleDifficulty()
	{
		setDifficulty (!casualMode_);
	}

	public void newGame(int slotNumber)
	{
		// The slot is set first so that the save made in OnAnimateGridEnd goes to this slot.
		currentGameSlot = slotNumber;
		WorldManager.Instance.reset();
		initiateNewGameVariables();

		// Play Game
		play(false);
		// Settings stay disabled while the grid fills, and OnAnimateGridEnd enables them again
		// after the first save.
		settingsButton.interactable = false;

		PuzzleManager.Instance.animateFillGrid (1.0f, OnAnimateGridEnd);

		EventDispatcher.onStartNewGame();
	}

	void OnAnimateGridEnd()
	{
		saveGame ();
		settingsButton.interactable = true;
	}

	public void onDudeDeath()
	{
		StartCoroutine ("coroutineFadeToBlack");
	}

	public void onDudeDeathEnd()
	{
		WorldManager.Instance.corroutineFlag = true;
		// Death restores the last save of the current slot; checkAfterGameReset then raises low
		// health.
		loadGame (GameManager.Instance.currentGameSlot);
		checkAfterGameReset ();
	}

	IEnumerator coroutineFadeToBlack()
	{
		// The HUD items are hidden and the overlay fades in by 0.05 every 0.03 s, which is 20
		// steps or about 0.6 s. The coroutine then waits, reloads, restores the HUD, fades out at
		// the same rate and deactivates the overlay.
		yield return new WaitForSeconds (Constants.kDeath_Before_Duration);
		foreach (GameObject item in itemsToHideOnGameOver) {
			item.SetActive (false);
		}

		float fadeAlpha = 0.0f;

		foreach (GameObject item in itemsToShowOnGameOver) {
			item.SetActive (true);
			item.GetComponent<CanvasGroup> ().alpha = 0.0f;
		}

		while (fadeAlpha < 1.0f) {
			fadeAlpha = Mathf.Clamp (fadeAlpha + 0.05f, 0.0f, 1.0f);
			foreach (GameObject item in itemsToShowOnGameOver) {
				item.GetComponent<CanvasGroup> ().alpha = fadeAlpha;	
			}
			yield return new WaitForSeconds (0.03f);
		}

		yield return new WaitForSeconds(Constants.kDeath_After_Duration);
		// The reload happens while the overlay is fully opaque, so the change of state is covered.
		onDudeDeathEnd ();

		foreach (GameObject item in itemsToHideOnGameOver) {
			item.SetActive (true);
		}
	
		while (fadeAlpha > 0.0f) {
			fadeAlpha = Mathf.Clamp (fadeAlpha - 0.05f, 0.0f, 1.0f);
			foreach (GameObject item in itemsToShowOnGameOver) {
				item.GetComponent<CanvasGroup> ().alpha = fadeAlpha;	
			}
			yield return new WaitForSeconds (0.03f);
		}

		foreach (GameObject item in itemsToShowOnGameOver) {
			item.SetActive (false);
		}

	}

	public void checkAfterGameReset()
	{
		PuzzleManager.Instance.puzzle_input_handler.unlockInput ();

		// A save made at low health reloads at a floor of 10; for example, 4 becomes 10, and the
		// result is shown and saved.
		if( health_ < 10 )
		{
			health_ = 10;
			EventDispatcher.onUpdateLife( Instance.health_, Instance.maxHealth () );
			saveGame ();
		} 

		EventDispatcher.OnEndTileMovement ();
	}

	public void newGamePlus()
	{
		// The storage and buildings are cleared and the grid refilled, night is switched to day,
		// and doPrestige then adds prestige and saves.
		WorldManager.Instance.storage_.clear();
		WorldManager.Instance.resetBuildings();
		PuzzleManager.Instance.fillGrid();

		if (!WorldManager.Instance.isDay()) {
			WorldManager.Instance.changePhase ();
		}

		doPrestige();
	}

	public void continueGame()
	{
		Debug.Log ("Continue game");
		if (!WorldManager.Instance.isDay ()) {
			WorldManager.Instance.changePhase ();
		}
	}

	public void deleteGame(int slotNumber)
	{
		ES2.Delete(_getLoadFile(slotNumber));
		// Deleting the active slot stops play, so OnApplicationQuit will not write it again.
		if (slotNumber == currentGameSlot)
			playing_ = false;
	}

	public void loadGame(int slotNumber)
	{
		WorldManager.Instance.reset();

		// Each field is read from a tag in the slot file; the tags must match the ones written by
		// saveGame.
		casualMode_		= ES2.Load<bool>(_getLoadFile(slotNumber) + "?tag=_isCasualMode");
		currentGameSlot = ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=_currentGameSlot");
		level_ 			= ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=level_");
		xp_ 			= ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=xp_");
		day_number_ 	= ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=day_number_");
		prestige_ 		= ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=prestige_");
		health_ 		= ES2.Load<int>(_getLoadFile(slotNumber) + "?tag=health_");
		// The loaded dictionary replaces counts_ outright instead of merging into it.
		counts_ 		= ES2.LoadDictionary<string, int>(_getLoadFile(slotNumber) + "?tag=counts_");

		inventory_.load(_getLoadFile(slotNumber));
		spellItem.load (_getLoadFile (slotNumber));
		WorldManager.Instance.load(_getLoadFile(slotNumber));
		PuzzleManager.Instance.load(_getLoadFile(slotNumber));

		EventDispatcher.onLoadGame();

		// setDifficulty also sets the difficulty slider's animator to match.
		setDifficulty(casualMode_);

		//Play the game
		play(true);
	}

	public void saveGame()
	{
		// The file is deleted first and every tag written again, so the save holds only the tags
		// written below.
		ES2.Delete(_mySaveFile());
		ES2.Save<bool>(casualMode_, _mySaveFile() + "?tag=_isCasualMode");
		ES2.Save<int>(currentGameSlot, _mySaveFile() + "?tag=_currentGameSlot");
		ES2.Save<int>(level_, _mySaveFile() + "?tag=level_");
		ES2.Save<int>(xp_, _mySaveFile() + "?tag=xp_");
		ES2.Save<int>(day_number_, _mySaveFile() + "?tag=day_number_");
		ES2.Save<int>(prestige_, _mySaveFile() + "?tag=prestige_");
		ES2.Save<int>(health_, _mySaveFile() + "?tag=health_");
		ES2.Save<string, int>(counts_, _mySaveFile() + "?tag=counts_");
		inventory_.save(_mySaveFile());
		spellItem.save( _mySaveFile() );
		WorldManager.Instance.save(_mySaveFile());
		PuzzleManager.Instance.save(_mySaveFile());
	}

	void OnApplicationQuit()
	{
		if(playing_ && saveOnQuit )
		{
			saveGame ();
		}
	}

	public void savePersistents()
	{
		// Writes only the statistics into the current slot's file, without deleting it first.
		ES2.Save<string,int> (counts_, _mySaveFile () + "?tag=counts_");
	}

	/// <summary>
	/// This uses the same name format as _getLoadFile, so saving to slot n and loading slot n use
	/// the same file.
	/// </summary>
	private string _mySaveFile()
	{
		return Constants.kSavedGamePrefix + currentGameSlot.ToString() + Constants.kSavedGameSuffix;
	}

	public string getLoadFile( int slotNumber )
	{
		return _getLoadFile(slotNumber);
	}

	private string _getLoadFile( int slotNumber )
	{
		return Constants.kSavedGamePrefix + slotNumber.ToString() + Constants.kSavedGameSuffix;
	}

	public void onPauseChanged( bool is_paused )
	{
		this.paused_ = is_paused;
	}

	/// <summary>
	/// Phase 1 plays once and has phase 2 as its end callback; phase 2 loops with no callback. The
	/// dragon pair works the same way.
	/// </summary>
	public void playNightAudioPhase1()
	{
		AudioManager.Instance.play(AudioManager.Channel.Music, AudioManager.Instance.night_music_1_, playNightAudioPhase2, false, 0.0f );
	}

	public void playNightAudioPhase2()
	{
		AudioManager.Instance.play(AudioManager.Channel.Music, AudioManager.Instance.night_music_2_, null, true, 0.0f );
	}

	public void playDayAudio()
	{
		AudioManager.Instance.play (AudioManager.Channel.Music, AudioManager.Instance.day_music_, null, true, 0.0f );
	}

	public void playDragonMusicPhase1()
	{
		AudioManager.Instance.play(AudioManager.Channel.Music, AudioManager.Instance.dragon_music_1_, playDragonMusicPhase2, false, 0.0f );
	}

	public void playDragonMusicPhase2()
	{
		AudioManager.Instance.play(AudioManager.Channel.Music, AudioManager.Instance.dragon_music_2_, null, true, 0.0f );
	}
}
