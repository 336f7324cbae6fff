/*
 * Serves as a process-wide hub of static delegate fields, so gameplay, UI and menu code can signal
 * each other without holding references. Listeners attach with += and detach with -=, as
 * DayNight_Art_Toggle does in Awake and OnDestroy. Because the fields are static, every attached
 * method stays reachable until it is removed or ResetEvents clears it. Each trigger method checks
 * its delegate for null before invoking it, so firing an event nobody listens to does nothing.
 */
using UnityEngine;

public static class EventDispatcher
{	         
	//delegates
	public delegate void OnAttributeUpdatedDelegate(int new_value);
	/// <summary>
	/// These signatures fix what each event passes: an int, a bool, a Building, a Monster or
	/// nothing.
	/// </summary>
	public delegate void OnBoolDelegate(bool arg);
	public delegate void OnBuildingUpdatedDelegate(Building building);
	public delegate void OnEmptyDelegate();
	public delegate void OnMonsterUpdatedDelegate(Monster monster);

	//Listeners
	public static OnAttributeUpdatedDelegate OnLifeUpdatedHandler;
	/// <summary>
	/// A multicast delegate calls its methods in the order they were added. Adding the same method
	/// twice makes it run twice per event, and each -= removes one copy.
	/// </summary>
	public static OnAttributeUpdatedDelegate OnManaUpdatedHandler;
	public static OnAttributeUpdatedDelegate OnExpUpdatedHandler;
	public static OnAttributeUpdatedDelegate OnShieldUpdatedHandler;
	public static OnAttributeUpdatedDelegate OnSwordUpdatedHandler;
	public static OnAttributeUpdatedDelegate OnHealDudeHandler;
	public static OnAttributeUpdatedDelegate OnDamageAllHandler;
	/// <summary>
	/// Carries the day state as an int; DayNight_Art_Toggle compares it with
	/// WorldManager.DayCycleType.Day cast to int.
	/// </summary>
	public static OnAttributeUpdatedDelegate OnDayChangedHandler;
	public static OnBuildingUpdatedDelegate OnBuildingUpdatedHandler;
	public static OnMonsterUpdatedDelegate OnMonsterKilledHandler;
	public static OnEmptyDelegate OnGemUpdatedHandler;
	public static OnEmptyDelegate OnFillEquipmentHandler;
	public static OnEmptyDelegate OnCallDragonHandler;
	public static OnEmptyDelegate OnDragonLandedHandler;
	public static OnEmptyDelegate OnDestroyEffectsHandler;
	public static OnEmptyDelegate OnGameOverHandler;
	/// <summary>
	/// DayNight_Art_Toggle attaches one method to this event and to the next three, so any of the
	/// four game-start paths runs it.
	/// </summary>
	public static OnEmptyDelegate OnStartNewGameHandler;
	public static OnEmptyDelegate OnNewGamePlusHandler;
	public static OnEmptyDelegate OnContinueGameHandler;
	public static OnEmptyDelegate OnLoadGameHandler;
	/// <summary>
	/// SwapMovement attaches here for the length of each swap, so it can stop its tweens and remove
	/// itself when the game is exited.
	/// </summary>
	public static OnEmptyDelegate OnExitGameHandler;
	public static OnEmptyDelegate OnItemLootedHandler;
	public static OnEmptyDelegate OnTileMovementEndedHandler;
	public static OnEmptyDelegate OnSuccesfullComboMovementHandler;
	public static OnBoolDelegate OnPauseChangedHandler;

	//Reseter
	public static void ResetEvents()
	{
		// Sets every handler field to null. Objects that subscribed earlier stop hearing events
		// until they add themselves again, and every trigger does nothing in the meantime.
		OnLifeUpdatedHandler = null;
		OnManaUpdatedHandler = null;
		OnExpUpdatedHandler = null;
		OnShieldUpdatedHandler = null;
		OnSwordUpdatedHandler = null;
		OnHealDudeHandler = null;
		OnDamageAllHandler = null;
		OnBuildingUpdatedHandler = null;
		OnMonsterKilledHandler = null;
		OnGemUpdatedHandler = null;
		OnFillEquipmentHandler = null;
		OnCallDragonHandler = null;
		OnDragonLandedHandler = null;
		OnDestroyEffectsHandler = null;
		OnPauseChangedHandler = null;
		OnDayChangedHandler = null;
		OnGameOverHandler = null;
		OnStartNewGameHandler = null;
		OnNewGamePlusHandler = null;
		OnContinueGameHandler = null;
		OnLoadGameHandler = null;
		OnExitGameHandler = null;
		OnItemLootedHandler = null;
		OnTileMovementEndedHandler = null;
		OnSuccesfullComboMovementHandler = null;
	}
	
	//Trigger methods
	public static  void onUpdateLife (int new_life_value, int max_life_value)
	{
		// Invoking a null delegate throws NullReferenceException. This check turns an event with
		// no listeners into a no-op.
		if (OnLifeUpdatedHandler != null)
		{
			// If one listener throws, the methods after it in the invocation list are not called
			// for this event.
			OnLifeUpdatedHandler (new_life_value);
		}
	}
	
	public static void onUpdateMana (int new_mana_value, int max_mana_value)
	{
		if (OnManaUpdatedHandler != null)
		{
			OnManaUpdatedHandler (new_mana_value);
		}
	}
	
	public static void onUpdateExp (int exp_value)
	{
		if (OnExpUpdatedHandler != null)
		{
			OnExpUpdatedHandler (exp_value);
		}
	}
	
	public static void onUpdateShield(int new_shield_value, int max_shield_value)
	{
		if (OnShieldUpdatedHandler != null)
		{
			OnShieldUpdatedHandler(new_shield_value);
		}
	}
	
	public static void onUpdateSword(int new_sword_value, int max_sword_value)
	{
		if (OnSwordUpdatedHandler != null)
		{
			OnSwordUpdatedHandler(new_sword_value);
		}
	}

	//Gameplay triggers
	public static void onHealDude(int amount)
	{
		if (OnHealDudeHandler != null)
		{
			OnHealDudeHandler (amount);
		}
	}
	
	public static void onDamageAll(int damage)
	{
		if (OnDamageAllHandler != null)
		{
			OnDamageAllHandler (damage);
		}
	}

	//Events SpellsAndScrip listens
	public static  void onBuildingRaised (Building building)
	{
		if (OnBuildingUpdatedHandler != null)
		{
			OnBuildingUpdatedHandler (building);
		}
	}
	
	public  static void onMonsterKilled (Monster monster)
	{
		if (OnMonsterKilledHandler != null)
		{
			OnMonsterKilledHandler (monster);
		}
	}
	public static void onUpdateGem ()
	{
		if (OnGemUpdatedHandler != null)
		{
			OnGemUpdatedHandler ();
		}
	}
	
	public static void onFillEquipment ()
	{
		if (OnFillEquipmentHandler != null)
		{
			OnFillEquipmentHandler();
		}
	}
	
	public static  void onCallDragon ()
	{
		if (OnCallDragonHandler != null)
		{
			OnCallDragonHandler ();
		}
	}
	
	public static  void onDragonLanded ()
	{
		if (OnDragonLandedHandler != null)
		{
			OnDragonLandedHandler ();
		}
	}
	
	public static void onDestroyEffects ()
	{
		if (OnDestroyEffectsHandler != null)
		{
			OnDestroyEffectsHandler ();
		}
	}

	public static void onPauseChanged(bool isPaused)
	{
		if (OnPauseChangedHandler != null)
		{
			OnPauseChangedHandler(isPaused);
		}
	}

	//Day/Night managements
	public static void onDayChanged (int value)
	{
		// Passes the day-state int through unchanged; listeners decide which values mean day.
		if (OnDayChangedHandler != null)
		{
			OnDayChangedHandler(value);
		}
	}

	//Game Start managment
	public static void onGameOver()
	{
		if (OnGameOverHandler != null)
		{
			OnGameOverHandler ();
		}
	}
	public static void onStartNewGame()
	{
		if (OnStartNewGameHandler != null)
		{
			OnStartNewGameHandler();
		}
	}
	public static void onNewGamePlus()
	{
		if (OnNewGamePlusHandler != null)
		{
			OnNewGamePlusHandler ();
		}
	}
	public static void onContinueGame()
	{
		if (OnContinueGameHandler != null)
		{
			OnContinueGameHandler();
		}
	}
	public static void onLoadGame()
	{
		if (OnLoadGameHandler != null)
		{
			OnLoadGameHandler();
		}
	}
	public static void onExitGame()
	{
		// The invocation list is fixed when the call starts, so a listener that removes itself
		// during the call, as SwapMovement does, does not change who receives this event.
		if (OnExitGameHandler != null)
		{
			OnExitGameHandler();
		}
	}

	//Events MainMenuCloudManager
	public static void OnLootItem()
	{
		if (OnItemLootedHandler != null)
		{
			OnItemLootedHandler();
		}
	}

	//Events StatusBar
	public static void OnEndTileMovement()
	{
		if (OnTileMovementEndedHandler != null)
		{
			OnTileMovementEndedHandler();
		}
	}

	//Events WorldManager
	public static void OnSuccesfullComboMovement()
	{
		if (OnSuccesfullComboMovementHandler != null)
		{
			OnSuccesfullComboMovementHandler();
		}
	}
}/* EventDispatcher*/
